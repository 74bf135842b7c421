using ClickerFishing.Systems;
using ClickerFishing.Systems.States;
using UnityEngine;

namespace ClickerFishing.Host
{
    /// <summary>
    /// Scene 0, the splash: Global (kept across loads) with its GameStateManager and the splash
    /// state. After transitionTime seconds the splash asks for InGame; GameStateInGame finds no
    /// DevModeCheck object and loads scene 1. No DevModeCheck is built, in either scene.
    /// </summary>
    public static class SceneZero
    {
        public static void Build()
        {
            var global = SceneKit.Make<Global>("Global");
            var stateManager = SceneKit.Make<GameStateManager>("GameStateManager", global.transform);
            var splash = SceneKit.Make<GameStateSplashScreen>("SplashScreen", stateManager.transform);
            splash.transitionTime = 2f;
            stateManager.currentState = GameStateManager.StateType.SplashScreen;
            stateManager.currentStateObj = splash.gameObject;
            SceneKit.Set(global, "_gameStateManager", stateManager);
        }
    }
}
