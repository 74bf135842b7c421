/*
 * Drives the perk, investing and retiring features through a GameHost by sending text commands
 * (click, tap, drag, wait, look, quit) and then checks both the scene objects and the save data.
 * Each test starts a finished game from edited save data. GoTo and ClearLandTile move it to the
 * wanted state, and the assertions read the live singletons through the static shortcuts at the
 * end. Several tests quit and start a new host on the same DataPath, which checks that a state
 * survives a reload.
 */
using System.Collections.Generic;
using System.Linq;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;
using Xunit;
using Type = ClickerFishing.PerkBase.PerkType;

namespace ClickerFishing.Tests
{
    /// <summary>Jobs C1-C5: perk rows, early unlocks, perk levels and their effects, investing, retiring.</summary>
    public class PerkInvestRetireTests
    {
        /// <summary>C1: clearing water tiles unlocks the rows whose requirement is met and shows those within 3 tiles.</summary>
        [Fact]
        public void PerkRowsUnlockAsWaterTilesAreCleared()
        {
            // With no water tiles cleared yet, the TouchTapping row starts locked and the
            // Camouflage row starts hidden.
            GameHost host = TestGame.StartFinished(data => data.fish = 10000);
            Assert.True(Row(Type.TouchTapping).Locked);
            Assert.False(Row(Type.Camouflage).gameObject.activeSelf);

            GoTo(host, "LakeViewButton");
            ClearLandTile(host);
            ClearLandTile(host);
            // Clearing two land tiles gives two water slots, which is the water count that the row
            // checks below compare against.
            Assert.Equal(2, Globals.Instance.GridManager.waterSlots);
            GoTo(host, "PerkViewButton");

            string look = host.Run("look");
            // With water 2, a row is shown when its requirement is at most 5 (within 3 tiles) and
            // locked when it is above 2. For example, a requirement of 3 is shown but stays locked
            // behind its overlay.
            foreach (PerkBase perk in Perks.playerPerks)
            {
                UpgradeButton row = perk.UIButton;
                Assert.Equal(perk.waterRequirement <= 5, row.gameObject.activeSelf);
                Assert.Equal(perk.waterRequirement > 2, row.Locked);
                Assert.Equal(perk.waterRequirement > 2, row.perkLockedOverlay.activeSelf);
            }
            Assert.Contains("UpgradeButton_Camouflage", look);
            Assert.DoesNotContain("UnlockButton_TouchTapping", look);
            Assert.DoesNotContain("Perk_Perky", look);
            // RainHat needs one tile more than the 2 cleared, so its early unlock costs (3 - 2) x
            // 5 = 5 gold fish.
            Assert.Equal("1 more water tile needed", Row(Type.RainHat).unlockRequirementText.text);
            Assert.EndsWith("x 5", Row(Type.RainHat).unlockButtonPriceText.text);
            // The unlocked and visible state is also written into the save data's perkButtonDatas,
            // not only into the scene.
            PerkButtonData saved = Global.Instance.CurrentGameData.playerData.perkButtonDatas.First(d => d.type == Type.TouchTapping);
            Assert.True(saved.unlocked && saved.visible);
        }

        /// <summary>
        /// C2: (requirement - water) x 5 gold fish unlock a row at level 1, also after a restart; short of
        /// them the bowl opens when it holds enough, else the shop.
        /// </summary>
        [Fact]
        public void UnlockingEarlyPaysGoldFishOrOpensBowlOrShop()
        {
            // 12 gold fish pays for one cheap unlock but not the later 10-fish one. ShowRows adds
            // Perky as shown but still locked.
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1000000;
                data.goldFish = 12;
                ShowRows(data, false, Type.Perky);
            });
            GoTo(host, "LakeViewButton");
            // Only one tile is cleared, so the water count is 1 for every unlock price below.
            ClearLandTile(host);
            GoTo(host, "PerkViewButton");

            // A locked row's overlay covers its upgrade button.
            Assert.Contains("UpgradeButton_RainHat (covered)", host.Run("look"));
            // The click is stopped by the LockedOverlay in front of the button, so no level is
            // bought, as the next line checks.
            Assert.Contains("is covered: the click lands on Canvas/UpgradePanel/ButtonHolder/Perk_RainHat/LockedOverlay",
                host.Run("click UpgradeButton_RainHat"));
            Assert.Equal(0, Perk(Type.RainHat).CurrentLevel);

            // TouchTapping is one tile short, so it costs (2 - 1) x 5 = 5 gold fish: 12 - 5 = 7.
            // The row opens at level 1.
            host.Run("click UnlockButton_TouchTapping");
            Assert.Equal(7, Game.GoldFish);
            Assert.False(Row(Type.TouchTapping).Locked);
            Assert.Equal(1, Perk(Type.TouchTapping).CurrentLevel);
            Assert.DoesNotContain("UnlockButton_TouchTapping", host.Run("look"));
            host.Run("quit");
            // A new host on the same data folder reloads the save. The wait 3 lets the scene
            // finish loading before anything is read.
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(1, Perk(Type.TouchTapping).CurrentLevel);
            Assert.False(Row(Type.TouchTapping).Locked);
            GoTo(host, "PerkViewButton");
            // RainHat is two tiles short at water 1, so its price is 2 x 5 = 10, more than the 7
            // held.
            Assert.Contains("\"2 more water tiles needed\" | \"or\" | \"Unlock\" | \"[goldfish01]x 10\"", host.Run("look"));

            // Short of gold fish, nothing is paid and the row stays locked. The bowl panel opens
            // instead.
            host.Run("click UnlockButton_RainHat");
            Assert.Equal(7, Game.GoldFish);
            Assert.True(Row(Type.RainHat).Locked);
            Assert.Contains("panel Canvas/BowlPanel", host.Run("look"));
            host.Run("click BowlPanel/CloseButton");

            // Perky is also too dear, but this time the shop panel opens and the bowl does not.
            host.Run("click UnlockButton_Perky");
            Assert.Equal(7, Game.GoldFish);
            Assert.Equal(0, Perk(Type.Perky).CurrentLevel);
            string look = host.Run("look");
            Assert.Contains("panel Canvas/ShopPanel", look);
            Assert.DoesNotContain("BowlPanel", look);
        }

        /// <summary>C3: a level costs its price in fish, raises effect and price, the autorod ticks; level 20 is the cap.</summary>
        [Fact]
        public void BuyingPerkLevelsUpToTwentyAppliesTheEffect()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1000000;
                data.goldFish = 5;
            });
            GoTo(host, "PerkViewButton");
            // Five gold fish pay for the early Autorod unlock, which starts the perk at level 1.
            host.Run("click UnlockButton_Autorod");
            decimal before = Fish;

            // Level 1 to 2 costs 38 fish, checked further down. The next price, 57, is 1.5 times
            // that.
            host.Run("click UpgradeButton_Autorod");
            // Fish are credited over a few frames, so the count is read only after Settle.
            Settle(host);
            PerkBase autorod = Perk(Type.Autorod);
            Assert.Equal(2, autorod.CurrentLevel);
            Assert.Equal(1f, autorod.CurrentEffect);
            Assert.Equal(57m, autorod.CurrentCost);
            Assert.EndsWith(">57", Row(Type.Autorod).priceText.text);
            // An effect of 1 at level 2 gives 1 fish per second.
            Assert.Equal(1m, Game.FishPerSecond);
            before -= 38;
            Assert.Equal(before, Fish);
            host.Run("wait 3");
            Settle(host);
            // Three seconds at 1 fish per second must add at least 3 fish.
            Assert.True(Fish - before >= 3, "the autorod ticks once a second");

            // Eighteen more clicks take the perk from level 2 to level 20.
            for (int level = 3; level <= 20; level++)
            {
                host.Run("click UpgradeButton_Autorod");
            }
            Assert.Equal(20, autorod.CurrentLevel);
            // At the cap the effect is 10. The float is compared to 3 decimal places.
            Assert.Equal(10f, autorod.CurrentEffect, 3);
            string look = host.Run("look");
            // At the cap the upgrade button leaves the look listing, and the level text shows the
            // localized max label.
            Assert.DoesNotContain("UpgradeButton_Autorod", look);
            Assert.Contains(Language.Get("Perk_Max"), Row(Type.Autorod).levelText.text);
            decimal fish = Fish;
            // Calling UpgradePerk directly at level 20 must change neither the level nor the fish.
            Perks.UpgradePerk(autorod);
            Assert.Equal(20, autorod.CurrentLevel);
            Assert.Equal(fish, Fish);
            Assert.Equal(20, Global.Instance.CurrentGameData.playerData.perkDatas.First(d => d.type == Type.Autorod).currentLevel);

            host.Run("quit");
            // After a reload, the saved level 20 brings back 10 fish per second, so 2 seconds must
            // add at least 20 fish.
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(20, Perk(Type.Autorod).CurrentLevel);
            Assert.Equal(10m, Game.FishPerSecond);
            fish = Fish;
            host.Run("wait 2");
            Settle(host);
            Assert.True(Fish - fish >= 20, "a loaded autorod ticks too");
        }

        /// <summary>C3 rule: a tool perk refreshes the tools already placed (stats and price) at once.</summary>
        [Fact]
        public void ToolPerksUpdateThePlacedTools()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 100000;
                // FishyDeals is added as shown and unlocked, so it can be bought without an early
                // unlock.
                ShowRows(data, true, Type.FishyDeals);
            });
            GoTo(host, "LakeViewButton");
            // The hook is dropped on the tile just cleared. Single also asserts it is the only
            // placed tool.
            int slot = ClearLandTile(host);
            host.Run("drag InventoryItem_FishHook slot " + slot);
            FishingTackleBase hook = (FishingTackleBase)Globals.Instance.Player.ContraptionManager.playerTools.Single();
            float perTap = hook.CurrentFishPerTap;
            decimal cost = hook.CurrentCost;
            decimal gameFishPerTap = Game.FishPerTap;
            GoTo(host, "PerkViewButton");

            host.Run("click UpgradeButton_WigglierWorms");
            // One WigglierWorms level raises the placed hook's fish per tap by 10% at once, to 4
            // decimal places.
            Assert.Equal(perTap * 1.1f, hook.CurrentFishPerTap, 4);
            // The game-wide per-tap value is recomputed on a later frame, so it is read after a
            // short wait.
            host.Run("wait 0.1");
            Assert.True(Game.FishPerTap > gameFishPerTap);
            // The hook's price was 12 before any FishyDeals level. Three levels bring it to 11.
            Assert.Equal(12m, cost);
            host.Run("click UpgradeButton_FishyDeals");
            host.Run("click UpgradeButton_FishyDeals");
            host.Run("click UpgradeButton_FishyDeals");
            Assert.Equal(11m, hook.CurrentCost);
        }

        /// <summary>
        /// C3 rule: Perky reprices every perk, TopSpot rebuilds the lake multiplier, Fishpocalypse the
        /// ascension multiplier; all three hold after a restart.
        /// </summary>
        [Fact]
        public void GameWidePerksRebuildPricesAndMultipliers()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 20000000000;
                // Lake 3 gives a lake multiplier of 3, and the ascension multiplier starts at 2.
                data.lake = 3;
                data.ascensionMultiplier = 2f;
                ShowRows(data, true, Type.Perky, Type.TopSpot, Type.Fishpocalypse);
            });
            Assert.Equal(3f, Game.CurrentLakeMultiplier);
            Assert.Equal(2f, Game.CurrentAscensionMultiplier);
            Assert.Equal(1600m, Perk(Type.Camouflage).CurrentCost);
            GoTo(host, "PerkViewButton");

            host.Run("click UpgradeButton_Perky");
            // One Perky level takes Camouflage from 1600 to 1568, which is 1600 x 0.98. The price
            // text shows 1.56K, so it is cut rather than rounded.
            Assert.Equal(1568m, Perk(Type.Camouflage).CurrentCost);
            Assert.EndsWith(">1.56K", Row(Type.Camouflage).priceText.text);
            host.Run("click UpgradeButton_TopSpot");
            // One TopSpot level gives 3 x 1.05 = 3.15. The Fishpocalypse level below gives 2 x
            // 1.05 = 2.1 and shows its background.
            Assert.Equal(3.15f, Game.CurrentLakeMultiplier, 4);
            host.Run("click UpgradeButton_Fishpocalypse");
            Assert.Equal(2.1f, Game.CurrentAscensionMultiplier, 4);
            Assert.NotNull(GameObject.Find("FishpocalypseBackground"));
            host.Run("wait 0.1");
            // Fish per tap is the product of both multipliers: 3.15 x 2.1 = 6.615.
            Assert.Equal(3.15m * 2.1m, decimal.Round(Game.FishPerTap, 4));

            host.Run("quit");
            // All three rebuilt values must come back from the save, not just from the session.
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(1568m, Perk(Type.Camouflage).CurrentCost);
            Assert.Equal(3.15f, Game.CurrentLakeMultiplier, 4);
            Assert.Equal(2.1f, Game.CurrentAscensionMultiplier, 4);
            Assert.NotNull(GameObject.Find("FishpocalypseBackground"));

            // At 6.615 a tap pays 6; the surplus pays a whole fish each time it reaches 1: 6, 7, 6, 7.
            decimal fish = Fish;
            for (int i = 0; i < 4; i++)
            {
                host.Run("tap");
            }
            host.Run("wait 1");
            // Four taps at 6.615 make 26.46, and only the whole 26 fish have been paid.
            Assert.Equal(fish + 26, Fish);
        }

        /// <summary>
        /// C4 (and C3's Finvesting): the track perks show the investing button; a deposit puts a third of
        /// the fish on each unlocked track, each cycle moves the values, texts and graph; withdraw pays
        /// the current values.
        /// </summary>
        [Fact]
        public void InvestingSplitsFishOverTracksAndWithdrawPaysCurrentValues()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 3000000000;
                // The three rows are shown and unlocked from the save, and 3 billion fish cover
                // their prices.
                ShowRows(data, true, Type.LowRiskFinvesting, Type.HighRiskFinvesting, Type.LiquidationExpert);
            });
            // Before any track perk is bought, the investing button is not shown.
            Assert.DoesNotContain("InvestingButton", host.Run("look"));
            GoTo(host, "PerkViewButton");
            host.Run("click UpgradeButton_LowRiskFinvesting");
            host.Run("click UpgradeButton_HighRiskFinvesting");
            host.Run("click UpgradeButton_LiquidationExpert");
            GoTo(host, "PerkViewButton");
            Settle(host);
            Assert.Contains("InvestingButton", host.Run("look"));
            Investing investing = Globals.Instance.Player.Investing;
            // Only the low and high tracks are bought, so the medium track stays locked.
            Assert.True(investing.lowRiskUnlocked && investing.highRiskUnlocked && !investing.mediumRiskUnlocked);

            host.Run("click InvestingButton");
            decimal fish = Fish;
            host.Run("click DepositButton");
            Settle(host);
            // The deposit puts fish / 3 on each of the two unlocked tracks. The third share that
            // would go to the locked track stays in hand.
            decimal third = fish / 3;
            Assert.Equal(fish - 2 * third, Fish);
            Assert.Equal(third, investing.lowRiskTrack.GetCurrentValue());
            Assert.Equal(third, investing.highRiskTrack.GetCurrentValue());
            // The locked track has no object, and its graph line keeps no points.
            Assert.Null(investing.mediumRiskTrack);
            Assert.Equal(1.11f, investing.lowRiskTrack.MaxMultiplier, 4);
            InvestingGraph graph = UIManager.Instance.investingPanel.InvestingGraph;
            Assert.Equal(1, graph.lowTrackLine.positionCount);
            Assert.Equal(0, graph.mediumTrackLine.positionCount);

            // One cycle lasts 58 seconds, so waiting exactly that long moves both values once.
            Assert.Equal(58f, Global.Instance.CurrentGameData.investingData.investmentCycleTime);
            host.Run("wait 58");
            decimal low = investing.lowRiskTrack.GetCurrentValue();
            decimal high = investing.highRiskTrack.GetCurrentValue();
            Assert.NotEqual(third, low);
            Assert.NotEqual(third, high);
            // After one cycle the low track stays between 0.94 and 1.111 times its deposit.
            Assert.InRange(low, third * 0.94m, third * 1.111m);
            // The graph holds the deposit point plus one point per cycle, here 2.
            Assert.Equal(2, graph.highTrackLine.positionCount);
            Assert.Equal(NumberFormatter.FormatNumber(low), UIManager.Instance.investingPanel.lowRiskValueText.text);
            // The saved investment total is the sum of the track values.
            Assert.Equal(low + high, Global.Instance.CurrentGameData.investment);

            fish = Fish;
            host.Run("click WithdrawButton");
            Settle(host);
            // Withdrawing pays the current sum. The decimal ratio is compared as a double to 6
            // decimal places.
            Assert.Equal(1.0, (double)((Fish - fish) / (low + high)), 6);
            Assert.False(investing.Invested);
            // After withdrawing, the graph lines are emptied and the value text reads 0.
            Assert.Equal(0, graph.lowTrackLine.positionCount);
            Assert.Equal("0", UIManager.Instance.investingPanel.lowRiskValueText.text);
        }

        /// <summary>
        /// C5: retiring at the required lake adds (lake multiplier - 1) x highest water count / 100 to
        /// the ascension multiplier, resets lake, perks, fish and tools, keeps gold fish, saves the count.
        /// </summary>
        [Fact]
        public void RetiringResetsTheRunAndRaisesTheMultiplier()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1000000;
                data.goldFish = 40;
                // Lake 5 with a highest water count of 8 gives (5 - 1) x 8 / 100 = 0.32, which is
                // the 32% shown and is added to a base of 1 to make 1.32.
                data.lake = 5;
                data.lakeData.highestWaterSlotCount = 8;
                // An Autorod level is set in the save to show that retiring resets perks to 0.
                data.playerData.perkDatas.First(d => d.type == Type.Autorod).currentLevel = 3;
            });
            GoTo(host, "LakeViewButton");
            int slot = ClearLandTile(host);
            host.Run("drag InventoryItem_FishHook slot " + slot);
            Assert.Single(Globals.Instance.Player.ContraptionManager.playerTools);
            GoTo(host, "LakeViewButton");

            host.Run("click AscensionButton");
            Assert.Contains("\"32%\"", host.Run("look"));
            host.Run("click RetireButton");
            host.Run("click YesButton");
            // The cutscene is showing after half a second. The reset is checked only after 2 more
            // seconds.
            host.Run("wait 0.5");
            Assert.True(UIManager.Instance.ascensionCutScene.activeSelf);
            host.Run("wait 2");
            Settle(host);

            Assert.Equal(1, Globals.Instance.GridManager.currentLake);
            Assert.Equal(1.32f, Globals.Instance.Ascension.baseAscensionMultiplier, 4);
            Assert.Equal(1.32f, Game.CurrentAscensionMultiplier, 4);
            Assert.Equal(1f, Game.CurrentLakeMultiplier);
            Assert.Equal(0m, Fish);
            // Gold fish survive the reset, while fish, perks, tools, water and income go to zero.
            Assert.Equal(40, Game.GoldFish);
            Assert.All(Perks.playerPerks, p => Assert.Equal(0, p.CurrentLevel));
            Assert.Empty(Globals.Instance.Player.Autorods);
            Assert.Equal(0, Globals.Instance.GridManager.waterSlots);
            Assert.DoesNotContain(GameHost.Slots(), s => s.hasContraption);
            Assert.Equal(0m, Game.FishPerSecond);
            Assert.Equal(1, Global.Instance.CurrentGameData.ascensions);

            host.Run("quit");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(1, Globals.Instance.Ascension.ascensionCount);
            Assert.Equal(1.32f, Game.CurrentAscensionMultiplier, 4);
            Assert.Equal(40, Game.GoldFish);
            Assert.Equal(0, Perk(Type.Autorod).CurrentLevel);
            // The reload shows the highest water count was reset and saved as 0 too.
            Assert.Equal(0, Game.HighestWaterCount);
        }

        /// <summary>
        /// These getters read the singletons on each call, so they still find the new objects after
        /// a restart.
        /// </summary>
        static PerkManager Perks => Globals.Instance.Player.PerkManager;
        static GameManager Game => Globals.Instance.GameManager;
        static decimal Fish => Game.GetFishCollected();

        /// <summary>
        /// First throws when no perk has the type, which fails the test.
        /// </summary>
        static PerkBase Perk(Type type) => Perks.playerPerks.First(p => p.type == type);

        static UpgradeButton Row(Type type) => Perk(type).UIButton;

        /// <summary>Save-data rows that are shown (and unlocked when asked), as rows left open from earlier play.</summary>
        static void ShowRows(GameData data, bool unlocked, params Type[] types)
        {
            foreach (Type type in types)
            {
                // The rows are added to the save before the game starts, so they load as if left
                // from earlier play.
                data.playerData.perkButtonDatas.Add(new PerkButtonData { type = type, visible = true, unlocked = unlocked });
            }
        }

        static void GoTo(GameHost host, string viewButton)
        {
            // The wait 3 lets the view switch finish before the next command.
            host.Run("click " + viewButton);
            host.Run("wait 3");
        }

        /// <summary>Clears the next land tile of the lake view through its info window; answers its slot number.</summary>
        static int ClearLandTile(GameHost host)
        {
            List<GridSlot> slots = GameHost.Slots();
            // The first land slot in list order is picked, and its list index is the slot number
            // that tap and drag use.
            int n = slots.FindIndex(s => s.type == GridManager.SlotType.Land);
            host.Run("tap slot " + n);
            host.Run("click PurchaseButton");
            // The wait 1.2 gives the clearing time to finish before the slot's type is checked.
            host.Run("wait 1.2");
            Assert.NotEqual(GridManager.SlotType.Land, slots[n].type);
            return n;
        }

        /// <summary>Plays frames until the fish count has settled (fish are added over a few frames).</summary>
        static void Settle(GameHost host) => host.Run("wait 0.5");
    }
}
