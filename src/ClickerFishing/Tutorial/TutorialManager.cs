/*
 * Runs a linear tutorial in which each TutorialStateType value has its own TutorialState
 * component, built on a fresh child GameObject. When that component reports completion, the
 * manager destroys it and builds the one for the next enum value. Each step change is written to
 * the saved game data. Analytics hear when the tutorial starts, when each step ends and when it
 * completes. Init caches the HUD that Update queries, so it has to run before Update does real
 * work. Other components subscribe to StateCompletedEvent to react once a given step is done.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using TMPro;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Handlers receive the step that has just been completed, not the one that starts next.
        /// </summary>
        public delegate void StateCompleted(TutorialStateType type);

        /// <summary>
        /// Mirrored into the saved game data at the end of every StartTutorial call;
        /// TutorialObjectEnabler compares against it by enum order.
        /// </summary>
        public TutorialStateType currentStateType;

        public FingerSpriteMover fingerSprite;
        public Transform lakeButton, perkButton, speechBubble, textPanel;
        public AudioSource aSource;

        /// <summary>
        /// Backing fields for the intro properties below; Init reloads them from saved data.
        /// </summary>
        private bool timeSkipIntroduced;
        private bool deepWaterIntroduced;
        private bool sparklingWaterIntroduced;

        /// <summary>
        /// Holds the current step's component; StartTutorial replaces it and ChangeTutorial
        /// destroys it before the next one is built.
        /// </summary>
        private GameObject tutorialObj;
        private TutorialState currentState;
        private UI.HUD hud;

        #region Public Properties

        /// <summary>
        /// Each of the three intro setters also writes the new value into the saved game data, so
        /// setting the property is how the flag gets persisted.
        /// </summary>
        public bool DeepIntroduced
        {
            get
            {
                return deepWaterIntroduced;
            }
            set
            {
                deepWaterIntroduced = value;
                Global.Instance.CurrentGameData.deepWaterIntroduced = deepWaterIntroduced;
            }
        }

        public bool SparklingIntroduced
        {
            get
            {
                return sparklingWaterIntroduced;
            }
            set
            {
                sparklingWaterIntroduced = value;
                Global.Instance.CurrentGameData.sparklingWaterIntroduced = sparklingWaterIntroduced;
            }
        }

        public bool TimeSkipIntroduced
        {
            get
            {
                return timeSkipIntroduced;
            }
            set
            {
                timeSkipIntroduced = value;
                Global.Instance.CurrentGameData.timeSkipIntroduced = timeSkipIntroduced;
            }
        }

        public TutorialState CurrentState { get => currentState; }

        #endregion

        /// <summary>
        /// Raised by HandleStateCompletion after the next step has already been started.
        /// </summary>
        public event StateCompleted StateCompletedEvent;

        /// <summary>
        /// The HUD reference is taken here because Update relies on it. The three flags are read
        /// from game data and pushed back through the setters, which fills the backing fields and
        /// leaves the saved values unchanged. Passing Finished goes straight to the completion
        /// branch of StartTutorial.
        /// </summary>
        public void Init(TutorialStateType state)
        {
            hud = UIManager.Instance.hud;

            SparklingIntroduced = Global.Instance.CurrentGameData.sparklingWaterIntroduced;
            DeepIntroduced = Global.Instance.CurrentGameData.deepWaterIntroduced;
            TimeSkipIntroduced = Global.Instance.CurrentGameData.timeSkipIntroduced;

            StartTutorial(state);
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so for that frame the old object still
        /// exists alongside the one started below.
        /// </summary>
        public void ChangeTutorial(TutorialStateType state)
        {
            Destroy(tutorialObj);
            StartTutorial(state);
        }

        /// <summary>
        /// Records the step, builds its component and subscribes to its completion, or ends the
        /// tutorial for Finished. Either way the saved tutorialState matches the step just entered.
        /// </summary>
        public void StartTutorial(TutorialStateType state)
        {
            currentStateType = state;
            if (currentStateType != TutorialStateType.Finished)
            {
                // Every step's object gets the name of the TutorialState base type and is parented
                // to this manager, so it is destroyed together with it.
                tutorialObj = new GameObject(typeof(TutorialState).Name);
                tutorialObj.transform.SetParent(transform);
                // Each case adds the component for its step and hooks HandleStateCompletion. Null
                // matches no case, so for it an empty object is made and currentState keeps its
                // previous component.
                switch (currentStateType)
                {
                    case TutorialStateType.Tap10x:
                        // Only the first step reports the tutorial start to analytics, so entering
                        // at a later step sends no start event.
                        Globals.Instance.FrameworkBindings.Analytics.TutorialStart();
                        currentState = tutorialObj.AddComponent<TutorialStateFirst>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToTools1:
                        currentState = tutorialObj.AddComponent<TutorialStateSecond>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.SelectTile:
                        currentState = tutorialObj.AddComponent<TutorialStateThird>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.RemoveTile:
                        currentState = tutorialObj.AddComponent<TutorialStateFourth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseHook:
                        currentState = tutorialObj.AddComponent<TutorialStateFifth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain1:
                        currentState = tutorialObj.AddComponent<TutorialStateSixth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Tap25x:
                        currentState = tutorialObj.AddComponent<TutorialStateSeventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToPerk1:
                        currentState = tutorialObj.AddComponent<TutorialStateEighth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseAutorod:
                        currentState = tutorialObj.AddComponent<TutorialStateNinth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain2:
                        currentState = tutorialObj.AddComponent<TutorialStateTenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Tap12x:
                        currentState = tutorialObj.AddComponent<TutorialStateEleventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToTools2:
                        currentState = tutorialObj.AddComponent<TutorialStateTwelvth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.SelectHook:
                        currentState = tutorialObj.AddComponent<TutorialStateThirteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.UpgradeHook:
                        currentState = tutorialObj.AddComponent<TutorialStateFourteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.MoveToMain3:
                        currentState = tutorialObj.AddComponent<TutorialStateFifteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ActivateTapEvent:
                        currentState = tutorialObj.AddComponent<TutorialStateSixteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.RainbowEvent:
                        currentState = tutorialObj.AddComponent<TutorialStateSeventeenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowRainButton:
                        currentState = tutorialObj.AddComponent<TutorialStateEighteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.PurchaseRain:
                        currentState = tutorialObj.AddComponent<TutorialStateNineteenth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.CloseRain:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentieth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowNextLakeButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfirst>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ChangeLake:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentysecond>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowTimeSkipButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentythird>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.TimeSkip:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfourth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.DeepWater:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyfifth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.ShowRetireButton:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentysixth>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                    case TutorialStateType.Retire:
                        currentState = tutorialObj.AddComponent<TutorialStateTwentyseventh>();
                        currentState.TutorialStateCompletedEvent += HandleStateCompletion;
                        break;
                }
            }
            else
            {
                // Completion path: the finger sprite is hidden when one is assigned, and analytics
                // get the completion call.
                Debug.Log("Tutorial completed");
                if (fingerSprite != null)
                {
                    fingerSprite.Hide();
                }
                currentStateType = TutorialStateType.Finished;
                Globals.Instance.FrameworkBindings.Analytics.TutorialComplete();
            }
            // Runs for both branches, so Finished is persisted just like every ordinary step.
            Global.Instance.CurrentGameData.tutorialState = currentStateType;
        }

        /// <summary>
        /// Does nothing before a step is started (Null) or after the tutorial ends. Otherwise it
        /// decides each frame whether the finger sprite's renderer is shown.
        /// </summary>
        private void Update()
        {
            if (currentStateType != TutorialStateType.Finished &&
                currentStateType != TutorialStateType.Null)
            {
                // In these two steps the finger is forced visible, and the return skips the popup
                // and text-box checks, so it stays shown even over open popups.
                if (currentStateType == TutorialStateType.PurchaseRain ||
                    currentStateType == TutorialStateType.ChangeLake)
                {
                    if (!fingerSprite.GetComponent<Renderer>().enabled)
                    {
                        fingerSprite.GetComponent<Renderer>().enabled = true;
                    }
                    return;
                }
                // Because && binds tighter than ||, this reads as (popups open and finger shown)
                // or text box active. The else branch shows the finger again only when no popup is
                // open and no text box is active. Example: if a popup closes while a text box is
                // still up, the first test stays true and the finger stays hidden.
                if (hud.ArePopupsOpen() && fingerSprite.GetComponent<Renderer>().enabled || currentState.TextBoxActive())
                {
                    fingerSprite.GetComponent<Renderer>().enabled = false;
                }
                else if (!hud.ArePopupsOpen() && !fingerSprite.GetComponent<Renderer>().enabled && !currentState.TextBoxActive())
                {
                    fingerSprite.GetComponent<Renderer>().enabled = true;
                }
            }
        }

        /// <summary>
        /// Called by the current step's component. It unsubscribes before ChangeTutorial replaces
        /// currentState, so the old component is the one detached.
        /// </summary>
        private void HandleStateCompletion()
        {
            currentState.TutorialStateCompletedEvent -= HandleStateCompletion;
            // The analytics step number is the enum's ordinal, e.g. 1 for Tap10x, so reordering
            // the enum changes the reported numbers.
            Globals.Instance.FrameworkBindings.Analytics.TutorialStep((int)currentStateType);
            // Relies on the enum being sequential. Completing Tap10x (1) starts MoveToTools1 (2),
            // and completing Retire (27) gives Finished (28), which ends the tutorial.
            ChangeTutorial(currentStateType + 1);
            if (StateCompletedEvent != null)
            {
                // currentStateType already holds the new step here, so subtracting one yields the
                // step just finished, e.g. MoveToTools1 − 1 = Tap10x.
                StateCompletedEvent(currentStateType - 1);
            }
        }

        /// <summary>
        /// Lets a language switch refresh the on-screen message of the running step; skipped when
        /// there is no step or it shows no message.
        /// </summary>
        public void LanguageChanged()
        {
            if (CurrentState != null && CurrentState.HasMessage())
            {
                CurrentState.UpdateText();
            }
        }

        #region Other stuff
        /// <summary>
        /// Declaration order is the tutorial order. HandleStateCompletion advances by adding one,
        /// and TutorialObjectEnabler compares values with &lt; and - 1, so inserting a step shifts
        /// what every later value means. Finished must stay directly after the last real step.
        /// </summary>
        public enum TutorialStateType
        {
            /// <summary>
            /// Means no step is running: Update ignores it, and StartTutorial builds no step
            /// component for it.
            /// </summary>
            Null,
            Tap10x,
            MoveToTools1,
            SelectTile,
            RemoveTile,
            PurchaseHook,
            MoveToMain1,
            Tap25x,
            MoveToPerk1,
            PurchaseAutorod,
            MoveToMain2,
            Tap12x,
            MoveToTools2,
            SelectHook,
            UpgradeHook,
            MoveToMain3,
            ActivateTapEvent,
            RainbowEvent,
            ShowRainButton,
            PurchaseRain,
            CloseRain,
            ShowNextLakeButton,
            ChangeLake,
            ShowTimeSkipButton,
            TimeSkip,
            DeepWater,
            ShowRetireButton,
            Retire,
            Finished,
        }
        #endregion
    }
}
