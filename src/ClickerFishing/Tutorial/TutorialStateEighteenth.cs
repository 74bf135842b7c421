/*
 * Tutorial step that points the finger at the main panel's rain button. It completes once the
 * boost shop reports that its panel opened. The panel listener is removed before the base cleanup
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateEighteenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowRainButton;
            stateName = "ShowRainButton";
            tutorialView = CameraMovement.View.Main;
            fingerMovement = FingerSpriteMover.Movement.None;
            base.Start();
            tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.rainButton.transform);
            UIManager.Instance.hud.boostShop.PanelOpenedEvent += PanelOpened;
        }

        protected override void OnDisable()
        {
            UIManager.Instance.hud.boostShop.PanelOpenedEvent -= PanelOpened;
            base.OnDisable();
        }

        private void PanelOpened(bool opened)
        {
            // Only an opened notification counts, so closing the panel leaves the step unfinished.
            if (opened)
            {
                stateCompleted = true;
            }
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Away from the main view, the helper text is hidden and the finger points to the view
            // button leading back. Back on the main view, the finger returns to the rain button.
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.helperText.transform.gameObject.SetActive(false);
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.rainButton.transform);
            }
        }
    }
}
