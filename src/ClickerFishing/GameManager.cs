/*
 * Holds the player's fish, gold fish and income rates, and recomputes fish per second and per tap
 * every frame from contraptions, rod, perks and four multiplier fields, mirroring changes into the
 * shared save data in Systems.Global. The rate math reads _player, which only Init assigns, so
 * Init has to run before Start and Update touch it. Fish gains go through AddFish, which writes
 * the final total to the save at once and then raises the visible count over later frames in a
 * coroutine. Update also decides when the rate-me and starter-bundle popups open, and both reset
 * methods stop pending coroutines before zeroing progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.Pooling;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Raised from the GoldFish setter with the new count, after the save data has been updated
        /// and before the HUD is refreshed.
        /// </summary>
        public delegate void GoldFishAmountChanged(int newValue);
        public event GoldFishAmountChanged GoldFishAmountChangedEvent;

        public TutorialManager TutorialManager { get; private set; }

        /// <summary>
        /// Visible fish count; while an add coroutine runs it trails CurrentGameData.fish, which
        /// already holds the final total.
        /// </summary>
        [SerializeField] private decimal fish;

        [SerializeField] private int goldFish;

        [SerializeField] private decimal fishPerSecond;

        [SerializeField] private decimal fishPerTap;

        /// <summary>
        /// Idle income from contraptions alone, before autorod income is added; fish per tap reuses
        /// it through the RemoteControl perk multiplier.
        /// </summary>
        [SerializeField] private decimal noAutorodFPS;

        [SerializeField] private int highestWaterCount;

        /// <summary>
        /// The setter copies the value into lakeData; HardReset writes the field directly, so the
        /// saved count is left as it was.
        /// </summary>
        public int HighestWaterCount
        {
            get => highestWaterCount;
            set
            {
                highestWaterCount = value;
                Systems.Global.Instance.CurrentGameData.lakeData.highestWaterSlotCount = highestWaterCount;
            }
        }

        [SerializeField] private float currentActiveFishMultiplier = 1f;
        [SerializeField] private float currentIdleFishMultiplier = 1f;
        [SerializeField] private float currentLakeMultiplier = 1f;
        [SerializeField] private float currentAscensionMultiplier = 1f;

        private Player _player;

        /// <summary>
        /// Ascension and lake multipliers feed both the per-second and per-tap formulas, so their
        /// setters refresh both HUD readouts; active and idle refresh only their own.
        /// </summary>
        public float CurrentAscensionMultiplier
        {
            get => currentAscensionMultiplier;
            set
            {
                currentAscensionMultiplier = value;
                UIManager.Instance.hud.UpdateIdleMultiplier();
                UIManager.Instance.hud.UpdateActiveMultiplier();
            }
        }

        public float CurrentActiveFishMultiplier
        {
            get => currentActiveFishMultiplier;
            set
            {
                currentActiveFishMultiplier = value;
                UIManager.Instance.hud.UpdateActiveMultiplier();
            }
        }

        public float CurrentIdleFishMultiplier
        {
            get => currentIdleFishMultiplier;
            set
            {
                currentIdleFishMultiplier = value;
                UIManager.Instance.hud.UpdateIdleMultiplier();
            }
        }

        public float CurrentLakeMultiplier
        {
            get => currentLakeMultiplier;
            set
            {
                currentLakeMultiplier = value;
                UIManager.Instance.hud.UpdateIdleMultiplier();
                UIManager.Instance.hud.UpdateActiveMultiplier();
            }
        }

        public decimal FishPerSecond
        {
            get => fishPerSecond;
            set => fishPerSecond = value;
        }

        public decimal FishPerTap
        {
            get => fishPerTap;
            set => fishPerTap = value;
        }

        /// <summary>
        /// The setter writes the save first, then notifies listeners, then the HUD, so handlers
        /// already see the new saved value.
        /// </summary>
        public int GoldFish
        {
            get => goldFish;
            set
            {
                goldFish = value;
                Systems.Global.Instance.CurrentGameData.goldFish = goldFish;
                GoldFishAmountChangedEvent?.Invoke(goldFish);
                UIManager.Instance.hud.UpdateGoldFish(goldFish);
            }
        }

        /// <summary>
        /// Order matters: the player reference is needed by the rate math, and LoadGame must run
        /// before the tutorial state and terms flag are read from CurrentGameData.
        /// </summary>
        public void Init()
        {
            _player = Globals.Instance.Player;

            LoadGame();

            TutorialManager = GetComponentInChildren<TutorialManager>();

            if (Systems.Global.Instance.CurrentGameData.tutorialState != TutorialManager.TutorialStateType.Finished)
            {
                StartTutorial();
            }

            if (!Systems.Global.Instance.CurrentGameData.termsAccepted)
            {
                UIManager.Instance.consentPanel.Open();
            }
        }

        /// <summary>
        /// By the time Start runs, the rates are computed once so the away-time summary and boost
        /// shop see current values instead of the serialized defaults.
        /// </summary>
        private void Start()
        {
            CalculateFishPerSecond();

            TimePassedChecker.ShowFishGainedWhileAway();

            UIManager.Instance.hud.boostShop.ResetAdsWatched(false);
        }

        /// <summary>
        /// With no save, a fresh GameData is built and this component's fields are left at their
        /// serialized values; with a save, the loaded values go through the setters so the HUD,
        /// events and save mirror all update.
        /// </summary>
        private void LoadGame()
        {
            if (!(Systems.Global.Instance.SaveManager.DoesSaveExist(Systems.Global.Instance.SaveManager.GetSaveName())))
            {
                Systems.Global.Instance.CurrentGameData = new GameData
                {
                    fish = 0,
                    goldFish = 0,
                    investment = 0,
                    lake = 1,
                    ascensions = 0,
                    ascensionMultiplier = 1f,
                    landsTransformed = 0,
                    tutorialState = TutorialManager.TutorialStateType.Tap10x,
                    timeAtAppExit = DateTime.Now,
                    timeSkipAdsWatched = 0,
                    gameRated = false,
                    gameRatedStep = 0,
                    lastRatePopup = new DateTime(1970, 1, 1),
                    starterBundleBought = false,
                    starterBundleStep = 0,
                    lastBundlePopup = new DateTime(1970, 1, 1),
                    lakeData = new LakeData
                    {
                        gridSlotDatas = new List<GridSlotData>()
                    },
                    playerData = new PlayerData
                    {
                        perkDatas = new List<PerkData>(),
                        perkButtonDatas = new List<PerkButtonData>()
                    },
                    eventData = new EventData(),
                    investingData = new InvestingData(),
                    shopData = new ShopData
                    {
                        bowlMultiplier = 1f
                    },
                    settingsData = new SettingsData
                    {
                        soundMuted = false,
                        musicMuted = false
                    }
                };
            }
            else
            {
                // Passing the saved count through AddFish raises the visible count from its
                // current value over later frames rather than setting it at once; it is dropped if
                // an ascension is in progress.
                AddFish(Systems.Global.Instance.CurrentGameData.fish);
                GoldFish = Systems.Global.Instance.CurrentGameData.goldFish;
                // The lake number becomes the lake multiplier directly, for example lake 3 gives a
                // multiplier of 3.
                CurrentLakeMultiplier = Systems.Global.Instance.CurrentGameData.lake;
                // Assigning the saved value through the setter writes the same count back, which
                // only refreshes the field.
                HighestWaterCount = Systems.Global.Instance.CurrentGameData.lakeData.highestWaterSlotCount;
            }
        }

        /// <summary>
        /// Wipes progress, gold fish and ascension counters. Backing fields are written directly,
        /// so no HUD update or GoldFishAmountChangedEvent follows. As in AscensionReset, pending
        /// adds and scrolls are stopped first; a stopped scroll no longer clears the time-skip
        /// flag, so it is cleared here.
        /// </summary>
        public void HardReset()
        {
            StopAllCoroutines();
            Shop.Shop.timeSkipActive = false;

            fish = 0;
            Systems.Global.Instance.CurrentGameData.fish = 0;
            goldFish = 0;
            Systems.Global.Instance.CurrentGameData.goldFish = 0;
            // These rates are recomputed by CalculateFishPerSecond on the next Update, so the
            // values written here last at most one frame.
            fishPerSecond = 0;
            fishPerTap = 1;
            highestWaterCount = 0;
            currentAscensionMultiplier = 1f;
            Systems.Global.Instance.CurrentGameData.ascensionMultiplier = 1f;
            Systems.Global.Instance.CurrentGameData.ascensions = 0;
            Systems.Global.Instance.CurrentGameData.landsTransformed = 0;
            Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched = 0;
            Systems.Global.Instance.CurrentGameData.starterBundleBought = false;
            Systems.Global.Instance.CurrentGameData.starterBundleStep = 0;
            // Events, grid and perks are reset after the counters so their own resets run on the
            // zeroed save data.
            Globals.Instance.EventManager.Reset();
            Globals.Instance.GridManager.AscensionReset();
            Globals.Instance.Player.PerkManager.AscensionReset(true);
        }

        public void AscensionReset()
        {
            // Stopping coroutines keeps an unfinished AddFish or scroll from adding fish back
            // after the zeroing below.
            StopAllCoroutines();

            fish = 0;
            fishPerSecond = 0;
            fishPerTap = 1;
            // Unlike HardReset, this goes through the setter, so the saved highest water slot
            // count is zeroed too.
            HighestWaterCount = 0;
        }

        private void Update()
        {
            // Rates are recomputed every frame, so any change to contraptions, perks or
            // multipliers shows on the next frame without an explicit call.
            CalculateFishPerSecond();
            
            // The rate-me popup needs: not yet rated, no big-fish or rainbow event, step at most
            // 5, an hour since the last popup, and fish above 1,000,000 × 1000^step. For example
            // step 0 needs over 1,000,000 fish and step 2 over 1,000,000,000,000.
            if (!Systems.Global.Instance.CurrentGameData.gameRated && !Globals.Instance.EventManager.BigFishEventActive()
                                                          && !Globals.Instance.EventManager.rainbowEvent.IsActivated() && Systems.Global.Instance.CurrentGameData.gameRatedStep <= 5
                                                          && fish > 1000000 * (decimal)Mathf.Pow(1000, Systems.Global.Instance.CurrentGameData.gameRatedStep) && Systems.Global.Instance.CurrentGameData.lastRatePopup.AddHours(1) < DateTime.Now)
            {
                // The timestamp and step advance each time the popup opens, whatever the player
                // chooses, so each threshold is offered once and no step past 5 ever opens.
                Systems.Global.Instance.CurrentGameData.lastRatePopup = DateTime.Now;
                // A negative step has already passed the threshold check with a smaller power of
                // 1000; it is clamped to 0 here before opening.
                if (Systems.Global.Instance.CurrentGameData.gameRatedStep < 0)
                {
                    Systems.Global.Instance.CurrentGameData.gameRatedStep = 0;
                }
                UIManager.Instance.rateMePopup.Open(Systems.Global.Instance.CurrentGameData.gameRatedStep);
                Systems.Global.Instance.CurrentGameData.gameRatedStep++;
            }
            
            // The starter-bundle popup waits for no active event, step at most 2 and five minutes
            // since the last one; the step only advances when a popup actually opens.
            if (!Systems.Global.Instance.CurrentGameData.starterBundleBought && !Globals.Instance.EventManager.BigFishEventActive()
                                                                              && !Globals.Instance.EventManager.rainbowEvent.IsActivated() && Systems.Global.Instance.CurrentGameData.starterBundleStep <= 2
                                                                              && Systems.Global.Instance.CurrentGameData.lastBundlePopup.AddMinutes(5) < DateTime.Now)
            {
                if (Systems.Global.Instance.CurrentGameData.starterBundleStep < 0)
                {
                    Systems.Global.Instance.CurrentGameData.starterBundleStep = 0;
                }

                // Each step has its own income threshold: over 50, 5000 and 50000 fish per second.
                // At step 3 the outer check fails and no further bundle popups open.
                switch (Systems.Global.Instance.CurrentGameData.starterBundleStep)
                {
                    case 0:
                        if(FishPerSecond > 50)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                    case 1:
                        if(FishPerSecond > 5000)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                    case 2:
                        if(FishPerSecond > 50000)
                        {
                            UIManager.Instance.bundlePopup.Open();
                            Systems.Global.Instance.CurrentGameData.starterBundleStep++;
                            Systems.Global.Instance.CurrentGameData.lastBundlePopup = DateTime.Now;
                        }
                        break;
                }
            }
        }

        public void StartTutorial()
        {
            TutorialManager.Init(Systems.Global.Instance.CurrentGameData.tutorialState);
        }

        /// <summary>
        /// Fish per second = contraption FPS × idle × lake × ascension × Completionist ×
        /// TimeMachine × FishGauntlet, plus autorod FPS × idle × TimeMachine. For example
        /// contraption FPS 10, idle 2, lake 3, other factors 1, autorod 5 gives 60 + 10 = 70. Fish
        /// per tap = (rod + contraption FPT) × active × lake × ascension × TouchTapping ×
        /// Completionist × FishGauntlet, plus the idle part × RemoteControl.
        /// </summary>
        public void CalculateFishPerSecond()
        {
            var oldFPS = fishPerSecond;
            var oldFPT = fishPerTap;
            
            // Decimal arithmetic, and float-to-decimal casts of out-of-range values, throw
            // OverflowException; each stage catches it and saturates at decimal.MaxValue so the
            // game keeps running with a capped value.
            try
            {
                noAutorodFPS = (_player.ContraptionManager.CombinedFPS * (decimal)currentIdleFishMultiplier)
                               * (decimal)CurrentLakeMultiplier * (decimal)currentAscensionMultiplier
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist)
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine)
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                noAutorodFPS = decimal.MaxValue;
            }
            
            try
            {
                // Autorod income is scaled only by the idle and TimeMachine multipliers, not by
                // lake, ascension or the other perks.
                fishPerSecond = noAutorodFPS
                                + _player.PerkManager.GetAutorodFPS() * (decimal) currentIdleFishMultiplier
                                * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fishPerSecond = decimal.MaxValue;
            }
            
            try
            {
                fishPerTap = ((_player.FishingRod.FishPerTap + _player.ContraptionManager.CombinedFPT) * (decimal) currentActiveFishMultiplier)
                             * (decimal) CurrentLakeMultiplier * (decimal) currentAscensionMultiplier
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TouchTapping)
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist)
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet);
                fishPerTap += noAutorodFPS * (decimal) _player.PerkManager.GetMultiplier(PerkBase.PerkType.RemoteControl);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fishPerTap = decimal.MaxValue;
            }
            
            // The HUD pulses only on a change: the first colour when the rate rises, the second
            // when it falls.
            if (oldFPS != fishPerSecond)
            {
                if (oldFPS < fishPerSecond)
                {
                    UIManager.Instance.hud.FpsPulse(new Color(0.4627451f, 0.9764706f, 0.7803922f, 1f));
                }
                else
                {
                    UIManager.Instance.hud.FpsPulse(new Color(1f, 0.4078431f, 0.1294118f, 1f));
                }
            }

            if (oldFPT != fishPerTap)
            {
                if (oldFPT < fishPerTap)
                {
                    UIManager.Instance.hud.FptPulse(new Color(0.4627451f, 0.9764706f, 0.7803922f, 1f));
                }
                else
                {
                    UIManager.Instance.hud.FptPulse(new Color(1f, 0.4078431f, 0.1294118f, 1f));
                }
            }
        }
        
        /// <summary>
        /// Runs the same three calculations as CalculateFishPerSecond but without HUD pulses, and
        /// it overwrites the stored fields. A CalculateFishPerSecond call right after it therefore
        /// sees no change and does not pulse.
        /// </summary>
        public decimal GetCalculatedFPS()
        {
            try
            {
                noAutorodFPS = (_player.ContraptionManager.CombinedFPS * (decimal)currentIdleFishMultiplier) * (decimal)CurrentLakeMultiplier * (decimal)currentAscensionMultiplier
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist)
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine)
                               * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                noAutorodFPS = decimal.MaxValue;
            }

            try
            {
                fishPerSecond = noAutorodFPS + (_player.PerkManager.GetAutorodFPS() * (decimal) currentIdleFishMultiplier)
                    * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fishPerSecond = decimal.MaxValue;
            }

            try
            {
                fishPerTap = ((_player.FishingRod.FishPerTap + _player.ContraptionManager.CombinedFPT) * (decimal) currentActiveFishMultiplier)
                             * (decimal) CurrentLakeMultiplier * (decimal) currentAscensionMultiplier
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TouchTapping)
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Completionist)
                             * (decimal) Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishGauntlet);
                fishPerTap += noAutorodFPS * (decimal) _player.PerkManager.GetMultiplier(PerkBase.PerkType.RemoteControl);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fishPerTap = decimal.MaxValue;
            }

            return fishPerSecond;
        }

        /// <summary>
        /// While ascending the amount is dropped, not queued. The save gets the total the add
        /// reaches (at most decimal.MaxValue) before the gradual add starts, so a save in between
        /// keeps the whole amount.
        /// </summary>
        public void AddFish(decimal amount)
        {
            if (!Globals.Instance.Ascension.IsAscending)
            {
                // Math.Max(fish, 0) keeps the headroom term from exceeding decimal.MaxValue when
                // fish is negative, and Math.Min keeps the sum from overflowing.
                Systems.Global.Instance.CurrentGameData.fish = fish + Math.Min(amount, decimal.MaxValue - Math.Max(fish, 0));
                StartCoroutine(AddFishToCollected(amount));
            }
        }

        /// <summary>
        /// Instead of fixed steps, this variant eases the visible count to its target over the
        /// given number of seconds.
        /// </summary>
        public void AddFish(decimal amount, float numberScrollDuration)
        {
            if (!Globals.Instance.Ascension.IsAscending)
            {
                Systems.Global.Instance.CurrentGameData.fish = fish + Math.Min(amount, decimal.MaxValue - Math.Max(fish, 0));
                StartCoroutine(ScrollFishGained(amount, numberScrollDuration));
            }
        }

        /// <summary>
        /// Each frame closes a fraction of the remaining gap equal to elapsed time over duration.
        /// For example with 2 seconds, at 1 second half the remaining gap is added. On the first
        /// frame at or past the duration the fraction clamps to 1, so fish lands exactly on the
        /// target and the loop ends.
        /// </summary>
        private IEnumerator ScrollFishGained(decimal amount, float duration)
        {
            var eventTime = Time.time;
            // Elapsed time starts at zero, so the loop runs at least once unless fish already
            // meets the target.
            var distCovered = (Time.time - eventTime);
            var fracDist = distCovered / duration;
            decimal targetAmount = 0;
                
            try
            {
                targetAmount = amount + fish;
            }
            catch (OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                targetAmount = decimal.MaxValue;
            }
            
            while (fish < targetAmount && distCovered < duration)
            {
                distCovered = (Time.time - eventTime);
                fracDist = distCovered / duration;
                fish += (targetAmount - fish) * (decimal) Mathf.Clamp01(fracDist);
                yield return null;
            }

            // Clearing the time-skip flag here ties it to the end of the scroll; if the coroutine
            // is stopped first, the flag is left set.
            Shop.Shop.timeSkipActive = false;
        }

        /// <summary>
        /// Amounts whose per-frame share is below 1 (for example an amount of 5, share about 0.5)
        /// are added in one go without yielding. Larger amounts add the share once per frame until
        /// the remainder drops to zero or below: for an amount of 100 the share is just over 10,
        /// and the loop ends after ten frames. Zero or negative amounts skip the loop.
        /// </summary>
        private IEnumerator AddFishToCollected(decimal amountToAdd)
        {
            decimal floatAmount = amountToAdd;
            decimal fractionToAdd = amountToAdd * 0.100000001490116m;
            decimal leftOverDecimals = 0;

            // floatAmount tracks how much of the amount is still to be added and counts down
            // toward zero.
            while (floatAmount > 0)
            {
                if (fractionToAdd < 1)
                {
                    try
                    {
                        fish += amountToAdd;
                    }
                    catch(OverflowException e)
                    {
                        Debug.LogWarning("GameManager: " + e.Message);
                        fish = decimal.MaxValue;
                    }
                    floatAmount -= amountToAdd;
                }
                else
                {
                    try
                    {
                        fish += fractionToAdd;
                    }
                    catch(OverflowException e)
                    {
                        Debug.LogWarning("GameManager: " + e.Message);
                        fish = decimal.MaxValue;
                    }
                    leftOverDecimals += fractionToAdd - fractionToAdd;
                    floatAmount -= fractionToAdd;
                    yield return null;
                }
            }

            try
            {
                fish += decimal.Round(leftOverDecimals);
            }
            catch(OverflowException e)
            {
                Debug.LogWarning("GameManager: " + e.Message);
                fish = decimal.MaxValue;
            }
            // After the loop the save is overwritten with the visible count, which replaces the
            // total AddFish wrote earlier.
            Systems.Global.Instance.CurrentGameData.fish = fish;
        }

        /// <summary>
        /// The amount is subtracted as given, with no lower bound, and the save is updated to
        /// match.
        /// </summary>
        public void DecreaseFishCollected(decimal amount)
        {
            fish -= amount;
            Systems.Global.Instance.CurrentGameData.fish = fish;
        }

        /// <summary>
        /// While an add coroutine runs this returns the partial, still-rising visible count, not
        /// the saved total.
        /// </summary>
        public decimal GetFishCollected() => fish;
    }
}
