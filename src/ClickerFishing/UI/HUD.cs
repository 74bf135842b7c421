/*
 * Central controller for the in-game HUD. It holds references to every popup panel and to the stat
 * labels. It opens the lake-change confirmation whenever the grid reports a cleared slot and the
 * tutorial and move conditions allow it. Other code uses it to close all popups at once, to ask
 * whether any popup is visible, to pulse the rate labels, and to push new fish, gold fish and
 * multiplier values into the text fields. Visibility is read from each panel's activeInHierarchy,
 * not from the PopupOpen flag.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class HUD : MonoBehaviour
    {
        public TextMeshProUGUI fishPerTapText;
        public TextMeshProUGUI fishPerTapMultiplierText;
        public TextMeshProUGUI fishPerSecText;
        public TextMeshProUGUI fishPerSecMultiplierText;
        public TextMeshProUGUI fishText;
        public TextMeshProUGUI goldFishText;
        public TextMeshProUGUI goldFishInBowlText;
        public Material boostedMaterial;
        public Material regularMaterial;
        public AscensionPanel ascension;
        public ShopPanel shop;
        public LakeConfirmationPanel lakeConfirmation;
        public TappingEventsPanel tappingEvents;
        public InvestingPanel investingPanel;
        public BoostShopPanel boostShop;
        public TimeSkipPanel timeSkip;
        public BowlPanel bowl;
        public SettingsPanel settings;
        public SalvagePanel salvage;
        public AudioSource audioSource;
        
        [SerializeField] private Transform bowlButtonTransform;

        /// <summary>
        /// Set by outside code through PopupOpen, and set to false by ClosePopups. ArePopupsOpen
        /// does not read it.
        /// </summary>
        private bool _popupOpen;
        
        public bool PopupOpen
        {
            get { return _popupOpen; }
            set { _popupOpen = value; }
        }

        /// <summary>
        /// Subscribes to GridManager's slot-cleared event, so every cleared slot runs
        /// PromptLakeChange.
        /// </summary>
        private void Awake()
        {
            Globals.Instance.GridManager.SlotClearedEvent += PromptLakeChange;
        }

        /// <summary>
        /// The tutorial test passes when the state is past 21 and both the sparkling and deep
        /// introductions are done, or when the tutorial is finished. After that, the prompt opens
        /// only when no slots are still required to move, no ascension is in progress, and the
        /// current lake is below 12.
        /// </summary>
        private void PromptLakeChange(int waterSlots)
        {
            if ((int) Global.Instance.CurrentGameData.tutorialState > 21 &&
                Globals.Instance.GameManager.TutorialManager.SparklingIntroduced && 
                Globals.Instance.GameManager.TutorialManager.DeepIntroduced || Global.Instance.CurrentGameData.tutorialState == Tutorial.TutorialManager.TutorialStateType.Finished)
            {
                if (Globals.Instance.GridManager.SlotsRequiredToMove <= 0 && !Globals.Instance.Ascension.IsAscending)
                {
                    if (Globals.Instance.GridManager.currentLake < 12)
                    {
                        lakeConfirmation.Open();
                    }
                }
            }
        }

        /// <summary>
        /// Closes every panel this class references, plus the idle animals popup, and then clears
        /// the popup flag.
        /// </summary>
        public void ClosePopups()
        {
            ascension.Close();
            shop.Close();
            lakeConfirmation.Close();
            tappingEvents.Close();
            investingPanel.Close();
            boostShop.Close();
            timeSkip.Close();
            bowl.Close();
            settings.Close();
            salvage.Close();

            UIManager.Instance.idleAnimalsPopup.Close();
            _popupOpen = false;
        }

        /// <summary>
        /// Any one visible panel makes the result true. The fish-gained-while-away popup is counted
        /// here even though ClosePopups does not close it.
        /// </summary>
        public bool ArePopupsOpen()
        {
            var popupOpen = false;
            
            if(ascension.gameObject.activeInHierarchy) popupOpen = true;
            if(lakeConfirmation.gameObject.activeInHierarchy) popupOpen = true;
            if(ascension.gameObject.activeInHierarchy) popupOpen = true;
            if(shop.gameObject.activeInHierarchy) popupOpen = true;
            if(tappingEvents.gameObject.activeInHierarchy) popupOpen = true;
            if(investingPanel.gameObject.activeInHierarchy) popupOpen = true;
            if(boostShop.gameObject.activeInHierarchy) popupOpen = true;
            if(timeSkip.gameObject.activeInHierarchy) popupOpen = true;
            if(bowl.gameObject.activeInHierarchy) popupOpen = true;
            if(settings.gameObject.activeInHierarchy) popupOpen = true;
            if(salvage.gameObject.activeInHierarchy) popupOpen = true;
            if(UIManager.Instance.fishGainedWhileAwayPopup.gameObject.activeInHierarchy) popupOpen = true;
            if(UIManager.Instance.idleAnimalsPopup.gameObject.activeInHierarchy) popupOpen = true;

            return popupOpen;
        }

        /// <summary>
        /// Flashes the fish-per-second label once in the given colour through the SimplePulse on
        /// that label's object.
        /// </summary>
        public void FpsPulse(Color color)
        {
            fishPerSecText.GetComponent<SimplePulse>().TriggerSingle(color);
        }

        public void FptPulse(Color color)
        {
            fishPerTapText.GetComponent<SimplePulse>().TriggerSingle(color);
        }

        /// <summary>
        /// Turns on the SimplePulse of the given transform with a new duration, so the pulse runs
        /// until something disables it again.
        /// </summary>
        public void StartPulse(Transform objTransform, float duration = 1f)
        {
            objTransform.GetComponent<SimplePulse>().enabled = true;
            objTransform.GetComponent<SimplePulse>().duration = duration;
        }

        public void UpdateFishPerSecond(decimal value)
        {
            fishPerSecText.text = NumberFormatter.FormatNumber(value);
        }
        
        public void UpdateFishPerTap(decimal value)
        {
            fishPerTapText.text = NumberFormatter.FormatNumber(value);
        }
        
        /// <summary>
        /// The int is widened to long to select the long overload of FormatNumber.
        /// </summary>
        public void UpdateGoldFish(int value)
        {
            goldFishText.text = NumberFormatter.FormatNumber((long) value);
        }

        public void UpdateGoldFishInBowl(int value)
        {
            goldFishInBowlText.text = NumberFormatter.FormatNumber((long) value);
        }

        /// <summary>
        /// The tap multiplier is the product of the lake, active fish and ascension multipliers.
        /// For example, 2 × 1.5 × 3 gives 9, shown as "x" plus the formatted 9.
        /// </summary>
        public void UpdateActiveMultiplier()
        {
            var multiplierValue = 1f * Globals.Instance.GameManager.CurrentLakeMultiplier * 
                                  Globals.Instance.GameManager.CurrentActiveFishMultiplier * Globals.Instance.GameManager.CurrentAscensionMultiplier;
            fishPerTapMultiplierText.text = "x" + NumberFormatter.FormatNumber(multiplierValue);
        }
        
        /// <summary>
        /// Same as the tap multiplier, except the idle fish multiplier replaces the active one.
        /// </summary>
        public void UpdateIdleMultiplier()
        {
            var multiplierValue = 1f * Globals.Instance.GameManager.CurrentLakeMultiplier * 
                                  Globals.Instance.GameManager.CurrentIdleFishMultiplier * Globals.Instance.GameManager.CurrentAscensionMultiplier;           
            fishPerSecMultiplierText.text = "x" + NumberFormatter.FormatNumber(multiplierValue);
        }
    }
}
