/*
 * Shows the title, icon, description and price of one selected grid slot, and lets the player
 * clear land or golden land through GridManager. Open stores the slot in _slotSelected, fills the
 * fields by slot type and activates the window. While the window is active, Update sets whether
 * the purchase button can be pressed and writes the golden timer. PurchasePressed asks GridManager
 * to buy the slot, then closes the window or keeps the golden price on screen. Update reads
 * _slotSelected without a null check, so the window should only be active after Open; Close clears
 * the slot and deactivates in the same call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class LandTileInfoWindow : MonoBehaviour
    {
        public delegate void WindowClosed();
        /// <summary>
        /// Raised at the start of Close, before the inventory reopens and the slot is cleared.
        /// </summary>
        public event WindowClosed WindowClosedEvent;

        /// <summary>
        /// Title keys for each slot type. The sparkling keys are used for water slots that have a
        /// whirlpool.
        /// </summary>
        public string landNameKey;
        public string goldNameKey;
        public string shallowNameKey;
        public string sparklingShallowNameKey;
        public string deepNameKey;
        public string sparklingDeepNameKey;

        /// <summary>
        /// Description keys, chosen by the same slot type and whirlpool rules as the title keys.
        /// </summary>
        public string landDescriptionKey;
        public string goldDescriptionKey;
        public string shallowDescriptionKey;
        public string sparklingShallowDescriptionKey;
        public string deepDescriptionKey;
        public string sparklingDeepDescriptionKey;

        public TextMeshProUGUI title;
        public TextMeshProUGUI price;
        public TextMeshProUGUI description;
        public TextMeshProUGUI goldTileTimer;
        public TextMeshProUGUI buttonTitleText;
        public Image icon;
        public Button purchaseButton;
        public Button closeButton;

        public bool goldSlotSetToClear;

        private GridManager _gridManager;
        /// <summary>
        /// The slot being shown, set by Open and set to null by Close.
        /// </summary>
        private GridSlot _slotSelected;

        private AudioSource _audioSource;

        /// <summary>
        /// The price uses regularMaterial for fish prices and goldMaterial for the gold fish price
        /// of a golden slot that is set to clear.
        /// </summary>
        public Material regularMaterial;
        public Material goldMaterial;

        private void Awake()
        {
            _gridManager = Globals.Instance.GridManager;
            // Searches this object and its parents for the AudioSource that plays the purchase
            // sounds.
            _audioSource = GetComponentInParent<AudioSource>();
            // Update the text when the language is changed
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        /// <summary>
        /// Re-reads the title and description in the new language, using the same type and
        /// whirlpool rules as Open. With no slot selected, nothing changes.
        /// </summary>
        private void UpdateTextFields()
        {
            if (_slotSelected != null)
            {
                if (_slotSelected.type == GridManager.SlotType.Land)
                {
                    title.text = Language.Get(landNameKey);
                    description.text = Language.Get(landDescriptionKey);
                }
                else if (_slotSelected.type == GridManager.SlotType.GoldenLand)
                {
                    title.text = Language.Get(goldNameKey);
                    description.text = Language.Get(goldDescriptionKey);
                }
                else if (_slotSelected.type == GridManager.SlotType.ShallowWater)
                {
                    if (!_slotSelected.hasWhirlpool)
                    {
                        title.text = Language.Get(shallowNameKey);
                        description.text = Language.Get(shallowDescriptionKey);
                    }
                    else
                    {
                        title.text = Language.Get(sparklingShallowNameKey);
                        description.text = Language.Get(sparklingShallowDescriptionKey);
                    }
                }
                else if (_slotSelected.type == GridManager.SlotType.DeepWater)
                {
                    if (!_slotSelected.hasWhirlpool)
                    {
                        title.text = Language.Get(deepNameKey);
                        description.text = Language.Get(deepDescriptionKey);
                    }
                    else
                    {
                        title.text = Language.Get(sparklingDeepNameKey);
                        description.text = Language.Get(sparklingDeepDescriptionKey);
                    }
                }

                // Only a language change sets the purchase button label here; Open does not set
                // it.
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>(true).text = Language.Get("Grid_Remove");
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // Each line is one case, because && binds tighter than ||. The cases are: land while
            // enough fish are held; golden land ready to break; golden land not yet set to clear
            // while the grid manager's goldSlotClearing flag is off and enough fish are held; and
            // golden land already set to clear. Water slots never enable the button.
            if (_slotSelected.type == GridManager.SlotType.Land && Globals.Instance.GameManager.GetFishCollected() >= _gridManager.NewWaterSlotPrice ||
                _slotSelected.type == GridManager.SlotType.GoldenLand && _slotSelected.ReadyToBreak ||
                _slotSelected.type == GridManager.SlotType.GoldenLand && !_slotSelected.SetToClear && !_gridManager.goldSlotClearing && Globals.Instance.GameManager.GetFishCollected() >= _gridManager.NewWaterSlotPrice ||
                _slotSelected.type == GridManager.SlotType.GoldenLand && _slotSelected.SetToClear)
            {
                purchaseButton.interactable = true;
            }
            else
            {
                purchaseButton.interactable = false;
            }

            // The clock text is written only while a golden slot is counting down. Once it is
            // ready to break, the price and the clock are blanked and the label is moved back to
            // the centre.
            if (_slotSelected.type == GridManager.SlotType.GoldenLand)
            {
                if (_slotSelected.SetToClear && !_slotSelected.ReadyToBreak)
                {
                    // FormatTimeLeft shows up to three nonzero units of the remaining time after
                    // the clock sprite.
                    goldTileTimer.text = "<sprite=\"iconsUI\" name=\"clock\">" + NumberFormatter.FormatTimeLeft(_slotSelected.GoldSlotTimer);
                }
                else if (_slotSelected.ReadyToBreak)
                {
                    price.text = string.Empty;
                    goldTileTimer.text = string.Empty;
                    buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x, 0f, buttonTitleText.rectTransform.localPosition.z);
                }
            }
        }

        public void Open(GridSlot slot)
        {
            // Close contraption panel inventory
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            // Closes the contraption info and upgrade panels before this window opens.
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();

            // Each opening resets the label to y 27, because a golden slot that is ready to break
            // moves it to 0.
            buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x, 27f, buttonTitleText.rectTransform.localPosition.z);

            if (_gridManager == null)
            {
                // If the window starts inactive, Open can run before Awake, so the grid manager is
                // looked up here. Activating the window at the end of Open then runs Awake.
                _gridManager = FindObjectOfType<GridManager>();
            }

            // Close reopens the inventory that is hidden here.
            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);

            _slotSelected = slot;

            if (slot.type == GridManager.SlotType.Land)
            {
                icon.sprite = _slotSelected.slotObjectSprite;
                purchaseButton.gameObject.SetActive(true);
                title.text = Language.Get(landNameKey);
                price.fontMaterial = regularMaterial;
                // Joins the fish sprite tag with the shortened price, so a price of 1500 shows as
                // 1.50 with the thousand suffix after the icon.
                price.text = string.Format("{0}{1}", "<sprite=\"iconsUI\" name=\"fish02\">", NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice));
                description.text = Language.Get(landDescriptionKey);
                goldTileTimer.text = string.Empty;
            }
            else if (slot.type == GridManager.SlotType.GoldenLand)
            {
                purchaseButton.gameObject.SetActive(true);
                title.text = Language.Get(goldNameKey);
                icon.sprite = _slotSelected.slotObjectSprite;
                // A golden slot has three states. When it is ready to break, the label is centred
                // and Update blanks the price. When it is not yet set to clear, the fish price is
                // shown. When it is set to clear, GoldSlotPrice is shown in gold fish with the
                // gold material.
                if (_slotSelected.ReadyToBreak)
                {
                    price.fontMaterial = regularMaterial;
                    buttonTitleText.rectTransform.localPosition = new Vector3(buttonTitleText.rectTransform.localPosition.x, 0f, buttonTitleText.rectTransform.localPosition.z);
                }
                else if (!_slotSelected.SetToClear)
                {
                    price.fontMaterial = regularMaterial;
                    price.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice);
                    goldTileTimer.text = string.Empty;
                }
                else
                {
                    price.fontMaterial = goldMaterial;
                    price.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _slotSelected.GoldSlotPrice;
                }
                description.text = Language.Get(goldDescriptionKey);
            }
            else if (slot.type == GridManager.SlotType.ShallowWater)
            {
                // Water slots have no purchase, so the button is hidden and the price and timer
                // are blank. The icon comes from the grid manager rather than from the slot.
                icon.sprite = _gridManager.shallowWaterSprite;
                price.text = string.Empty;
                goldTileTimer.text = string.Empty;
                purchaseButton.gameObject.SetActive(false);
                if (!slot.hasWhirlpool)
                {
                    title.text = Language.Get(shallowNameKey);
                    description.text = Language.Get(shallowDescriptionKey);
                }
                else
                {
                    title.text = Language.Get(sparklingShallowNameKey);
                    description.text = Language.Get(sparklingShallowDescriptionKey);
                }
            }
            else if (slot.type == GridManager.SlotType.DeepWater)
            {
                icon.sprite = _gridManager.deepWaterSprite;
                price.text = string.Empty;
                goldTileTimer.text = string.Empty;
                purchaseButton.gameObject.SetActive(false);
                if (!slot.hasWhirlpool)
                {
                    title.text = Language.Get(deepNameKey);
                    description.text = Language.Get(deepDescriptionKey);
                }
                else
                {
                    title.text = Language.Get(sparklingDeepNameKey);
                    description.text = Language.Get(sparklingDeepDescriptionKey);
                }
            }

            // Activated last, so the first Update already sees the new slot.
            gameObject.SetActive(true);
        }

        public void Close()
        {
            if (WindowClosedEvent != null)
            {
                WindowClosedEvent();
            }

            // Brings back the contraption inventory that Open hid.
            UIManager.Instance.contraptionPanel.inventory.Open();

            // Cleared together with deactivating the window, so Update does not run with a null
            // slot.
            _slotSelected = null;

            gameObject.SetActive(false);
        }

        public void PurchasePressed()
        {
            // Play audio
            if (_slotSelected.type == GridManager.SlotType.GoldenLand)
            {
                // The sound depends on the slot's state before the purchase: a select sound for a
                // golden slot not yet set to clear, and a remove sound once it is ready to break,
                // or once it is set to clear and GoldFish covers GoldSlotPrice.
                if (!_slotSelected.ReadyToBreak && !_slotSelected.SetToClear)
                {
                    Globals.Instance.AudioManager.PlayAudio(_audioSource, "GoldSelect07", AudioManager.AudioType.Effects);
                }
                else if (!_slotSelected.ReadyToBreak && _slotSelected.SetToClear)
                {
                    // Can't remove until we can afford it
                    if (Globals.Instance.GameManager.GoldFish >= _slotSelected.GoldSlotPrice)
                    {
                        Globals.Instance.AudioManager.PlayAudio(_audioSource, "GoldRemove07", AudioManager.AudioType.Effects);
                    }
                }
                else if (_slotSelected.ReadyToBreak)
                {
                    Globals.Instance.AudioManager.PlayAudio(_audioSource, "GoldRemove07", AudioManager.AudioType.Effects);
                }
            }
            else if (_slotSelected.type == GridManager.SlotType.Land)
            {
                // Land removal plays its own sound, and water slots play none.
                Globals.Instance.AudioManager.PlayAudio(_audioSource, "LandRemove09", AudioManager.AudioType.Effects);
            }

            // After GridManager carries out the purchase, NewWaterSlotPrice is read again, so the
            // price shown reflects any change the purchase made.
            _gridManager.PurchaseNewWaterSlot(_slotSelected);
            price.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(_gridManager.NewWaterSlotPrice);

            // Any slot that is not golden and not set to clear closes the window. A golden slot
            // stays open, and its price switches to the gold fish cost with the gold material.
            if (_slotSelected != null && _slotSelected.type != GridManager.SlotType.GoldenLand && !_slotSelected.SetToClear)
            {
                Close();
            }
            else if (_slotSelected != null) // Keep info window open on golden land
            {
                price.fontMaterial = goldMaterial;
                price.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _slotSelected.GoldSlotPrice;
            }
        }
    }
}
