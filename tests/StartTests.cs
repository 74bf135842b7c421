/*
 * One end-to-end test drives GameHost with text commands. It runs through the splash in scene 0
 * into scene 1, checks a new game's state, accepts consent, taps for fish and quits, which writes
 * GameData.dat. A second host is then started on the same folder, so it reads the first run's
 * save, and the fish total must match.
 */
using System;
using System.IO;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using UnityEngine.SceneManagement;
using Xunit;

namespace ClickerFishing.Tests
{
    public class StartTests
    {
        /// <summary>A1: splash, then scene 1 with a new game; F1's save and load on the way out.</summary>
        [Fact]
        public void NewGameStartsInSceneOneAndQuitSaves()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cf-start-" + Guid.NewGuid().ToString("N"));
            // The variable and Start get the same folder, so the save check and the restart look
            // where the game wrote.
            Environment.SetEnvironmentVariable(GameHost.DataVariable, dir);

            GameHost host = GameHost.Start(dir);
            host.Run("wait 1");
            // After "wait 1" the splash scene is still active. Two more waits are needed to reach
            // scene 1.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            host.Run("wait 2");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

            var data = Global.Instance.CurrentGameData;
            Assert.NotNull(data);
            Assert.Equal(1, data.lake);
            Assert.Equal(TutorialManager.TutorialStateType.Tap10x, data.tutorialState);
            GridManager grid = Globals.Instance.GridManager;
            Assert.Equal(grid.gridWidth, grid.slots.GetLength(0));
            Assert.Equal(grid.gridHeight, grid.slots.GetLength(1));
            Assert.All(GameHost.Slots(), slot => Assert.True(slot != null));
            // Each grid cell gets one saved slot, so a 5 by 4 grid would give 20 entries.
            Assert.Equal(grid.gridWidth * grid.gridHeight, data.lakeData.gridSlotDatas.Count);
            Assert.Equal(grid.levelConfig.GetLakeConfig(1).removableSlots, data.lakeData.removableSlotsLeft);
            Assert.Contains("ConsentPanel", host.Run("look"));

            host.Run("click AcceptButton");
            host.Run("tap");
            host.Run("wait 1");
            // The value is read after a wait so the tap's earnings are counted, then kept for
            // comparison after the restart.
            decimal fish = Globals.Instance.GameManager.GetFishCollected();
            Assert.True(fish > 0);
            host.Run("quit");
            Assert.True(File.Exists(Path.Combine(dir, "GameData.dat")));

            // "wait 3" covers the same splash time the first run needed (1 plus 2).
            GameHost.Start(dir).Run("wait 3");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(fish, Global.Instance.CurrentGameData.fish);
            // Both the loaded data and GameManager must hold the value, which shows the load
            // reached the running game.
            Assert.Equal(fish, Globals.Instance.GameManager.GetFishCollected());
        }
    }
}
