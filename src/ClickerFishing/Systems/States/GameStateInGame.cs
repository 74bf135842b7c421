/*
 * State for normal play that tags itself InGame in Start and, when the scene has no object named
 * DevModeCheck, loads the scene at build index 1.
 */
using UnityEngine;
using ClickerFishing.Audio;
using UnityEngine.SceneManagement;

namespace ClickerFishing.Systems.States
{
    public class GameStateInGame : GameStateBase
    {
        public GameStateInGame()
        {

        }

        public override void Start()
        {
            stateName = "InGame";
            stateType = GameStateManager.StateType.InGame;
            base.Start();

            // Check for dev mode object
            GameObject devModeCheckObject = GameObject.Find("DevModeCheck");

            if (devModeCheckObject == null)
            {
                SceneManager.LoadScene(1);
            }
        }

        protected override void OnDisable()
        {

        }
    }
}               
