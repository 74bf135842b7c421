/*
 * Drives one perk row in the upgrade list: its texts, price, level, progress bar and purchase
 * button, plus a lock overlay. The overlay stays up until enough water slots exist or the player
 * pays gold fish. Initialize has to run first, since the other methods read the perk it stores. It
 * restores the saved lock and visibility, subscribes to the grid's slot-cleared event and checks
 * the lock at once. The unlocked and visible flags live in the save's perkButtonDatas entries,
 * matched by perk type. EnableButton and Unlock create an entry when none exists, and ResetData
 * clears one.
 */
using System.Collections.Generic;
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class UpgradeButton : MonoBehaviour
    {
        /// <summary>
        /// Starts locked. LoadData replaces it with the saved flag, and only Unlock sets it to
        /// false.
        /// </summary>
        private bool locked = true;

        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }
        public PerkBase Perk
        {
            get { return _perk; }
        }

        public PerkBase.PerkType perkType;

        public Image icon;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI buyingMultiplier;
        public Button _purchaseButton;

        public GameObject perkLockedOverlay;
        public TextMeshProUGUI unlockRequirementText;
        public TextMeshProUGUI unlockButtonText;
        public TextMeshProUGUI orText;
        public TextMeshProUGUI unlockButtonPriceText;

        public Image progressBar;

        private bool listeningLanguageEvent;

        private PerkManager _upgradeManager;
        private UpgradeViewPanel _upgradeViewPanel;
        private AudioSource _audioSource;
        private PerkBase _perk;

        private void OnEnable()
        {
            // The flag stops repeated enables from adding the language handler again. LoadData
            // inside Initialize can trigger this enable, and it runs after _perk has been set.
            if (listeningLanguageEvent) return;
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
            listeningLanguageEvent = true;
            UpdateTextFields();
        }
        private void UpdateTextFields()
        {
            nameText.text = Language.Get(_perk.nameKey);
            unlockButtonText.text = Language.Get("Perk_Unlock_Button");
            orText.text = Language.Get("Perk_Choise");
            descriptionText.text = _perk.FormattedDescription;
            buyingMultiplier.text = Language.Get("Perk_Upgrade_Button");
            // Levels below 20 show the number; 20 and above show the localized max label.
            levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}",
                _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString() : Language.Get("Perk_Max"));

            // Missing slots = requirement minus water slots. For a requirement of 8 with 5 slots,
            // 3 gives the plural text; 1 gives the singular; 0 or less leaves the old text in
            // place.
            if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots > 1)
            {
                unlockRequirementText.text = Language.GetWithParams(
                    "Perk_Water_Tiles", _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
            }
            else if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots == 1)
            {
                unlockRequirementText.text = Language.GetWithParams(
                    "Perk_Water_Tile", _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
            }
            // Rows are built before GridManager.Init loads the water count, so the unlock price
            // follows the requirement text here.
            unlockButtonPriceText.text = $"<sprite=\"iconsUI\" name=\"goldfish01\">x {(_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5}";
        }

        /// <summary>
        /// Runs from Initialize and on each SlotClearedEvent. The row stays locked only while it is
        /// locked and the requirement exceeds the passed slot count. Every other case calls Unlock,
        /// even for a row that is already unlocked, which rewrites its saved flags.
        /// </summary>
        private void UpdateLockedStatus(int waterSlots)
        {

            if (_perk.waterRequirement > waterSlots && locked == true)
            {
                perkLockedOverlay.SetActive(true);
                if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots > 1)
                {
                    unlockRequirementText.text = Language.GetWithParams(
                        "Perk_Water_Tiles",
                        _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
                }
                else if (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots == 1)
                {
                    unlockRequirementText.text = Language.GetWithParams(
                        "Perk_Water_Tile", _perk.waterRequirement - Globals.Instance.GridManager.waterSlots);
                }

                unlockButtonPriceText.text =
                    $"<sprite=\"iconsUI\" name=\"goldfish01\">x {(_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5}";
            }
            else if (locked == true)
            {
                Unlock();
            }
            else if (locked == false)
            {
                Unlock();
            }
        }

        public void Initialize(PerkBase perk)
        {
            _perk = perk;
            _upgradeViewPanel = UIManager.Instance.upgradePanel;
            _audioSource = _upgradeViewPanel.GetComponent<AudioSource>();

            // Replaces the assigned field with the first text under the overlay, counting inactive
            // children, so the inspector value is never used.
            unlockRequirementText = perkLockedOverlay.GetComponentInChildren<TextMeshProUGUI>(true);

            icon.sprite = _perk.icon;
            nameText.text = Language.Get(_perk.nameKey);
            unlockButtonText.text = Language.Get("Perk_Unlock_Button");
            orText.text = Language.Get("Perk_Choise");
            descriptionText.text = _perk.FormattedDescription;
            levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}",
                _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString() : Language.Get("Perk_Max"));
            priceText.text = $"<sprite=\"IconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(_perk.CurrentCost)}";

            // The purchase button is hidden from level 20 on, and shown again for lower levels if
            // it was hidden.
            if (perk.CurrentLevel >= 20)
            {
                _purchaseButton.gameObject.SetActive(false);
            }
            else if(!_purchaseButton.gameObject.activeInHierarchy) _purchaseButton.gameObject.SetActive(true);
            
            // Runs before the lock check because it restores the locked flag that
            // UpdateLockedStatus tests.
            LoadData();
            
            // Subscribed once, before the lock check, so that Unlock removes this subscription and
            // only still-locked rows keep listening for cleared slots.
            Globals.Instance.GridManager.SlotClearedEvent -= UpdateLockedStatus;
            // Removing before adding keeps a repeated Initialize on the same row from registering
            // the handler twice.
            Globals.Instance.GridManager.SlotClearedEvent += UpdateLockedStatus;
            
            // A row whose requirement is already met unlocks now, without waiting for a slot to be
            // cleared.
            UpdateLockedStatus(Globals.Instance.GridManager.waterSlots);
            
            buyingMultiplier.text = Language.Get("Perk_Upgrade_Button");
        }

        /// <summary>
        /// Refreshes the numbers after an upgrade. It is also the only place shown that updates the
        /// progress bar.
        /// </summary>
        public void UpdateButtonInfo()
        {
            priceText.text = $"<sprite=\"IconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(_perk.CurrentCost)}";
            levelText.text = string.Format("<sprite=\"iconsUI\" name=\"lvl\">{0}",
                _perk.CurrentLevel < 20 ? _perk.CurrentLevel.ToString() : Language.Get("Perk_Max"));
            descriptionText.text = _perk.FormattedDescription;
            UpdateProgressBar(_perk.CurrentLevel);

            if (_perk.CurrentLevel >= 20)
            {
                _purchaseButton.gameObject.SetActive(false);
            }
            else if(!_purchaseButton.gameObject.activeInHierarchy) _purchaseButton.gameObject.SetActive(true);
        }

        public void UnlockClicked()
        {
            // The early unlock costs 5 gold fish per missing water slot: 3 missing slots cost 15.
            if (Globals.Instance.GameManager.GoldFish >= (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5)
            {
                Globals.Instance.AudioManager.PlayAudio(_audioSource, "PerkUpgradeMaxed",
                    AudioManager.AudioType.Effects);

                Globals.Instance.GameManager.GoldFish -= ((int) _perk.waterRequirement -
                                                          Globals.Instance.GridManager.waterSlots) * 5;
                // The order is unlock, then upgrade, then save, so the saved perk and the row
                // flags both reflect the unlock.
                Unlock();
                Perk.Upgrade(false);
                Perk.Save();
                // Analytics gets the localized name currently shown, not the name key.
                Globals.Instance.FrameworkBindings.Analytics.UnlockPerkEarly(nameText.text, Global.Instance.CurrentGameData.landsTransformed);
            }
            else if (Shop.Shop.GoldFishInBowl >= (_perk.waterRequirement - Globals.Instance.GridManager.waterSlots) * 5)
            {
                UIManager.Instance.hud.bowl.Open();
            }
            else
            {
                UIManager.Instance.hud.shop.Open();
            }
        }

        public void UpgradeButtonClicked()
        {
            Globals.Instance.Player.PerkManager.UpgradePerk(_perk);

            // The level is read after UpgradePerk, so reaching 20 plays the PerkUpgradeMaxed clip.
            if (_perk.CurrentLevel < 20)
            {
                Globals.Instance.AudioManager.PlayAudio(_audioSource, "PerkUpgrade", AudioManager.AudioType.Effects);
            }
            else
            {
                Globals.Instance.AudioManager.PlayAudio(_audioSource, "PerkUpgradeMaxed", AudioManager.AudioType.Effects);
            }
        }

        public void UpdateProgressBar(int level)
        {
            int count = 10;
            int keeper = 1;

            while (level >= count)
            {
                count *= 10;
                keeper++;
            }

            // The fill is level / 20, so level 5 gives 0.25. At level 20 or above it reaches 1,
            // and the bar switches to the completed colour; below that it keeps the in-progress
            // colour.
            progressBar.fillAmount = (1f / 20f) * level;
            if (progressBar.fillAmount >= 1f)
            {
                progressBar.color = new Color(64f / 255f, 1f, 167f / 255f, 1f);
            }
            else
            {
                progressBar.color = new Color(1, 0.7076588f, 0);
            }
        }

        public void EnableButton()
        {
            // Shows the row and marks every saved entry of this perk type as visible, adding a
            // visible entry if none exists.
            gameObject.SetActive(true);
            List<PerkButtonData> perkButtonDatas = Global.Instance.CurrentGameData.playerData.perkButtonDatas;
            PerkButtonData savedButtonData = null;
            
            foreach (var buttonData in perkButtonDatas)
            {
                if (buttonData.type == _perk.type)
                {
                    savedButtonData = buttonData;
                    buttonData.visible = true;
                }
            }

            if (savedButtonData == null)
            {
                PerkButtonData newButtonData = new PerkButtonData
                {
                    type = _perk.type,
                    visible = true
                };

                Global.Instance.CurrentGameData.playerData.perkButtonDatas.Add(newButtonData);
            }
        }

        public void Unlock()
        {
            // Clears the flag, hides the overlay and drops the slot handler, so an unlocked row no
            // longer reacts to cleared slots.
            locked = false;
            perkLockedOverlay.SetActive(false);
            Globals.Instance.GridManager.SlotClearedEvent -= UpdateLockedStatus;

            List<PerkButtonData> perkButtonDatas = Global.Instance.CurrentGameData.playerData.perkButtonDatas;
            PerkButtonData savedButtonData = null;
            
            // Every matching entry is updated, since this loop has no break. A new entry is added
            // only when none matched.
            foreach (var buttonData in perkButtonDatas)
            {
                if (buttonData.type == _perk.type)
                {
                    savedButtonData = buttonData;
                    buttonData.unlocked = true;
                    buttonData.visible = true;
                }
            }

            if (savedButtonData == null)
            {
                PerkButtonData newButtonData = new PerkButtonData
                {
                    type = _perk.type,
                    unlocked = true,
                    visible = true
                };

                Global.Instance.CurrentGameData.playerData.perkButtonDatas.Add(newButtonData);
            }
        }

        private void LoadData()
        {
            // Only the first matching entry is used. With no entry, the row keeps its current lock
            // and visibility.
            foreach (var buttonData in Global.Instance.CurrentGameData.playerData.perkButtonDatas)
            {
                if (buttonData.type == _perk.type)
                {
                    locked = !buttonData.unlocked;
                    gameObject.SetActive(buttonData.visible);
                    break;
                }
            }
        }

        public void ResetData()
        {
            // Changes only the first matching saved entry. The locked field and the row's active
            // state are left as they are.
            foreach (var buttonData in Global.Instance.CurrentGameData.playerData.perkButtonDatas)
            {
                if (buttonData.type == _perk.type)
                {
                    buttonData.unlocked = false;
                    buttonData.visible = false;
                    break;
                }
            }
        }
    }

}
