/*
 * Central HUD controller, reached through a lazily found singleton. Init fetches the EventSystem
 * used to build pointer events for the tap checks and initialises the investing and upgrade
 * panels. Each frame, the fish, gold fish, per-second and per-tap texts are rewritten from the
 * game manager. It also runs the cloud transition and ascension cut scene coroutines, spawns
 * pooled floating tap texts, opens the away-earnings popup and tests whether a touch or click
 * lands on blocking UI.
 */
using ClickerFishing.Systems;
using System.Collections;
using ClickerFishing.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace ClickerFishing.UI
{
    public class UIManager : MonoBehaviour
    {
        static UIManager _instance;

        public static UIManager Instance
        {
            get
            {
                // Falls back to a scene search when Init has not yet assigned the field; the
                // result is cached.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<UIManager>();
                }
                return _instance;
            }
        }

        public TextMeshProUGUI fishCollectedText;
        public TextMeshProUGUI goldFishCollectedText;
        public TextMeshProUGUI fishPerSecondText;
        public TextMeshProUGUI fishPerTapText;
        public MainViewPanel mainPanel;
        public UpgradeViewPanel upgradePanel;
        public ContraptionViewPanel contraptionPanel;
        public InvestingPanel investingPanel;
        public FishGainedAfkPanel fishGainedWhileAwayPopup;
        public LakeConfirmationPanel lakeConfirmationPopup;
        public RateMePanel rateMePopup;
        public BundlePanel bundlePopup;
        public ConsentPanel consentPanel;
        public CrossPromotionPopup idleAnimalsPopup;

        public CameraMovement camMovement;
        public HUD hud;
        public GameObject ascensionCutScene;
        public GraphicRaycaster[] gRaycasters;

        private GraphicRaycaster _graphicRayCaster;
        private EventSystem _eventSystem;
        private bool _performingTransition;

        public bool PerformingTransition => this._performingTransition;

        public Transform transitionClouds;
        public float transitionTime;

        private void Awake()
        {
            if (_instance != this)
            {
                Destroy(this);
            }
                
            // Gold fish bowl data is loaded here, even when the bowl object is inactive.
            gameObject.GetComponentInChildren<GoldFishBowl>(true).LoadData();
        }

        public void Init()
        {
            if (_instance == null)
            {
                _instance = this;
            }

            _graphicRayCaster = GetComponent<GraphicRaycaster>();
            _eventSystem = GetComponentInChildren<EventSystem>();
            camMovement = FindObjectOfType<CameraMovement>();
            investingPanel.Init();
            upgradePanel.Initialize();
        }

        private void Update()
        {
            this.UpdateFishCollectedText();
            this.UpdateGoldFishCollectedText();
            this.UpdateFishPerSecondText();
            this.UpdateFishPerTapText();
        }

        public void ToggleUI()
        {
            Canvas c = this.GetComponent<Canvas>();
            c.enabled = !c.enabled;
        }

        public IEnumerator PerformTransition(float transitionTime)
        {

            // Exposed through PerformingTransition; it stays true from the first frame until the
            // clouds start opening.
            _performingTransition = true;
            // Input stays locked half a second longer than the hold, which covers the 0.5 second
            // closing wait; for example, a transitionTime of 1 locks input for 1.5 seconds.
            this.StartCoroutine(Globals.Instance.Player.InputManager.InputLockTimer(transitionTime + 0.5f));

            transitionClouds.gameObject.SetActive(true);
            transitionClouds.GetComponent<Animator>().Play("cloudsClosing", -1, 0);
            yield return new WaitForSeconds(0.5f);
            // The camera moves while the clouds cover the screen, so the switch is hidden from the
            // player.
            camMovement.SwitchView(CameraMovement.View.Main);
            yield return new WaitForSeconds(transitionTime);            
            transitionClouds.GetComponent<Animator>().Play("cloudsOpening", -1, 0);
            _performingTransition = false;
        }

        public IEnumerator PlayAscensionCutScene()
        {
            // A 1 second cloud transition runs alongside. The cut scene appears 0.3 seconds in and
            // is hidden 4 seconds later, about 4.3 seconds overall, while input is locked for 4
            // seconds.
            this.StartCoroutine(Globals.Instance.Player.InputManager.InputLockTimer(4.0f));
            this.StartCoroutine(this.PerformTransition(1.0f));
            yield return new WaitForSeconds(0.3f);
            this.ascensionCutScene.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(this.ascensionCutScene.GetComponent<AudioSource>(), false);
            yield return new WaitForSeconds(3f);
            yield return new WaitForSeconds(1);
            this.ascensionCutScene.SetActive(false);
        }

        private void UpdateFishCollectedText()
        {
            this.fishCollectedText.text = NumberFormatter.FormatNumber(Globals.Instance.GameManager.GetFishCollected());
        }

        private void UpdateGoldFishCollectedText()
        {
            // The gold fish count is truncated to a whole number before formatting.
            this.goldFishCollectedText.text = NumberFormatter.FormatNumber((long)Globals.Instance.GameManager.GoldFish);
        }

        private void UpdateFishPerSecondText()
        {
            this.fishPerSecondText.text = NumberFormatter.FormatNumber(Globals.Instance.GameManager.FishPerSecond);
        }

        private void UpdateFishPerTapText()
        {
            this.fishPerTapText.text = NumberFormatter.FormatNumber(Globals.Instance.GameManager.FishPerTap);
        }

        public void ShowFishCollectedByTap(decimal fishPerTap)
        {
            Vector3 mousePos = Input.mousePosition;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);
            // Z is zeroed so the text sits on the 2D plane rather than at the camera's depth.
            worldPos.z = 0;
            var floatingText = Globals.Instance.Pools.FloatingTextPool.GetPooledObject();
            floatingText.Activate(worldPos);
            var tmpText = floatingText.GetComponent<TextMeshProUGUI>();
            tmpText.text = "+" + NumberFormatter.FormatNumber(fishPerTap);
            StartCoroutine(floatingText.FadeAndFloatText());
        }

        public void ShowFishGainedWhileAway(decimal fishGained)
        {
            // The bonus equals the amount earned, so watching the ad doubles it: 500 fish earned
            // while away gives a 500 bonus and shows 1000 afterwards.
            this.fishGainedWhileAwayPopup.SetFishesGained(fishGained, fishGained);
            this.fishGainedWhileAwayPopup.Open();
        }

        /// <summary>
        /// Checks the touch at the given index. Every raycaster adds its hits to one list, and the
        /// tap counts as blocked if any hit is tagged Button or BlockRayCast.
        /// </summary>
        public bool TapBlockedByUI(int index)
        {
            var tapBlocked = false;
            var m_PointerEventData = new PointerEventData(_eventSystem);
            m_PointerEventData.position = Input.GetTouch(index).position;

            var results = new List<RaycastResult>();

            for (int i = 0; i < gRaycasters.Length; i++)
            {
                gRaycasters[i].Raycast(m_PointerEventData, results);
            }

            foreach (var result in results)
            {
                if (result.gameObject.tag == "Button" || result.gameObject.tag == "BlockRayCast")
                {
                    tapBlocked = true;
                    break;
                }
            }

            return tapBlocked;
        }

        /// <summary>
        /// Same test as the touch overload, but using the mouse position.
        /// </summary>
        public bool TapBlockedByUI()
        {
            var tapBlocked = false;
            var m_PointerEventData = new PointerEventData(_eventSystem);
            m_PointerEventData.position = Input.mousePosition;

            var results = new List<RaycastResult>();

            for (int i = 0; i < gRaycasters.Length; i++)
            {
                gRaycasters[i].Raycast(m_PointerEventData, results);
            }

            foreach (var result in results)
            {
                if (result.gameObject.tag == "Button" || result.gameObject.tag == "BlockRayCast")
                {
                    tapBlocked = true;
                    break;
                }
            }

            return tapBlocked;
        }
    }
}
