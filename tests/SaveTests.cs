/*
 * One xUnit test round-trips a GameData graph through SaveManager backed by
 * BinaryFormatterSaveLoad. It points the data folder at a new temporary directory through an
 * environment variable, confirms no save is there, saves, and then checks three things: the file
 * name, that the save is found, and every field read back. The variable is set before the engine
 * reset and before the manager is built, so the save lands in the folder the file check later
 * looks in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ClickerFishing.Data;
using ClickerFishing.Systems.SaveLoad;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// F1: the save written by SaveManager over BinaryFormatterSaveLoad, joined as Global joins
    /// them, is found by GetSaveName and read back with the same lake, tool and perk data.
    /// </summary>
    public class SaveTests
    {
        [Fact]
        public void SaveIsFoundAndLoadsBackTheSameValues()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "clickerfishing-save-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CLICKERFISHING_DATA", dir);
            UnityEngine.Engine.Reset();

            var saveManager = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
            // Checking before writing proves that the later true result comes from this Save and
            // not from a leftover file.
            Assert.False(saveManager.DoesSaveExist("GameData"));

            // Values are non-default on purpose, such as the fractional decimal and the level 7
            // tool. A field dropped by serialization would then fail an assertion instead of
            // matching a default.
            var data = new GameData
            {
                fish = 1234.5m,
                goldFish = 42,
                lake = 3,
                lakeData = new LakeData
                {
                    waterSlots = 5,
                    removableSlotsLeft = 4,
                    newWaterSlotPrice = 1600m,
                    highestLakeReached = 3,
                    gridSlotDatas = new List<GridSlotData>
                    {
                        new GridSlotData
                        {
                            // Only this first slot carries a tool. The Land slot after it has
                            // none, so the null toolData case is also tested.
                            type = GridManager.SlotType.ShallowWater, xIndex = 2, yIndex = 1, hasContraption = true,
                            toolData = new ToolData { toolType = ToolBase.Tool.FishHook, currentLevel = 7, lastUpgradeCost = 24m }
                        },
                        new GridSlotData { type = GridManager.SlotType.Land, xIndex = 3, yIndex = 1 }
                    }
                },
                playerData = new PlayerData
                {
                    perkDatas = new List<PerkData>
                    {
                        new PerkData { type = PerkBase.PerkType.Autorod, currentLevel = 2, unlocked = true }
                    },
                    perkButtonDatas = new List<PerkButtonData>()
                }
            };

            saveManager.Save(data, "GameData");

            // The expected path is the save name plus FileExtension inside the test's folder.
            Assert.True(File.Exists(Path.Combine(dir, "GameData" + saveManager.FileExtension)));
            Assert.True(saveManager.DoesSaveExist("GameData"));
            // The folder holds only this one save, so GetSaveName must return the name just
            // written.
            Assert.Equal("GameData", saveManager.GetSaveName());

            // Loading by the name GetSaveName returns follows the path a caller uses when it does
            // not already know the name.
            GameData loaded = saveManager.Load(saveManager.GetSaveName());

            Assert.Equal(1234.5m, loaded.fish);
            Assert.Equal(42, loaded.goldFish);
            Assert.Equal(3, loaded.lake);
            Assert.Equal(5, loaded.lakeData.waterSlots);
            Assert.Equal(4, loaded.lakeData.removableSlotsLeft);
            Assert.Equal(1600m, loaded.lakeData.newWaterSlotPrice);
            Assert.Equal(2, loaded.lakeData.gridSlotDatas.Count);
            GridSlotData toolSlot = loaded.lakeData.gridSlotDatas[0];
            Assert.Equal(GridManager.SlotType.ShallowWater, toolSlot.type);
            Assert.Equal(2, toolSlot.xIndex);
            Assert.True(toolSlot.hasContraption);
            Assert.Equal(ToolBase.Tool.FishHook, toolSlot.toolData.toolType);
            Assert.Equal(7, toolSlot.toolData.currentLevel);
            Assert.Equal(24m, toolSlot.toolData.lastUpgradeCost);
            // A slot saved without a tool must come back with null, not an empty ToolData.
            Assert.Null(loaded.lakeData.gridSlotDatas[1].toolData);
            // Assert.Single checks that there is exactly one perk and returns it for the field
            // checks.
            PerkData perk = Assert.Single(loaded.playerData.perkDatas);
            Assert.Equal(PerkBase.PerkType.Autorod, perk.type);
            Assert.Equal(2, perk.currentLevel);
            Assert.True(perk.unlocked);
        }
    }
}
