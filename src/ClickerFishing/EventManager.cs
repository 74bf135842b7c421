/*
 * Runs the timed cycle of tapping events and passes rain and rainbow state on to the game's fish
 * multipliers. Each frame RunTappingEventProgress adds elapsed time to a progress timer and copies
 * it into the save data. When progress reaches the current wait, it picks an event type and shows
 * the tap event button. ActivateTappingEvent then starts that event, resets progress and lengthens
 * the next wait. The wait grows with the day's event count and falls back to the base when the
 * calendar day changes. Init must run before Start, because loading saved data goes through the
 * rain and big fish references that Init finds.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System;
using UnityEngine;

namespace ClickerFishing
{
    public class EventManager : MonoBehaviour
    {
        public delegate void TapEventStarted(TappingEventType type);

        public event TapEventStarted TapEventStartedEvent;

        /// <summary>
        /// Seconds of progress needed before the next tapping event is ready. It is set to base
        /// times dailyTappingEventCount after each event.
        /// </summary>
        public float currentTimeUntilNextTappingEvent;
        public float baseTimeUntilNextTappingEvent = 60;

        [SerializeField]
        private GraphicTimer _tappingEventTimer;
        public Rain rainEvent;
        public Rainbow rainbowEvent;
        public BigFishEvent bigFishEvent;
        /// <summary>
        /// Changed only by SetBigFishEventActive and read only by BigFishEventActive.
        /// </summary>
        private bool _bigFishEventActive;

        public Player player;

        private bool _tappingEventReady;
        public bool TappingEventReady
        {
            get { return _tappingEventReady; }
        }

        /// <summary>
        /// Seconds gathered toward the next tapping event. While not ready, it is copied every
        /// frame into eventData.tappingEventProgress.
        /// </summary>
        private float _tappingProgressTimer;
        /// <summary>
        /// Null means no type has been picked yet. GetNextEventType keeps any non-Null value.
        /// </summary>
        private TappingEventType _nextEventType;
        /// <summary>
        /// Starts at 1, so the day's first wait equals the base wait.
        /// </summary>
        private int dailyTappingEventCount = 1;

        public enum EventName
        {
            Null = 0,
            Rain = 1,
            Rainbow = 2,
            BigFish = 3,
        }

        public enum TappingEventType
        {
            Null = 0,
            Rainbow = 1,
            BigFish = 2,
        }

        /// <summary>
        /// Date this session started or last crossed midnight. Update compares it with today.
        /// </summary>
        private DateTime currentSessionDate;

        /// <summary>
        /// The true argument also finds inactive children. bigFishEvent gets this manager passed
        /// in.
        /// </summary>
        public void Init()
        {
            player = FindObjectOfType<Player>();

            rainEvent = GetComponentInChildren<Rain>(true);
            rainEvent.Init();

            rainbowEvent = GetComponentInChildren<Rainbow>(true);
            rainbowEvent.Init();

            bigFishEvent = GetComponentInChildren<BigFishEvent>(true);
            bigFishEvent.Init(this);
        }

        private void Start()
        {
            // A save restores the saved timers. With no save, the wait starts at the base and is
            // written to the save data.
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                LoadEventData();
            }
            else
            {
                currentTimeUntilNextTappingEvent = baseTimeUntilNextTappingEvent;
                Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = currentTimeUntilNextTappingEvent;
            }

            // Runs after either branch, so the timer starts with the wait that was just restored
            // or set.
            _tappingEventTimer.Initialize(currentTimeUntilNextTappingEvent, false);

            currentSessionDate = DateTime.Now;
        }

        private void Update()
        {
            RunTappingEventProgress();

            // Only the date parts are compared, so a session left running from 23:59 to 00:00
            // resets once. Setting currentSessionDate to now prevents a repeat that day.
            if(currentSessionDate.Date < DateTime.Now.Date)
            {
                Debug.Log("EventManager: Daily timers reset");
                DailyResetTimer();
                UIManager.Instance.hud.boostShop.ResetAdsWatched(true);
                currentSessionDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Deactivating both buffs also resets their multipliers. The save fields and runtime
        /// counters go back to their start-of-day values.
        /// </summary>
        public void Reset()
        {
            rainEvent.DeactivateBuff();
            rainbowEvent.DeactivateBuff();

            Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = Globals.Instance.EventManager.baseTimeUntilNextTappingEvent;
            currentTimeUntilNextTappingEvent = baseTimeUntilNextTappingEvent;
            Global.Instance.CurrentGameData.eventData.biggestBigFish = 0;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = 1;

            Global.Instance.CurrentGameData.eventData.rainDuration = 0;
            Global.Instance.CurrentGameData.eventData.tappingEventProgress = 0;

            bigFishEvent.biggestFishCaught = 0;
            dailyTappingEventCount = 1;

            _tappingProgressTimer = 0;
        }

        private void RunTappingEventProgress()
        {
            // Once ready, progress stops advancing until ActivateTappingEvent clears the flag.
            if(!_tappingEventReady)
            {
                if (_tappingProgressTimer >= currentTimeUntilNextTappingEvent)
                {
                    _tappingEventReady = true;

                    _nextEventType = GetNextEventType();
                    Global.Instance.CurrentGameData.eventData.nextEventType = _nextEventType;

                    UIManager.Instance.hud.tappingEvents.ToggleTappingEventButton();
                    UIManager.Instance.mainPanel.tapEventButton.HideTimer();
                    UIManager.Instance.mainPanel.tapEventButton.SwapIcon(_nextEventType);
                }

                // The increment also runs on the frame the event becomes ready, so the saved
                // progress can end slightly above the wait.
                _tappingProgressTimer += Time.deltaTime;

                Global.Instance.CurrentGameData.eventData.tappingEventProgress = _tappingProgressTimer;

                _tappingEventTimer.UpdateTimerUIElementsIncreasing(_tappingProgressTimer);

                UIManager.Instance.hud.tappingEvents.UpdateProgressBar(_tappingProgressTimer, currentTimeUntilNextTappingEvent);
            }
            
        }

        /// <summary>
        /// Rain and Rainbow call this after every state change so their multiplier reaches
        /// GameManager. Only an active Rainbow is handled here, since Rainbow.DeactivateBuff resets
        /// its own multiplier.
        /// </summary>
        public void UpdateEvent(EventName eventName)
        {
            switch (eventName)
            {
                case EventName.Rain:
                    if (rainEvent.IsActivated())
                    {
                        // For example, fishMultiplier 0.5 with a RainHat multiplier of 2 gives an
                        // idle multiplier of 2.
                        Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1 + rainEvent.fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
                        // Contraptions are refreshed in both branches, with the same three tools
                        // passed in a different order.
                        Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishHook, ToolBase.Tool.FishNet, ToolBase.Tool.FishTrap);
                    }
                    else
                    {
                        Globals.Instance.Player.ContraptionManager.UpdateContraptions(ToolBase.Tool.FishNet, ToolBase.Tool.FishHook, ToolBase.Tool.FishTrap);
                    }
                    break;
                case EventName.Rainbow:
                    if(rainbowEvent.IsActivated())
                    {
                        Globals.Instance.GameManager.CurrentActiveFishMultiplier = 1 + rainbowEvent.fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HopelessChromantic);
                    }
                    break;
            }
        }

        private TappingEventType GetNextEventType()
        {
            // A type restored by LoadEventData, or one already picked, is kept instead of rolled
            // again.
            if(_nextEventType != TappingEventType.Null)
            {
                return _nextEventType;
            }
            // Random.Range with ints excludes the upper bound, so r is 1 or 2. That gives BigFish
            // half the time, but only after the tutorial has passed RainbowEvent.
            float r = UnityEngine.Random.Range(1, 3);

            if(r == 1 && (int)Global.Instance.CurrentGameData.tutorialState > (int)Tutorial.TutorialManager.TutorialStateType.RainbowEvent)
            {
                return TappingEventType.BigFish;
            }
            else
            {
                return TappingEventType.Rainbow;
            }
        }

        public void ActivateTappingEvent()
        {
            // Subscribers get the event type before it is cleared below.
            if(TapEventStartedEvent != null)
            {
                TapEventStartedEvent(_nextEventType);
            }

            if (_nextEventType == TappingEventType.BigFish)
            {
                bigFishEvent.ActivateEvent();
            }
            else if(_nextEventType == TappingEventType.Rainbow)
            {
                rainbowEvent.ActivateBuff();
            }

            _tappingProgressTimer = 0;
            _tappingEventReady = false;

            // Cleared so the next ready event rolls a new type.
            _nextEventType = TappingEventType.Null;

            UIManager.Instance.mainPanel.tapEventButton.SwapIcon(_nextEventType);
            UIManager.Instance.mainPanel.tapEventButton.SetPressed(true);

            Global.Instance.CurrentGameData.eventData.nextEventType = _nextEventType;

            dailyTappingEventCount++;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = dailyTappingEventCount;

            // With base 60, the count becomes 2 after the day's first event, giving a 120-second
            // wait, then 180 after the second.
            currentTimeUntilNextTappingEvent = baseTimeUntilNextTappingEvent * dailyTappingEventCount;
            Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = currentTimeUntilNextTappingEvent;
                
            UIManager.Instance.hud.tappingEvents.ToggleTappingEventButton();

            UIManager.Instance.mainPanel.tapEventButton.StartTimer(currentTimeUntilNextTappingEvent);
        }

        public bool BigFishEventActive()
        {
            return _bigFishEventActive;
        }

        public void SetBigFishEventActive(bool activate)
        {
            _bigFishEventActive = activate;
        }

        /// <summary>
        /// _tappingEventReady is not restored here. If the loaded progress already meets the wait,
        /// RunTappingEventProgress sets it on the first frame and reuses the restored type.
        /// </summary>
        public void LoadEventData()
        {
            currentTimeUntilNextTappingEvent = Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent;
            dailyTappingEventCount = Global.Instance.CurrentGameData.eventData.dailyTappingEventCount;
            // Saved progress plus the seconds reported since exit: saved 40 and 30 away gives 70.
            _tappingProgressTimer = Global.Instance.CurrentGameData.eventData.tappingEventProgress + TimePassedChecker.GetTimePassedInSeconds();

            // Reactivated even when the saved duration is 0. Rain then deactivates on its next
            // Update, because durationLeft is not above zero.
            rainEvent.ReactivateBuff(Global.Instance.CurrentGameData.eventData.rainDuration);
            bigFishEvent.biggestFishCaught = Global.Instance.CurrentGameData.eventData.biggestBigFish;

            // This reset runs after the offline time was added, so on a new day that time is
            // dropped and progress starts at 0.
            if (Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                DailyResetTimer();
            }

            // The saved type is restored whatever the progress, so an event that was ready keeps
            // the type it was saved with.
            _nextEventType = Global.Instance.CurrentGameData.eventData.nextEventType;
        }

        /// <summary>
        /// Every field is written both to the runtime state and to the save data, so the two stay
        /// equal.
        /// </summary>
        private void DailyResetTimer()
        {
            dailyTappingEventCount = 1;
            Global.Instance.CurrentGameData.eventData.dailyTappingEventCount = dailyTappingEventCount;
            currentTimeUntilNextTappingEvent = baseTimeUntilNextTappingEvent;
            Global.Instance.CurrentGameData.eventData.timeUntilNextTappingEvent = currentTimeUntilNextTappingEvent;
            _tappingProgressTimer = 0;
            Global.Instance.CurrentGameData.eventData.tappingEventProgress = _tappingProgressTimer;
        }

        /// <summary>
        /// Here the daily reset runs first, so on a new day progress equals only the time passed.
        /// Active rain and rainbow buffs are shortened by that same time.
        /// </summary>
        public void UpdateEventTimer()
        {
            if (Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                DailyResetTimer();
            }

            _tappingProgressTimer = Global.Instance.CurrentGameData.eventData.tappingEventProgress + TimePassedChecker.GetTimePassedInSeconds();
            Global.Instance.CurrentGameData.eventData.tappingEventProgress = _tappingProgressTimer;

            rainEvent.UpdateTimer();
            rainbowEvent.UpdateTimer();
        }

        /// <summary>
        /// The saved progress catches up on the next frame through RunTappingEventProgress, unless
        /// the event is already ready. Buff time left is clamped at zero by ReduceDuration.
        /// </summary>
        public void SkipTime(int seconds)
        {
            _tappingProgressTimer += seconds;

            if (rainEvent.IsActivated())
            {
                rainEvent.ReduceDuration(seconds);
            }

            if (rainbowEvent.IsActivated())
            {
                rainbowEvent.ReduceDuration(seconds);
            }
        }

        /// <summary>
        /// Adds the FishSense perk multiplier directly as seconds of progress.
        /// </summary>
        public void ReduceTapEventTimer()
        {
            _tappingProgressTimer += Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishSense);
        }

        /// <summary>
        /// Reads the saved progress, which RunTappingEventProgress keeps equal to
        /// _tappingProgressTimer while the event is not ready.
        /// </summary>
        public int TappingEventCooldownLeft()
        {
            if(TappingEventReady)
            {
                return 0;
            }

            // With a wait of 180 (base 60, count 3) and saved progress 50, this gives 180 − 50 =
            // 130. The int cast truncates, and negative results are clamped to 0.
            int cooldown = (int)(currentTimeUntilNextTappingEvent - Global.Instance.CurrentGameData.eventData.tappingEventProgress);

            if (cooldown < 0) cooldown = 0;

            return cooldown;
        }
    }
}
