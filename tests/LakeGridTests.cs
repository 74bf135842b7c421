/*
 * Drives a GameHost through text commands (tap, click, drag, wait, key, look, quit) and checks the
 * lake grid, the tool manager, the UI panels and the saved GameData. StartLake turns a
 * 36-character map plus a list of tools into the save's slot data. It then opens the Contraptions
 * view, so every test begins on the lake with nothing selected. Slot numbers throughout are y * 6
 * + x, so slot 7 is column 1, row 1, the same tile the tests look up in the save by xIndex 1 and
 * yIndex 1. The helper properties read the live singletons after each command, so they always
 * reflect the latest state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// Jobs B1-B10: the lake grid, its tools and the move to the next lake, played through the
    /// host's scene 1 in the Contraptions view.
    /// </summary>
    public class LakeGridTests
    {
        // Six rows of six tiles, top row first: R rock, L land, G golden, ~ shallow, = deep.
        const string Water =
            "RRRRRR" +
            "R~~~~R" +
            "R~==~R" +
            "R~==~R" +
            "R~~~~R" +
            "RRRRRR";

        /// <summary>
        /// A finished game whose lake is the given map, with the tools (slot, type, level,
        /// facing) on it, in the Contraptions view.
        /// </summary>
        static GameHost StartLake(string map, Action<GameData> change = null, params (int slot, ToolBase.Tool type, int level, ContraptionBase.Direction facing)[] tools)
        {
            // The lambda edits the GameData the host will load, so the whole lake is written into
            // the save before the scene ever builds its grid.
            GameHost host = TestGame.StartFinished(data =>
            {
                // Any map character other than these five has no entry here, and the lookup below
                // then throws KeyNotFoundException.
                var types = new Dictionary<char, GridManager.SlotType>
                {
                    { 'R', GridManager.SlotType.Rock }, { 'L', GridManager.SlotType.Land },
                    { 'G', GridManager.SlotType.GoldenLand }, { '~', GridManager.SlotType.ShallowWater },
                    { '=', GridManager.SlotType.DeepWater },
                };
                // Only land and golden tiles count as removable, so the plain Water map gives 0,
                // while the B2 map, with three L tiles, gives 3.
                data.lakeData.removableSlotsLeft = map.Count(c => c == 'L' || c == 'G');
                // For the B2 map this is 36 - 20 rock - 3 land = 13, which is why clearing its
                // first tile reports 14 water tiles.
                data.lakeData.waterSlots = map.Count(c => c == '~' || c == '=');
                // Set before change runs, so tests that need an earlier lake (B4 and B10 use 1)
                // can override it there.
                data.lakeData.highestLakeReached = 6;
                // Each saved slot reads its character from the map, so the map must cover every
                // index the save holds, or map[n] throws.
                foreach (GridSlotData slot in data.lakeData.gridSlotDatas)
                {
                    int n = slot.yIndex * 6 + slot.xIndex;
                    slot.type = types[map[n]];
                    // Several tools listed for the same slot all write here, and the last one
                    // wins.
                    foreach (var tool in tools.Where(t => t.slot == n))
                    {
                        slot.hasContraption = true;
                        slot.toolData = new ToolData { toolType = tool.type, currentLevel = tool.level, direction = tool.facing };
                    }
                }
                // Runs after the map and tools are applied, so it can override anything above,
                // such as B8 editing slot 7's toolData.
                change?.Invoke(data);
            });
            // The camera move takes time; the 1.5 s wait comes before the view check, which guards
            // every test's starting point.
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            Assert.Equal(CameraMovement.View.Contraptions, UIManager.Instance.camMovement.currentView);
            return host;
        }

        /// <summary>
        /// The tests rely on this list using the same y * 6 + x order as the map index in
        /// StartLake.
        /// </summary>
        static GridSlot Slot(int n) => GameHost.Slots()[n];
        static GridManager Grid => Globals.Instance.GridManager;
        static GameManager Game => Globals.Instance.GameManager;
        static ToolManager Tools => Globals.Instance.Player.ContraptionManager;
        static ContraptionViewPanel Lake => UIManager.Instance.contraptionPanel;
        static decimal Fish => Game.GetFishCollected();

        /// <summary>
        /// First throws InvalidOperationException when the save holds no perk of that type.
        /// </summary>
        static void SetPerkLevel(GameData data, PerkBase.PerkType type, int level)
        {
            data.playerData.perkDatas.First(p => p.type == type).currentLevel = level;
        }

        /// <summary>
        /// Scans every object for an active ToolEffect of the given type and returns the positions,
        /// so tests can compare them with the positions of the tiles they expect to be covered.
        /// </summary>
        static List<Vector3> ActiveEffects(ToolBase.Tool type) => Engine.AllObjects
            .Where(go => go.activeInHierarchy && go.GetComponent<ToolEffect>() != null && go.GetComponent<ToolEffect>().type == type)
            .Select(go => go.transform.position).ToList();

        /// <summary>B1 (with the land mend of GAPS 3): each kind of tile opens its window, rock and empty space deselect.</summary>
        [Fact]
        public void TappingTilesSelectsThemAndOpensTheirWindows()
        {
            // Land at 7, golden land at 8, and a hook on shallow water at 9.
            GameHost host = StartLake(
                "RRRRRR" +
                "RLG~~R" +
                "R~==~R" +
                "R~==~R" +
                "R~~~~R" +
                "RRRRRR", tools: (9, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null));
            LandTileInfoWindow window = Lake.landTileInfoWindow;

            // Only the two land kinds show a purchase button; water tiles open the same window
            // without one.
            foreach (var (slot, title, purchasable) in new[] { (7, "Land", true), (8, "Golden Land", true), (10, "Shallow Water", false), (14, "Deep Water", false) })
            {
                host.Run("tap slot " + slot);
                Assert.Same(Slot(slot), Grid.SelectedSlot);
                Assert.True(window.gameObject.activeSelf);
                Assert.Equal(title, window.title.text);
                Assert.Equal(purchasable, window.purchaseButton.gameObject.activeSelf);
                Assert.True(Grid.selectionRectangle.gameObject.activeSelf);
            }

            // A tile holding a tool opens the upgrade panel instead of the land window.
            host.Run("tap slot 9");
            Assert.Same(Slot(9), Grid.SelectedSlot);
            Assert.False(window.gameObject.activeSelf);
            Assert.True(Lake.contraptionUpgradePanel.gameObject.activeSelf);

            // Slot 0 is rock, so the tap clears the selection and hides both the panel and the
            // selection rectangle.
            host.Run("tap slot 0");
            Assert.Null(Grid.SelectedSlot);
            Assert.False(Lake.contraptionUpgradePanel.gameObject.activeSelf);
            Assert.False(Grid.selectionRectangle.gameObject.activeSelf);

            host.Run("tap slot 7");
            // A screen tap that hits no tile deselects too, and the inventory comes back.
            host.Run("tap 540 200");
            Assert.Null(Grid.SelectedSlot);
            Assert.False(window.gameObject.activeSelf);
            Assert.True(Lake.inventory.gameObject.activeSelf);
        }

        /// <summary>B2: the first tile is free, then secondSlotPrice and times the multiplier, Terraforming applied; water turns shallow or deep.</summary>
        [Fact]
        public void ClearingLandPaysThePriceStepsAndLeavesShallowOrDeepWater()
        {
            // Three land tiles: 7 and 8 in the top water row, and 21 in the middle of the lake.
            GameHost host = StartLake(
                "RRRRRR" +
                "RLL~~R" +
                "R~~~~R" +
                "R~~L~R" +
                "R~~~~R" +
                "RRRRRR", data =>
                {
                    data.fish = 500;
                    SetPerkLevel(data, PerkBase.PerkType.Terraforming, 5);
                });
            // Terraforming level 5 scales land prices by 0.9, so the raw steps 0, 100 and 400 cost
            // 0, 90 and 360.
            Assert.Equal(0.9f, Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Terraforming), 3);
            int water = -1;
            // The handler keeps the water count from the latest clear; -1 marks that no clear has
            // fired yet.
            Grid.SlotClearedEvent += count => water = count;

            decimal fish = Fish;
            // Each row is tile, price paid and the water count reported afterwards: 13 grows by
            // one per cleared tile.
            foreach (var (tile, price, count) in new[] { (7, 0m, 14), (8, 90m, 15), (21, 360m, 16) })
            {
                host.Run("tap slot " + tile);
                host.Run("click LandTileInfoWindow/PurchaseButton");
                fish -= price;
                Assert.Equal(fish, Fish);
                Assert.Equal(count, water);
                Assert.False(Lake.landTileInfoWindow.gameObject.activeSelf);
            }
            Assert.Equal(GridManager.SlotType.ShallowWater, Slot(7).type);
            Assert.Equal(GridManager.SlotType.ShallowWater, Slot(8).type);
            Assert.Equal(GridManager.SlotType.DeepWater, Slot(21).type);
            // The save must match the live grid: the next unscaled price is 400 * 4 = 1600, no
            // land is left, and there are 16 water tiles.
            LakeData saved = Global.Instance.CurrentGameData.lakeData;
            Assert.Equal(1600m, saved.newWaterSlotPrice);
            Assert.Equal(0, saved.removableSlotsLeft);
            Assert.Equal(16, saved.waterSlots);
            Assert.Equal(GridManager.SlotType.DeepWater, saved.gridSlotDatas.Single(s => s.xIndex == 3 && s.yIndex == 3).type);
        }

        /// <summary>
        /// B3: a golden tile takes fish and starts its timer; while it runs the button asks for gold
        /// fish (the bowl opens when short, and the land price stays); when ready it breaks free
        /// into whirlpool water, whose tool counts one tier more.
        /// </summary>
        [Fact]
        public void GoldenTileTakesFishThenTimeOrGoldFishAndLeavesAWhirlpool()
        {
            // Golden tiles at 7 and 9, with no gold fish and a raw land price of 100.
            GameHost host = StartLake(
                "RRRRRR" +
                "RG~G~R" +
                "R~==~R" +
                "R~==~R" +
                "R~~~~R" +
                "RRRRRR", data =>
                {
                    data.fish = 1000;
                    data.goldFish = 0;
                    data.lakeData.newWaterSlotPrice = 100;
                    // With GoldDigger at 20, the test expects the golden timers to run at 0.4 of
                    // their base length.
                    SetPerkLevel(data, PerkBase.PerkType.GoldDigger, 20);
                });
            decimal fish = Fish;

            host.Run("tap slot 7");
            host.Run("click LandTileInfoWindow/PurchaseButton");
            // Only the current land price of 100 is paid; the tile stays golden and its timer
            // starts at 10 * 0.4 = 4 s.
            Assert.Equal(fish - 100, Fish);
            Assert.True(Slot(7).SetToClear);
            Assert.Equal(10 * 0.4f, Slot(7).GoldSlotTimer, 1);
            Assert.True(UIManager.Instance.mainPanel.goldenLandButton.gameObject.activeSelf);
            // The price has already stepped from 100 to 400, although the tile has not turned to
            // water yet.
            Assert.Equal(400m, Grid.NewWaterSlotPrice);

            // While the timer runs the button asks for gold fish; with none, the bowl opens and
            // neither the tile nor the price changes.
            host.Run("click LandTileInfoWindow/PurchaseButton");
            Assert.True(UIManager.Instance.hud.bowl.gameObject.activeSelf);
            Assert.Equal(GridManager.SlotType.GoldenLand, Slot(7).type);
            Assert.Equal(400m, Grid.NewWaterSlotPrice);
            host.Run("click BowlPanel/CloseButton");

            // Four seconds matches the 4 s timer, so the tile is now ready and breaks free without
            // gold fish.
            host.Run("wait 4");
            Assert.True(Slot(7).ReadyToBreak);
            Assert.DoesNotContain("[clock]", host.Run("look")); // the countdown's last text is gone
            host.Run("click LandTileInfoWindow/PurchaseButton");
            Assert.Equal(GridManager.SlotType.ShallowWater, Slot(7).type);
            Assert.True(Slot(7).hasWhirlpool);
            Assert.False(UIManager.Instance.mainPanel.goldenLandButton.gameObject.activeSelf);
            // Breaking a tile that was already paid for charges nothing and leaves the price at
            // 400.
            Assert.Equal(400m, Grid.NewWaterSlotPrice);

            // The second golden tile skips its (longer) timer for gold fish.
            host.Run("tap slot 9");
            host.Run("click LandTileInfoWindow/PurchaseButton");
            // The second golden tile pays the 400 price and gets a 60 * 0.4 = 24 s timer.
            Assert.Equal(60 * 0.4f, Slot(9).GoldSlotTimer, 1);
            // Giving exactly the asked gold fish lets the click skip the timer and leaves 0.
            Game.GoldFish = Slot(9).GoldSlotPrice;
            host.Run("click LandTileInfoWindow/PurchaseButton");
            Assert.Equal(0, Game.GoldFish);
            Assert.Equal(GridManager.SlotType.ShallowWater, Slot(9).type);
            Assert.True(Slot(9).hasWhirlpool);
            // Total land spent is 100 + 400 = 500.
            Assert.Equal(fish - 500, Fish);
            Assert.Equal(2, Global.Instance.CurrentGameData.goldSlotsTransformed);

            // A hook on whirlpool water counts one tier higher, so level 1 gives 1 * 2 = 2 fish
            // per tap.
            host.Run("drag InventoryItem_FishHook slot 7");
            var hook = (FishingTackleBase)Slot(7).tool;
            Assert.Equal(2, hook.CalculateTierMultiplier());
            Assert.Equal(2f, hook.CurrentFishPerTap);
        }

        /// <summary>B4: dragging an unlocked, affordable item onto empty water buys and places a level-1 tool.</summary>
        [Fact]
        public void DraggingAnInventoryItemBuysAndPlacesATool()
        {
            // 15 fish and lake 1, so one 10-fish hook is affordable but a second is not.
            GameHost host = StartLake(Water, data => { data.fish = 15; data.lakeData.highestLakeReached = 1; });
            decimal fish = Fish;

            // Slot 0 is rock and takes no tool; the trap item is shown clear and is not placed
            // either.
            host.Run("drag InventoryItem_FishHook slot 0");
            host.Run("drag InventoryItem_FishTrap slot 7");
            Assert.Empty(Tools.playerTools);
            Assert.Equal(Color.clear, GameObject.Find("InventoryItem_FishTrap").GetComponent<UnityEngine.UI.Image>().color);

            host.Run("drag InventoryItem_FishHook slot 7");
            ToolBase hook = Slot(7).tool;
            Assert.Equal(ToolBase.Tool.FishHook, hook.toolType);
            Assert.Equal(1, hook.CurrentLevel);
            // The hook costs 10 and leaves 5 fish, and one level-1 hook yields 1 fish per second
            // and 1 per tap.
            Assert.Equal(fish - 10, Fish);
            Assert.Equal(1m, Tools.CombinedFPS);
            Assert.Equal(1m, Tools.CombinedFPT);

            // With 5 fish left the second hook is refused and nothing is charged.
            host.Run("drag InventoryItem_FishHook slot 8");
            Assert.False(Slot(8).hasContraption);
            Assert.Equal(fish - 10, Fish);
        }

        /// <summary>B5: an upgrade pays the current cost and raises the level; level 10 starts the second tier.</summary>
        [Fact]
        public void UpgradingAToolPaysItsCostAndTiersUpEveryTenLevels()
        {
            // A level-9 hook on slot 7 with 100 fish.
            GameHost host = StartLake(Water, data => data.fish = 100, (7, ToolBase.Tool.FishHook, 9, ContraptionBase.Direction.Null));
            decimal fish = Fish;
            var hook = (FishingTackleBase)Slot(7).tool;
            Assert.Equal(36m, hook.CurrentCost);
            // One fish per tap per level below tier 2: level 9 gives 9.
            Assert.Equal(9f, hook.CurrentFishPerTap);

            host.Run("tap slot 7");
            host.Run("click UpgradeButton");
            Assert.Equal(fish - 36, Fish);
            Assert.Equal(10, hook.CurrentLevel);
            Assert.Equal(36m, hook.LastUpgradeCost);
            Assert.Equal(41m, hook.CurrentCost);
            // At level 10 the tier multiplier of 2 applies: 10 * 2 = 20.
            Assert.Equal(20f, hook.CurrentFishPerTap);
            Assert.Equal(20m, Tools.CombinedFPS);
            Assert.Equal("x2", Lake.contraptionUpgradePanel.currentTierMultiplierText.text);
            // The new level is written back to the save.
            Assert.Equal(10, Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Single(s => s.xIndex == 1 && s.yIndex == 1).toolData.currentLevel);
        }

        /// <summary>B6: rotating a vacuum turns it clockwise and its boost follows to the new tiles; the facing is saved.</summary>
        [Fact]
        public void RotatingAVacuumMovesItsBoost()
        {
            // The vacuum at 19 (1,3) faces up toward the hook at 13 (1,2); the hook at 20 (2,3)
            // sits to its right.
            GameHost host = StartLake(Water, data => data.fish = 100,
                (13, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null),
                (20, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null),
                (19, ToolBase.Tool.FishVacuum, 1, ContraptionBase.Direction.Up));
            // Only the hook in the facing direction gets the +1 level boost.
            Assert.Equal(2, Slot(13).tool.ActiveLevel);
            Assert.Equal(1, Slot(20).tool.ActiveLevel);

            host.Run("tap slot 19");
            host.Run("click RotateButton");
            var vacuum = (FishVacuum)Slot(19).tool;
            Assert.Equal(ContraptionBase.Direction.Right, vacuum.direction);
            Assert.Equal(1, Slot(13).tool.ActiveLevel);
            Assert.Equal(2, Slot(20).tool.ActiveLevel);
            Assert.Equal(0, Slot(13).slotTackleLevelBoost);
            // After the turn only 20 is boosted: 1 + 2 = 3 fish per tap.
            Assert.Equal(3m, Tools.CombinedFPT);
            float turn = Slot(19).VisualEffect.transform.localEulerAngles.z;
            // Adding 360 and taking the remainder makes -90 and 270 compare equal.
            Assert.Equal(270f, (turn + 360f) % 360f, 1);
            Assert.Equal(ContraptionBase.Direction.Right,
                Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Single(s => s.xIndex == 1 && s.yIndex == 3).toolData.direction);
        }

        /// <summary>B7: a placed tool dragged onto empty water moves there, onto another tool swaps with it, elsewhere stays.</summary>
        [Fact]
        public void DraggingAPlacedToolMovesOrSwapsIt()
        {
            // The level-3 hook at 13 sits above the upward vacuum, so its active level 4 gives 4
            // fish per tap.
            GameHost host = StartLake(Water, data => data.fish = 100,
                (13, ToolBase.Tool.FishHook, 3, ContraptionBase.Direction.Null),
                (19, ToolBase.Tool.FishVacuum, 1, ContraptionBase.Direction.Up));
            ToolBase hook = Slot(13).tool;
            ToolBase vacuum = Slot(19).tool;
            Assert.Equal(4m, Tools.CombinedFPT);

            // Slot 8 (2,1) is outside the vacuum's line, so the hook drops to 3.
            host.Run("drag slot 13 slot 8");
            Assert.Same(hook, Slot(8).tool);
            Assert.False(Slot(13).hasContraption);
            Assert.Equal(3m, Tools.CombinedFPT);

            // Rock is not a valid target, so the vacuum stays where it was.
            host.Run("drag slot 19 slot 0");
            Assert.Same(vacuum, Slot(19).tool);

            // Dropping onto an occupied tool swaps the two, and the vacuum's own Slot reference
            // follows the swap.
            host.Run("drag slot 8 slot 19");
            Assert.Same(hook, Slot(19).tool);
            Assert.Same(vacuum, Slot(8).tool);
            Assert.Same(Slot(8), vacuum.Slot);
            // The boost is removed from tile 13, which the vacuum no longer covers; the tool count
            // stays at 2.
            Assert.Equal(0, Slot(13).slotTackleLevelBoost);
            Assert.Equal(3m, Tools.CombinedFPT);
            Assert.Equal(2, Tools.playerTools.Count);

            // At 25 (1,4) the still-upward vacuum covers 19 again, so the hook returns to 4.
            host.Run("drag slot 8 slot 25");
            Assert.Same(vacuum, Slot(25).tool);
            Assert.Equal(1, Slot(19).slotTackleLevelBoost);
            Assert.Equal(4m, Tools.CombinedFPT);
        }

        /// <summary>B8 (and B4's drop on a taken tile): salvage pays back half the last upgrade cost and places the dragged type, paid.</summary>
        [Fact]
        public void SalvageRefundsHalfTheLastCostAndPlacesTheDraggedTool()
        {
            GameHost host = StartLake(Water, data =>
            {
                data.fish = 6000;
                // Slot 7's saved last upgrade cost is 12, so the refund is half of it, 6.
                data.lakeData.gridSlotDatas.Single(s => s.xIndex == 1 && s.yIndex == 1).toolData.lastUpgradeCost = 12;
            }, (7, ToolBase.Tool.FishHook, 2, ContraptionBase.Direction.Null));
            decimal fish = Fish;

            // Dropping a different item on a taken tile opens the salvage panel instead of placing
            // anything.
            host.Run("drag InventoryItem_FishVacuum slot 7");
            SalvagePanel salvage = Lake.salvagePanel;
            Assert.True(salvage.gameObject.activeSelf);
            Assert.Contains("6", salvage.refundText.text);
            Assert.Equal(ToolBase.Tool.FishHook, Slot(7).tool.toolType);

            host.Run("click SalvageButton");
            Assert.False(salvage.gameObject.activeSelf);
            // The refund of 6 is paid in and the vacuum's price of 5000 is charged.
            Assert.Equal(fish + 6 - 5000, Fish);
            Assert.Equal(ToolBase.Tool.FishVacuum, Slot(7).tool.toolType);
            Assert.Equal(1, Slot(7).tool.CurrentLevel);
            Assert.Single(Tools.playerTools);
            // The lone vacuum has no tackle to boost, so fish per tap is 0.
            Assert.Equal(0m, Tools.CombinedFPT);

            host.Run("click InventoryItem_FishVacuum"); // its info fills the boost a level adds
            Assert.Contains("Level boost: +1\"", host.Run("look"));
        }

        /// <summary>
        /// B9: the vacuum boosts the tackle in its direction, the amplifier the contraptions around
        /// it, the humidifier all tackle; selecting each shows its pooled effects on the covered
        /// tiles, and deselecting hides them.
        /// </summary>
        [Fact]
        public void RangeToolsBoostCoveredTilesAndShowTheirEffects()
        {
            // Hooks at 7 and 13 stand in the column above the upward vacuum at 19; the hook at 22
            // is out of that line. The amplifier at 20 touches only the vacuum, and the humidifier
            // at 27 reaches all tackle.
            GameHost host = StartLake(Water, data => data.fish = 100,
                (7, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null),
                (13, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null),
                (22, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null),
                (19, ToolBase.Tool.FishVacuum, 1, ContraptionBase.Direction.Up),
                (20, ToolBase.Tool.Amplifier, 1, ContraptionBase.Direction.AllDirections),
                (27, ToolBase.Tool.Humidifier, 1, ContraptionBase.Direction.Global));
            // The amplifier lifts the vacuum to level 2.
            Assert.Equal(2, Slot(19).tool.ActiveLevel);
            Assert.Equal(4, Slot(7).tool.ActiveLevel);
            Assert.Equal(4, Slot(13).tool.ActiveLevel);
            Assert.Equal(2, Slot(22).tool.ActiveLevel);
            Assert.Equal(ToolBase.State.Boosted, Slot(7).tool.CurrentState);
            // 4 + 4 + 2 = 10; the hook at 22 gets only the humidifier's boost.
            Assert.Equal(10m, Tools.CombinedFPT);

            host.Run("tap slot 20");
            // The amplifier's only covered contraption is the vacuum, so one effect shows at 19.
            Assert.Equal(new[] { Slot(19).transform.position }, ActiveEffects(ToolBase.Tool.Amplifier));
            // Selecting another tool hides the previous tool's effects before showing its own.
            host.Run("tap slot 27");
            Assert.Empty(ActiveEffects(ToolBase.Tool.Amplifier));
            Assert.Equal(new[] { 7, 13, 22 }.Select(n => Slot(n).transform.position).OrderBy(p => p.y),
                ActiveEffects(ToolBase.Tool.Humidifier).OrderBy(p => p.y));
            host.Run("tap slot 19");
            Assert.Empty(ActiveEffects(ToolBase.Tool.Humidifier));
            Assert.Equal(new[] { Slot(19).transform.position }, ActiveEffects(ToolBase.Tool.FishVacuum));
            // Tapping rock deselects and hides the last effects.
            host.Run("tap slot 0");
            Assert.Empty(ActiveEffects(ToolBase.Tool.FishVacuum));
        }

        /// <summary>
        /// B10: with land left the next lake stays locked; clearing the last tile offers it, and yes
        /// builds lake 2 from LakeConfig with tools cleared and fish times SardinePacking.
        /// </summary>
        [Fact]
        public void MovingOnBuildsTheNextLakeFromLakeConfig()
        {
            // A single land tile at 7 and a hook at 8.
            GameHost host = StartLake(
                "RRRRRR" +
                "RL~~~R" +
                "R~==~R" +
                "R~==~R" +
                "R~~~~R" +
                "RRRRRR", data =>
                {
                    data.fish = 1000;
                    data.lakeData.highestLakeReached = 1;
                    // Per the assertion below, SardinePacking at 10 carries a tenth of the fish
                    // over, and TopSpot at 2 gives the 1.1 lake factor.
                    SetPerkLevel(data, PerkBase.PerkType.SardinePacking, 10);
                    SetPerkLevel(data, PerkBase.PerkType.TopSpot, 2);
                }, (8, ToolBase.Tool.FishHook, 1, ContraptionBase.Direction.Null));
            LakeConfirmationPanel panel = UIManager.Instance.hud.lakeConfirmation;

            host.Run("key LeftArrow"); // a developer's key: a player's build keeps the lake
            Assert.Equal(1, Grid.currentLake);
            Assert.Equal(GridManager.SlotType.Land, Slot(7).type);
            host.Run("key Escape");
            host.Run("wait 1.5");
            host.Run("click LakeButton");
            // Land is left, so the panel shows its locked overlay and Yes keeps lake 1.
            Assert.True(panel.lockedOverlay.gameObject.activeSelf);
            host.Run("click YesButton");
            Assert.Equal(1, Grid.currentLake);
            host.Run("click LockedOverlay/OkButton");

            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("tap slot 7");
            host.Run("click LandTileInfoWindow/PurchaseButton");
            // Clearing the last land tile opens the move-on panel unlocked.
            Assert.True(panel.gameObject.activeSelf);
            Assert.False(panel.lockedOverlay.gameObject.activeSelf);
            // Fish are read after the clear, so any land price is already taken out.
            decimal fish = Fish;
            host.Run("click YesButton");
            host.Run("wait 4");

            Lake config = Grid.levelConfig.GetLakeConfig(2);
            List<GridSlot> slots = GameHost.Slots();
            GameData data = Global.Instance.CurrentGameData;
            Assert.Equal(2, Grid.currentLake);
            Assert.Equal(2, data.lake);
            Assert.Equal(2, data.lakeData.highestLakeReached);
            // The new layout follows LakeConfig for lake 2 in both land count and gold count.
            Assert.Equal(config.removableSlots, slots.Count(s => s.type == GridManager.SlotType.Land || s.type == GridManager.SlotType.GoldenLand));
            Assert.Equal(config.goldSlots, slots.Count(s => s.type == GridManager.SlotType.GoldenLand));
            Assert.Equal(config.removableSlots, data.lakeData.removableSlotsLeft);
            Assert.Equal(0m, Grid.NewWaterSlotPrice);
            Assert.DoesNotContain(slots, s => s.hasContraption);
            Assert.Empty(Tools.playerTools);
            Assert.Equal(0m, Tools.CombinedFPS);
            // Rounded, because the carried amount is compared as one tenth of the fish held before
            // moving.
            Assert.Equal(decimal.Round(fish / 10), decimal.Round(Fish));
            Assert.Equal(2.2f, Game.CurrentLakeMultiplier, 4); // lake 2 times Top Spot's 1.1
            Assert.Equal(CameraMovement.View.Main, UIManager.Instance.camMovement.currentView);

            host.Run("quit");
            // Restarts from the same data path to check that the lake multiplier is rebuilt from
            // the saved game.
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(2.2f, Game.CurrentLakeMultiplier, 4);
        }
    }
}
