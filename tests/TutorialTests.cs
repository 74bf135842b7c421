/*
 * Plays the game's tutorial through a GameHost using the player's text commands (tap, click, drag,
 * wait, quit), and checks the tutorial manager's current step after each move. The step, the
 * finger hint and the popups are read through the Globals and UIManager singletons, not from the
 * host object. Small helpers build up into larger moves: ClearNext adds the fish for a tile's
 * price and calls Clear, which first closes popups and then taps the tile and presses purchase.
 * Each test starts a game through TestGame, and the restart test quits and reopens from the same
 * data path to check what the save restores.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using UnityEngine;
using Xunit;
using Step = ClickerFishing.Tutorial.TutorialManager.TutorialStateType;

namespace ClickerFishing.Tests
{
    /// <summary>E1: the tutorial, played through the host's scenes with the player's commands.</summary>
    public class TutorialTests
    {
        /// <summary>
        /// Read fresh on every access, so loops such as TapUntilNext and WaitUntil see the step
        /// change as soon as a command advances it.
        /// </summary>
        private static Step Current => Globals.Instance.GameManager.TutorialManager.currentStateType;

        private static FingerSpriteMover Finger => Globals.Instance.GameManager.TutorialManager.fingerSprite;

        /// <summary>
        /// The hint counts as visible only when its object is active and its renderer is enabled;
        /// an active finger with a disabled renderer reads as hidden.
        /// </summary>
        private static bool FingerShown => Finger.gameObject.activeSelf && Finger.GetComponent<Renderer>().enabled;

        /// <summary>The title and message of every tutorial popup or bubble on the canvas.</summary>
        private static string Popup()
        {
            // A popup without a title gives just its message; a titled one gives "Title: message",
            // and several popups are joined with " | ". With no popups the result is empty, so
            // every Contains check against it fails.
            return string.Join(" | ", UIManager.Instance.GetComponentsInChildren<TutorialPopup>()
                .Select(p => (p.title != null ? p.title.text + ": " : string.Empty) + p.message.text));
        }

        /// <summary>The button is not hidden by its TutorialObjectEnabler (its panel may be closed).</summary>
        private static bool Shown(string name)
        {
            // Matches by name across every object and checks activeSelf, not activeInHierarchy, so
            // a button inside a closed panel still counts. Any object with that name is enough.
            return Engine.AllObjects.Any(go => go.name == name && go.activeSelf);
        }

        private static int SlotOf(GridManager.SlotType type)
        {
            // The index in the host's slot list, or -1 when no slot has that type; ClearNext
            // relies on -1 to stop.
            return GameHost.Slots().FindIndex(s => s.type == type);
        }

        /// <summary>
        /// Fish for the next land prices: what the player would earn by waiting (idle income), given
        /// at once so the test stays short. Every tutorial step is still passed by a command.
        /// </summary>
        private static void Earn(GameHost host, decimal fish)
        {
            Globals.Instance.GameManager.AddFish(fish);
            // Gives the game two seconds to run after the fish are added and before the next
            // command.
            host.Run("wait 2");
        }

        private static void ClosePopups(GameHost host)
        {
            // Multiline lets ^ and $ match each line of Look() output, so a line such as "panel
            // Canvas/BoostShopPanel" yields BoostShopPanel. Only the main, contraption and upgrade
            // panels are left open; every other listed panel gets its CloseButton clicked.
            foreach (Match m in Regex.Matches(GameHost.Look(), @"^panel Canvas/(\w+Panel)\s*$", RegexOptions.Multiline))
            {
                string panel = m.Groups[1].Value;
                if (panel != "MainPanel" && panel != "ContraptionPanel" && panel != "UpgradePanel")
                {
                    host.Run("click " + panel + "/CloseButton");
                }
            }
        }

        /// <summary>In the lake view: selects a tile of that type and clears it.</summary>
        private static void Clear(GameHost host, GridManager.SlotType type)
        {
            // Popups are closed first, so the tile tap and the purchase click run with only those
            // three panels open.
            ClosePopups(host);
            host.Run("tap slot " + SlotOf(type));
            host.Run("click PurchaseButton");
            host.Run("wait 0.2");
        }

        /// <summary>
        /// In the lake view: clears the next land or golden tile, with the fish for its price;
        /// a golden tile's timer is waited out. False when no such tile is left.
        /// </summary>
        private static bool ClearNext(GameHost host)
        {
            // A golden tile takes precedence: while one exists, only golden tiles are chosen, and
            // land waits until it is gone.
            GridSlot gold = GameHost.Slots().FirstOrDefault(s => s.type == GridManager.SlotType.GoldenLand);
            // A golden tile already set to clear is waited on in 0.5 s steps, for up to its timer
            // plus two seconds, until it is ready to break. The first call on a golden tile starts
            // its clearing, and the next call waits it out and breaks it.
            if (gold != null && gold.SetToClear)
            {
                WaitUntil(host, () => gold.ReadyToBreak, gold.GoldSlotTimer + 2f);
            }
            GridManager.SlotType type = gold != null ? GridManager.SlotType.GoldenLand : GridManager.SlotType.Land;
            if (SlotOf(type) < 0)
            {
                // Returns before Earn, so no fish are added when no tile of the chosen type is
                // left.
                return false;
            }
            // The price is read when the call runs, so each tile gets exactly the fish its current
            // price asks for.
            Earn(host, Globals.Instance.GridManager.NewWaterSlotPrice);
            Clear(host, type);
            return true;
        }

        /// <summary>Moves to the lake view or back to the main view with the lake view button.</summary>
        private static void LakeView(GameHost host, bool lake)
        {
            // The lake view is the Contraptions camera view. The button toggles between views, so
            // it is clicked only when the current view differs from the wanted one. For example,
            // from the main view with lake true it is clicked once; when already in the lake view,
            // nothing is sent.
            if ((Globals.Instance.CameraMovement.currentView == CameraMovement.View.Contraptions) != lake)
            {
                host.Run("click LakeViewButton");
                host.Run("wait 2");
            }
        }

        private static void WaitUntil(GameHost host, Func<bool> done, float seconds)
        {
            // Stops as soon as done() is true, or when the time runs out, without failing; callers
            // assert afterwards. With 120 seconds this sends at most 240 waits.
            for (float t = 0f; t < seconds && !done(); t += 0.5f)
            {
                host.Run("wait 0.5");
            }
        }

        private static void TapUntilNext(GameHost host, Step step)
        {
            // At most 40 taps, each followed by 0.2 s. It stops once the step changes and never
            // fails by itself; callers check where the step ended up.
            for (int i = 0; i < 40 && Current == step; i++)
            {
                host.Run("tap");
                host.Run("wait 0.2");
            }
        }

        private static void ChangeLake(GameHost host)
        {
            // Opens the lake prompt, confirms with YesButton, and allows five seconds for the lake
            // change before the next command.
            host.Run("click LakeButton");
            host.Run("wait 0.5");
            host.Run("click YesButton");
            host.Run("wait 5");
        }

        /// <summary>From a new game to the first step after the hook is placed (MoveToMain1).</summary>
        private static void PlayToHook(GameHost host)
        {
            // The first test's opening moves without its assertions. It ends with the hook dragged
            // onto the first shallow-water slot, at MoveToMain1.
            TapUntilNext(host, Step.Tap10x);
            host.Run("wait 1");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("tap slot " + SlotOf(GridManager.SlotType.Land));
            host.Run("wait 0.5");
            host.Run("click PurchaseButton");
            host.Run("wait 0.5");
            host.Run("drag InventoryItem_FishHook slot " + SlotOf(GridManager.SlotType.ShallowWater));
            host.Run("wait 1");
        }

        /// <summary>
        /// The whole tutorial in order. Each step is asserted right after the command that should
        /// pass it.
        /// </summary>
        [Fact]
        public void NewGamePlaysEveryStepToFinishedAndSavesIt()
        {
            GameHost host = TestGame.StartNew();
            Assert.Equal(Step.Tap10x, Current);
            Assert.Contains(Language.Get("Tutorial_Description_01"), Popup());
            Assert.Contains("10", Finger.helperText.text);
            // The lake view button is still hidden at the first step.
            Assert.False(Shown("LakeViewButton"));

            TapUntilNext(host, Step.Tap10x);
            host.Run("wait 1");
            Assert.Equal(Step.MoveToTools1, Current);
            Assert.True(FingerShown);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.SelectTile, Current);
            Assert.Contains(Language.Get("Tutorial_Title_03"), Popup());

            host.Run("tap slot " + SlotOf(GridManager.SlotType.Land));
            host.Run("wait 0.5");
            Assert.Equal(Step.RemoveTile, Current);
            Assert.True(FingerShown);
            host.Run("click PurchaseButton");
            host.Run("wait 0.5");
            // The hook step begins with the inventory open (GAPS 1, Inventory.cs:52).
            Assert.Equal(Step.PurchaseHook, Current);
            // activeInHierarchy requires the inventory and every parent of it to be active.
            Assert.True(UIManager.Instance.contraptionPanel.inventory.gameObject.activeInHierarchy);
            Assert.Contains(Language.Get("Tutorial_Title_05"), Popup());
            // Placed while the hint is still open: the closing hint must not revive the step.
            host.Run("drag InventoryItem_FishHook slot " + SlotOf(GridManager.SlotType.ShallowWater));
            host.Run("wait 1");
            Assert.Equal(Step.MoveToMain1, Current);
            Assert.True(FingerShown);

            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.Tap25x, Current);
            Assert.True(Finger.helperText.gameObject.activeInHierarchy);
            Assert.Contains("fish02", Finger.helperText.text);
            TapUntilNext(host, Step.Tap25x);
            host.Run("wait 1");
            Assert.Equal(Step.MoveToPerk1, Current);
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.PurchaseAutorod, Current);
            Assert.Contains(Language.Get("Tutorial_Title_09"), Popup());
            host.Run("click UpgradeButton_Autorod");
            host.Run("wait 1");
            Assert.Equal(Step.MoveToMain2, Current);
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            // Tap12x asks for 25 fish in all, already caught: it passes at once.
            Assert.Equal(Step.MoveToTools2, Current);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.SelectHook, Current);
            Assert.Contains(Language.Get("Tutorial_Title_13"), Popup());
            // The hook is found as the first slot holding a contraption, which is the one placed
            // earlier.
            int hook = GameHost.Slots().FindIndex(s => s.hasContraption);
            host.Run("tap slot " + hook);
            host.Run("wait 1");
            Assert.Equal(Step.UpgradeHook, Current);
            host.Run("click UpgradeButton");
            host.Run("wait 1");
            Assert.Equal(Step.MoveToMain3, Current);
            // The upgrade click raised the hook from level 1 to level 2.
            Assert.Equal(2, GameHost.Slots()[hook].tool.CurrentLevel);

            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.ActivateTapEvent, Current);
            Assert.True(FingerShown);
            host.Run("click TapEventButton");
            host.Run("wait 1");
            Assert.Equal(Step.RainbowEvent, Current);
            Assert.True(Globals.Instance.EventManager.rainbowEvent.IsActivated());
            // Waits up to two minutes, in half-second steps, for the rainbow event to end the
            // step. The player should then hold exactly 10 gold fish.
            WaitUntil(host, () => Current != Step.RainbowEvent, 120f);
            Assert.Equal(Step.ShowRainButton, Current);
            Assert.Equal(10, Globals.Instance.GameManager.GoldFish);
            host.Run("click RainButton");
            host.Run("wait 1");
            Assert.Equal(Step.PurchaseRain, Current);
            Assert.True(FingerShown);
            host.Run("click RainBuff1Button");
            host.Run("wait 1");
            Assert.Equal(Step.CloseRain, Current);
            host.Run("click BoostShopPanel/CloseButton");
            host.Run("wait 1");
            Assert.Equal(Step.ShowNextLakeButton, Current);

            LakeView(host, true);
            // Clears at most ten tiles and stops earlier when none is left. While the step is
            // still ShowNextLakeButton, the finger must stay hidden.
            for (int i = 0; i < 10 && ClearNext(host); i++)
            {
                Assert.False(Current == Step.ShowNextLakeButton && FingerShown);
            }
            host.Run("wait 0.5");
            Assert.Equal(Step.ChangeLake, Current);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.True(FingerShown);
            ChangeLake(host);
            // One lake change moves from lake 1 to lake 2.
            Assert.Equal(2, Globals.Instance.GridManager.currentLake);
            Assert.Equal(Step.ShowTimeSkipButton, Current);

            // The golden tile first (its clearing starts, then it breaks free), then land until five
            // water tiles.
            LakeView(host, true);
            // The first call starts the golden tile's clearing and the second waits out its timer
            // and breaks it, which should bring up the sparkling-water popup.
            ClearNext(host);
            ClearNext(host);
            Assert.Contains(Language.Get("Tutorial_Title_23"), Popup());
            // Keeps clearing, at most ten times, until the step leaves ShowTimeSkipButton.
            for (int i = 0; i < 10 && Current == Step.ShowTimeSkipButton; i++)
            {
                ClearNext(host);
            }
            host.Run("wait 0.5");
            Assert.Equal(Step.TimeSkip, Current);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.True(FingerShown);
            host.Run("click TimeSkipButton");
            host.Run("wait 0.5");
            Assert.Equal(Step.DeepWater, Current);
            host.Run("click TimeSkipPanel/CloseButton");

            // Deep water needs a tile with water on all four sides: on to the next lakes.
            for (int lake = 0; lake < 3 && Current == Step.DeepWater; lake++)
            {
                LakeView(host, true);
                for (int i = 0; i < 20 && !Popup().Contains(Language.Get("Tutorial_Title_25")) && ClearNext(host); i++)
                {
                }
                if (Popup().Contains(Language.Get("Tutorial_Title_25")))
                {
                    host.Run("wait 1");
                    // With the popup shown, a tap on slot 0 is expected to pass DeepWater to
                    // ShowRetireButton.
                    host.Run("tap slot 0");
                    host.Run("wait 0.5");
                    break;
                }
                // No deep-water popup on this lake: close popups, return to the main view, and
                // move to the next lake.
                ClosePopups(host);
                LakeView(host, false);
                ChangeLake(host);
            }
            Assert.Equal(Step.ShowRetireButton, Current);
            Assert.True(Shown("AscensionButton"));

            // Each lake is cleared as far as ClearNext can go before the next lake change, until
            // the step becomes Retire. The whole run should end on lake 4.
            for (int lake = 0; lake < 3 && Current == Step.ShowRetireButton; lake++)
            {
                LakeView(host, true);
                for (int i = 0; i < 20 && ClearNext(host); i++)
                {
                }
                ClosePopups(host);
                LakeView(host, false);
                ChangeLake(host);
            }
            Assert.Equal(4, Globals.Instance.GridManager.currentLake);
            Assert.Equal(Step.Retire, Current);
            Assert.True(FingerShown);
            host.Run("click AscensionButton");
            host.Run("wait 1");
            Assert.Equal(Step.Finished, Current);
            Assert.False(Finger.gameObject.activeSelf);

            // Quitting writes the save. It is then loaded back as GameData under the "GameData"
            // key, and the finished state must be in it.
            host.Run("quit");
            GameData saved = new BinaryFormatterSaveLoad<GameData>().Load("GameData");
            Assert.Equal(Step.Finished, saved.tutorialState);
        }

        /// <summary>
        /// RemoveTile and UpgradeHook need a selected tile: leaving the lake view, tapping empty
        /// space, or picking a tile without a tool, goes back to the step that selects one.
        /// </summary>
        [Fact]
        public void LosingTheSelectionGoesBackAStep()
        {
            GameHost host = TestGame.StartNew();
            TapUntilNext(host, Step.Tap10x);
            host.Run("wait 1");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            int land = SlotOf(GridManager.SlotType.Land);
            host.Run("tap slot " + land);
            host.Run("wait 0.5");
            Assert.Equal(Step.RemoveTile, Current);
            // No wait follows: the step must drop back to SelectTile at once.
            host.Run("tap 540 200"); // empty space
            Assert.Equal(Step.SelectTile, Current);
            host.Run("tap slot " + land);
            host.Run("wait 0.5");

            // Leaving the lake view also drops the selection.
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.SelectTile, Current);
            Assert.True(FingerShown);
            // Coming back shows the select-tile popup again, and the same land tile can be
            // reselected.
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Contains(Language.Get("Tutorial_Title_03"), Popup());
            host.Run("tap slot " + land);
            host.Run("wait 0.5");
            Assert.Equal(Step.RemoveTile, Current);

            host.Run("click PurchaseButton");
            host.Run("wait 0.5");
            // Picking the hook opens its info panel: the finger points at that panel's close button
            // (the stand-in lays nothing out, so the land window's is moved aside).
            UIManager.Instance.contraptionPanel.landTileInfoWindow.closeButton.transform.position = new Vector3(3f, 3f, 0f);
            host.Run("wait 1");
            // Clicking the hook in the inventory opens its info panel. The finger must then sit
            // exactly on that panel's close button.
            host.Run("tap slot 0");
            host.Run("click InventoryItem_FishHook");
            Assert.Equal(GameObject.Find("ContraptionInfoPanel/CloseButton").transform.position, Finger.transform.position);
            host.Run("click ContraptionInfoPanel/CloseButton");
            // The hook goes onto the tile just cleared, addressed by its saved index.
            host.Run("drag InventoryItem_FishHook slot " + land);
            host.Run("wait 1");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            // Replays the first test's moves, without assertions, up to SelectHook, then selects
            // the hook tile.
            TapUntilNext(host, Step.Tap25x);
            host.Run("wait 1");
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            host.Run("click UpgradeButton_Autorod");
            host.Run("wait 1");
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("tap slot " + land);
            host.Run("wait 0.5");
            Assert.Equal(Step.UpgradeHook, Current);

            host.Run("click LakeViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.SelectHook, Current);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("tap slot " + land);
            host.Run("wait 0.5");
            Assert.Equal(Step.UpgradeHook, Current);
            // SlotOf finds a land tile, which has no tool, so selecting it drops the step back.
            host.Run("tap slot " + SlotOf(GridManager.SlotType.Land));
            host.Run("wait 0.5");
            Assert.Equal(Step.SelectHook, Current);
        }

        /// <summary>
        /// A restart resumes at the saved step, with the buttons of the passed steps shown and the
        /// later ones hidden; a saved RemoveTile has lost its selection and resumes at SelectTile.
        /// </summary>
        [Fact]
        public void RestartResumesAtTheSavedStep()
        {
            GameHost host = TestGame.StartNew();
            PlayToHook(host);
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            TapUntilNext(host, Step.Tap25x);
            host.Run("wait 1");
            Assert.Equal(Step.MoveToPerk1, Current);
            host.Run("quit");

            // Reopens from the same data path so the saved step is loaded; the three-second wait
            // gives the load time to finish.
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Equal(Step.MoveToPerk1, Current);
            Assert.True(Shown("LakeViewButton") && Shown("PerkViewButton"));
            // A button of a later step stays hidden after the restart.
            Assert.False(Shown("TapEventButton"));
            Assert.True(FingerShown);
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            Assert.Equal(Step.PurchaseAutorod, Current);

            host = TestGame.StartNew();
            TapUntilNext(host, Step.Tap10x);
            host.Run("wait 1");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("tap slot " + SlotOf(GridManager.SlotType.Land));
            host.Run("wait 0.5");
            Assert.Equal(Step.RemoveTile, Current);
            host.Run("quit");

            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            // The selection is not saved, so a saved RemoveTile comes back one step earlier, at
            // SelectTile.
            Assert.Equal(Step.SelectTile, Current);
            Assert.True(Shown("LakeViewButton"));
            Assert.False(Shown("PerkViewButton"));
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("tap slot " + SlotOf(GridManager.SlotType.Land));
            host.Run("wait 0.5");
            Assert.Equal(Step.RemoveTile, Current);

            // Saved in the time-skip step with both its introductions seen: it is passed.
            host = TestGame.StartFinished(d =>
            {
                d.tutorialState = Step.TimeSkip;
                d.timeSkipIntroduced = d.sparklingWaterIntroduced = true;
            });
            // With both introductions marked as seen, the time-skip step is passed straight to
            // DeepWater.
            Assert.Equal(Step.DeepWater, Current);

            // The time-skip hint left for later: only the first gold tile cleared shows the
            // sparkling popup.
            host = TestGame.StartFinished(d => d.tutorialState = Step.TimeSkip);
            for (int lake = 1; lake <= 3; lake++)
            {
                LakeView(host, true);
                ClearNext(host);
                ClearNext(host);
                // Two ClearNext calls break a golden tile if the lake has one. The sparkling popup
                // must appear on the second pass only, not on the first or third.
                Assert.Equal(lake == 2, Popup().Contains(Language.Get("Tutorial_Title_23")));
                for (int i = 0; i < 20 && ClearNext(host); i++)
                {
                }
                ClosePopups(host);
                LakeView(host, false);
                ChangeLake(host);
            }
        }
    }
}
