/*
 * Drives the angler character. Init wires up its components, applies saved outfit colors and
 * subscribes to the big-fish event; it must run before Update, which reads the state manager that
 * Init assigns. Update puts the player to sleep after timeToFallAsleep seconds without a tap and,
 * while asleep, rolls a moustache flicker every 1.75 seconds. Each tap goes through CatchFish,
 * which records the time, wakes the player and passes a 1% fish-sense flag to the fishing rod.
 * Autorod tap loops and input-lock timers all run as coroutines on this component, so every
 * StopAllCoroutines call here ends all of them together.
 */
using System.Collections;
using UnityEngine;
using System;
using Anima2D;
using System.Collections.Generic;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class Player : MonoBehaviour
    {
        #region Readonly Properties
        public FishingRod FishingRod
        {
            get { return _fishingRod; }
        }
        public List<Autorod> Autorods
        {
            get { return _autorods; }
        }
        public Investing Investing
        {
            get { return _investing; }
        }
        public PerkManager PerkManager
        {
            get { return _perkManager; }
        }
        public ToolManager ContraptionManager
        {
            get { return _playerContraptions; }
        }
        public InputManager InputManager
        {
            get { return _inputManager; }
            private set { _inputManager = value; }
        }
        #endregion

        #region Serialized Fields
        [SerializeField] private FishingRod _fishingRod;
        /// <summary>
        /// Autorods whose tap loops are running; the list is cleared when the autorod sprite is
        /// hidden.
        /// </summary>
        [SerializeField] private List<Autorod> _autorods;
        [SerializeField] private InputManager _inputManager;
        [SerializeField] private Investing _investing;
        #endregion

        public ParticleSystem _zParticles;
        public Transform autorodTransform;
        public SpriteMeshInstance shirtSprite;
        public SpriteMeshInstance pantsLeftSprite;
        public SpriteMeshInstance pantsRightSprite;
        public SpriteMeshInstance hatSprite;
        public SpriteMeshInstance moustacheLeftSprite;
        public SpriteMeshInstance moustacheRightSprite;
        private ToolManager _playerContraptions;
        public PerkManager _perkManager;
        private Animator _animator;
        private PlayerStateManager _stateManager;

        /// <summary>
        /// Time.time of the latest tap or big-fish end. It starts at 0, so an untouched player
        /// falls asleep once Time.time reaches timeToFallAsleep.
        /// </summary>
        private float _lastTapTime;
        private bool isAsleep;
        public float timeToFallAsleep = 3f;

        private float _moustacheFlickerTimer;
        /// <summary>
        /// Compared with &lt;= against a roll of 0–99, so a value of 10 gives 11 hits in 100.
        /// </summary>
        public int moustacheFlickerChance = 10;
        #region Init
        public void Init()
        {
            // The palettes must exist before anything calls PlayerColorConfig.GetRandomColor, such
            // as ChangeColors.
            PlayerColorConfig.InitializeLists();
            LoadColors();
            InputManager = GetComponent<InputManager>();
            _stateManager = GetComponentInChildren<PlayerStateManager>();
            _fishingRod = GetComponentInChildren<FishingRod>();
            _perkManager = FindObjectOfType<PerkManager>();
            _animator = GetComponentInChildren<Animator>();
            _playerContraptions = GetComponentInChildren<ToolManager>();
            _fishingRod.Initialize();
            _investing = GetComponentInChildren<Investing>();
            Globals.Instance.EventManager.bigFishEvent.EventToggled += HandleBigFishEvent;
        }
        #endregion
        private void Update()
        {
            switch (_stateManager.CurrentState)
            {
                case PlayerStateManager.StateType.Idle:
                    // ToggleSleep returns early during the Tap10x tutorial step, so this check
                    // fires again every frame until that step ends or a tap resets the timer.
                    if (Time.time - _lastTapTime >= timeToFallAsleep)
                    {
                        ToggleSleep();
                    }
                    break;
                case PlayerStateManager.StateType.Sleeping:
                    if (Time.time - _moustacheFlickerTimer >= 1.75f)
                    {
                        MoustacheFlicker();
                    }
                    break;
                // No per-frame work here, and Fishing has no case at all.
                case PlayerStateManager.StateType.BigFish:
                    break;
            }
        }
        public void AddAutorod(Autorod autorod)
        {
            _autorods.Add(autorod);
            // The tap loop runs on this Player rather than on the autorod, so it stops together
            // with this component's coroutines.
            StartCoroutine(autorod.AutomaticTaps());
        }

        public IEnumerator PauseAutorods(float time)
        {
            // Also cancels any running input lock. After time seconds, a fresh tap loop starts for
            // each listed autorod.
            StopAllCoroutines();
            yield return new WaitForSeconds(time);
            foreach (Autorod autorod in _autorods)
            {
                StartCoroutine(autorod.AutomaticTaps());
            }
        }

        public void ShowAutorodSprite(bool show)
        {
            autorodTransform.gameObject.SetActive(show);
            if(show == false)
            {
                // Hiding ends every tap loop and empties the list, so autorods must be added again
                // through AddAutorod; showing only reactivates the sprite.
                StopAllCoroutines();
                _autorods.Clear();
            }
        }

        private void LoadColors()
        {
            // Before the first ascension, the prefab's own colors are kept. Each saved color is
            // read as r, g, b with alpha left at 1, and the right pants leg and right moustache
            // half copy the left ones.
            if (Global.Instance.CurrentGameData.ascensions > 0)
            {
                var data = Global.Instance.CurrentGameData.playerData;
                shirtSprite.color = new Color(data.shirtColor[0], data.shirtColor[1], data.shirtColor[2]);
                pantsLeftSprite.color = new Color(data.pantsColor[0], data.pantsColor[1], data.pantsColor[2]);
                pantsRightSprite.color = pantsLeftSprite.color;
                hatSprite.color = new Color(data.hatColor[0], data.hatColor[1], data.hatColor[2]);
                moustacheLeftSprite.color = new Color(data.moustacheColor[0], data.moustacheColor[1], data.moustacheColor[2]);
                moustacheRightSprite.color = moustacheLeftSprite.color;
            }
        }

        private void MoustacheFlicker()
        {
            // Integer Random.Range excludes its upper bound, giving 0–99. With
            // moustacheFlickerChance 10, rolls 0 through 10 pick animState 4 (an 11% chance), and
            // all other rolls pick 1.
            int rand = UnityEngine.Random.Range(0, 100);
            if (rand <= moustacheFlickerChance)
            {
                _animator.SetInteger("animState", 4);
            }
            else
            {
                _animator.SetInteger("animState", 1);
            }
            _moustacheFlickerTimer = Time.time;
        }

        private void ToggleSleep()
        {
            // The player neither sleeps nor wakes while the tutorial is on the Tap10x step.
            if (Globals.Instance.GameManager.TutorialManager.currentStateType == Tutorial.TutorialManager.TutorialStateType.Tap10x) return;
            isAsleep = !isAsleep;
            if (isAsleep)
            {
                _zParticles.gameObject.SetActive(true);
                _stateManager.ChangeState(PlayerStateManager.StateType.Sleeping);
            }
            else
            {
                _zParticles.gameObject.SetActive(false);
                _stateManager.ChangeState(PlayerStateManager.StateType.Idle);
            }
        }

        #region Class methods
        public void PlayBigFishEndAnimation(bool caughtFish)
        {
            if (caughtFish)
            {
                // Both outcomes restart their clip from the beginning and lock input, for 2.2 s on
                // a win and 2.8 s on a loss.
                _animator.Play("player_bigFishWin", -1, 0f);
                StartCoroutine(InputManager.InputLockTimer(2.2f));
            }
            else
            {
                _animator.Play("player_bigFishLose", -1, 0f);
                StartCoroutine(InputManager.InputLockTimer(2.8f));
            }
        }
        public void PlayBigFishAlertAnimation()
        {
            _animator.Play("player_bigFishAlert", -1, 0f);
        }
        public void PlayBigFishAnimation()
        {
            // Switches animState between 0 and 3 depending on whether layer 0 is currently in
            // player_catchingBigFish.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("player_catchingBigFish"))
            {
                _animator.SetInteger("animState", 0);
            }
            else
            {
                _animator.SetInteger("animState", 3);
            }
        }

        public void CatchFish()
        {
            // Storing the tap time first restarts the sleep countdown on every tap.
            _lastTapTime = Time.time;
            if (isAsleep)
            {
                ToggleSleep();
            }
            _animator.Play("player_catchFish", -1, 0f);
            _fishingRod.CatchFish(FishSenseTaps());
            if (Globals.Instance.EventManager.rainbowEvent.IsActivated())
            {
                Globals.Instance.EventManager.rainbowEvent.RainbowTap();
            }
        }
        private bool FishSenseTaps()
        {
            // Range(1, 101) yields 1–100, so exactly one value in 100 triggers fish sense, which
            // also shortens the tap event timer.
            int rand = UnityEngine.Random.Range(1, 101);
            if (rand <= 1)
            {
                Globals.Instance.EventManager.ReduceTapEventTimer();
                return true;
            }
            return false;
        }
        #endregion

        #region Events
        /// <summary>
        /// Starting a big fish forces the player awake without going through ToggleSleep, so the
        /// Tap10x guard does not apply. Ending it returns to Idle and resets _lastTapTime, so the
        /// sleep countdown starts over.
        /// </summary>
        private void HandleBigFishEvent(bool started)
        {
            if (started)
            {
                //the player wakes up if he is sleeping, otherwise nothing happens
                isAsleep = false;
                _zParticles.gameObject.SetActive(false);
                _animator.Play("player_bigFishAlert", -1, 0f);
                _stateManager.ChangeState(PlayerStateManager.StateType.BigFish);
            }
            else
            {
                _stateManager.ChangeState(PlayerStateManager.StateType.Idle);
                _lastTapTime = Time.time;
            }
        }
        #endregion
        #region Debug methods

        /// <summary>
        /// Picks a random palette color for each body part and saves its r, g, b values into the
        /// same arrays that LoadColors reads.
        /// </summary>
        public void ChangeColors()
        {
            shirtSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Shirt);
            pantsLeftSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Pants);
            pantsRightSprite.color = pantsLeftSprite.color;
            hatSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Hat);
            moustacheLeftSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Moustache);
            moustacheRightSprite.color = moustacheLeftSprite.color;
            Global.Instance.CurrentGameData.playerData.shirtColor = new float[3] { shirtSprite.color.r, shirtSprite.color.g, shirtSprite.color.b };
            Global.Instance.CurrentGameData.playerData.pantsColor = new float[3] { pantsLeftSprite.color.r, pantsLeftSprite.color.g, pantsLeftSprite.color.b };
            Global.Instance.CurrentGameData.playerData.hatColor = new float[3] { hatSprite.color.r, hatSprite.color.g, hatSprite.color.b };
            Global.Instance.CurrentGameData.playerData.moustacheColor = new float[3] { moustacheLeftSprite.color.r, moustacheLeftSprite.color.g, moustacheLeftSprite.color.b };

        }
        #endregion

        #region Util Methods
        /// <summary>
        /// State components call this in Start to get the player's animator.
        /// </summary>
        public Animator GetAnimator()
        {
            return _animator;
        }
        #endregion
    }
}
