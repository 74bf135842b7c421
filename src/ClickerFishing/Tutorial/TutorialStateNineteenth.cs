/*
 * A tutorial step that ends when the rain event starts. The finger points at the boost shop's
 * one-hour rain button while that shop is open, and at the main panel's rain button otherwise.
 * PanelOpened switches between these two targets as the shop opens or closes. Returning to Main
 * always points at the main-panel button. OnDisable removes both subscriptions.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateNineteenth : TutorialState
    {
        public TutorialStateNineteenth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseRain;
            stateName = "PurchaseRain";
            tutorialView = CameraMovement.View.Main;
            fingerMovement = FingerSpriteMover.Movement.None;
            
            base.Start();

            // The shop may already be open when the step starts, so the first target is chosen
            // from its current activeInHierarchy state.
            if (UIManager.Instance.hud.boostShop.gameObject.activeInHierarchy)
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.hud.boostShop.rain1hButton);
            }
            else
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.rainButton.transform);
            }

            // Subscriptions are made after base.Start, unlike in several sibling steps.
            Globals.Instance.EventManager.rainEvent.EventStartedEvent += EventStarted;
            UIManager.Instance.hud.boostShop.PanelOpenedEvent += PanelOpened;
        }

        private void PanelOpened(bool opened)
        {
            if (opened)
            {
                // Each switch hides the finger before Show, so only one target is shown at a time.
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.Show(UIManager.Instance.hud.boostShop.rain1hButton);
            }
            else
            {
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.rainButton.transform);
            }
        }

        protected override void OnDisable()
        {
            Globals.Instance.EventManager.rainEvent.EventStartedEvent -= EventStarted;
            UIManager.Instance.hud.boostShop.PanelOpenedEvent -= PanelOpened;
            base.OnDisable();
        }

        private void EventStarted()
        {
            stateCompleted = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                // Coming back to Main always targets the main-panel rain button, even if the boost
                // shop is still open.
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.rainButton.transform);
            }
        }
    }
}
