using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ClickerFishing.Host
{
    /// <summary>
    /// The game's two scenes, as the engine would build them from its scene files.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.Register(0, SceneZero.Build);
            SceneManager.Register(1, SceneOne.Build);
        }
    }

    public static partial class SceneOne
    {
        public static void Build()
        {
            BuildWorld();
            BuildUI();
            LinkWorld();
            LinkUI();
            SceneKit.FillPlaceholders(Engine.AllObjects.Where(o => o.transform.parent == null).ToList());
        }
    }
}
