/*
 * Manages the perk upgrade list. Initialize gathers every UpgradeButton under the panel and hooks
 * the grid's slot-cleared event, which reveals the next perks. Each frame the panel enables the
 * purchase buttons the player can afford and fades the background by scroll position.
 * ResetPerkButtons clears progress and rebuilds the list through Initialize, and Update and the
 * checks read that list.
 */
using ClickerFishing.Systems;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class UpgradeViewPanel : MonoBehaviour, IPanel
    {
        public string unlockOneText;
        public string unlockMultipleText;
        public RectTransform buttonHolder;
        public Image backgroundGradient;
        public EventPopup eventActivatedPopup;
        public List<UpgradeButton> upgradeButtons;
        public TextMeshProUGUI title;

        public void Initialize()
        {
            upgradeButtons = new List<UpgradeButton>();
            // Inactive buttons are included so that hidden perks can be enabled later by
            // OpenNextPerkButton.
            UpgradeButton[] upgradeBtns = GetComponentsInChildren<UpgradeButton>(true);
            for (int i = 0; i < upgradeBtns.Length; i++)
            {
                upgradeButtons.Add(upgradeBtns[i]);
            }
            // The handler is removed first, so calling Initialize again keeps a single one.
            Globals.Instance.GridManager.SlotClearedEvent -= OpenNextPerkButton;
            Globals.Instance.GridManager.SlotClearedEvent += OpenNextPerkButton;
        }

        private void Start()
        {
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTitle;
        }

        public void UpdateTitle()
        {
            title.text = Language.Get("Perk_Title");
        }

        public void UpdateButtonInfo()
        {
            foreach (UpgradeButton button in upgradeButtons)
            {
                button.UpdateButtonInfo();
            }
        }

        private void OpenNextPerkButton(int waterSlots)
        {
            foreach (UpgradeButton button in upgradeButtons)
            {
                if (!button.gameObject.activeInHierarchy)
                {
                    // Reads the grid's current water slots rather than the event argument. A
                    // hidden button opens once its requirement is at most 3 above that count: with
                    // 10 slots, a requirement of 13 opens and 14 stays hidden.
                    if (button.Perk.waterRequirement - Globals.Instance.GridManager.waterSlots <= 3)
                    {
                        button.EnableButton();
                    }
                }
            }
        }

        public void ResetPerkButtons(bool hardReset = false)
        {
            foreach (var btn in upgradeButtons)
            {
                // Progress bars go to zero on every reset; ResetData runs only on a hard reset.
                btn.UpdateProgressBar(0);
                if (hardReset)
                {
                    btn.ResetData();
                }
            }
            // Clearing the list and then calling Initialize rebuilds it from the children and
            // keeps a single event subscription.
            upgradeButtons.Clear();
            Initialize();
            return;
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            UpdateButtonInteractable();
            UpdateBackgroundGradient();
        }
        
        private void UpdateBackgroundGradient()
        {
            // Alpha is the holder's y offset over its height; for example, y 300 in a 1200-high
            // holder gives 0.25, so the gradient grows as the list scrolls up.
            float buttonTablePosition = buttonHolder.localPosition.y / buttonHolder.sizeDelta.y;
            backgroundGradient.color = new Color(backgroundGradient.color.r, backgroundGradient.color.g, backgroundGradient.color.b, buttonTablePosition);
        }

        public bool CheckIfPerksAvailable()
        {
            foreach (UpgradeButton button in upgradeButtons)
            {
                // Returns true as soon as any perk costs no more than the fish collected; an empty
                // list gives false.
                if (Globals.Instance.GameManager.GetFishCollected() >= button.Perk.CurrentCost)
                    return true;
            }

            return false;
        }

        private void UpdateButtonInteractable()
        {
            foreach (UpgradeButton button in upgradeButtons)
            {
                if (Systems.Globals.Instance.GameManager.GetFishCollected() >= button.Perk.CurrentCost)
                {
                    // The interactable flag is written only when it changes, even though this runs
                    // every frame.
                    if (!button._purchaseButton.interactable)
                        button._purchaseButton.interactable = true;
                }
                else
                {
                    if (button._purchaseButton.interactable)
                        button._purchaseButton.interactable = false;
                }
            }
        }


    }
}
