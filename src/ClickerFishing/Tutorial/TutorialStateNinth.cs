/*
 * A tutorial step on the Upgrades view that ends when the Autorod perk is purchased, which
 * PerkManager signals through AutorodPurchasedEvent. Each time the player enters the view, a text
 * panel opens. Closing the panel runs ShowFingerSprite, which points the finger at the Autorod
 * upgrade's purchase button. Leaving the view stops the finger and points it back toward Upgrades.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateNinth : TutorialState
    {
        public TutorialStateNinth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseAutorod;
            stateName = "PurchaseAutorod";
            tutorialView = CameraMovement.View.Upgrades;

            Globals.Instance.Player.PerkManager.AutorodPurchasedEvent += HandleAutorodPurchased;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            messageLocalizationKey = "Tutorial_Description_09";
            titleLocalizationKey = "Tutorial_Title_09";
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        private void ShowFingerSprite()
        {
            // Show receives the transform from GetStartPos, which can be null when no Autorod
            // button exists.
            tutorialManager.fingerSprite.Show(GetStartPos());

            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleAutorodPurchased()
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.Player.PerkManager.AutorodPurchasedEvent -= HandleAutorodPurchased;
            base.OnDisable();
        }

        /// <summary>
        /// Returns the purchase-button transform of the first upgrade button whose perkType is
        /// Autorod, or null if the list has none.
        /// </summary>
        private Transform GetStartPos()
        {
            foreach(UpgradeButton button in UIManager.Instance.upgradePanel.upgradeButtons)
            {
                if(button.perkType == PerkBase.PerkType.Autorod)
                {
                    return button._purchaseButton.transform;
                }
            }

            return null;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.StopAllCoroutines();
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                // A new panel is instantiated on every entry to Upgrades, and its close event is
                // wired to ShowFingerSprite.
                tutorialTextBox = Object.Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();

                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));

                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}
