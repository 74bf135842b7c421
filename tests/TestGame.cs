using System;
using System.IO;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.Tutorial;

namespace ClickerFishing.Tests
{
    /// <summary>Starts the game through the host as a player would, in a data folder of the test's own.</summary>
    public static class TestGame
    {
        public static string NewDataDir()
        {
            return Path.Combine(Path.GetTempPath(), "cf-test-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>A new game in scene 1 with the terms accepted; the tutorial is at its first step.</summary>
        public static GameHost StartNew(string dir = null)
        {
            GameHost host = GameHost.Start(dir ?? NewDataDir());
            host.Run("wait 3");
            host.Run("click AcceptButton");
            host.Run("wait 1");
            return host;
        }

        /// <summary>
        /// A game past the tutorial: a new game is saved, its save is changed as the test says, and
        /// the game is started again from it.
        /// </summary>
        public static GameHost StartFinished(Action<GameData> change = null, string dir = null)
        {
            GameHost host = StartNew(dir);
            host.Run("quit");
            var saves = new BinaryFormatterSaveLoad<GameData>();
            GameData data = saves.Load("GameData");
            data.tutorialState = TutorialManager.TutorialStateType.Finished;
            change?.Invoke(data);
            saves.Save(data, "GameData");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            return host;
        }
    }
}
