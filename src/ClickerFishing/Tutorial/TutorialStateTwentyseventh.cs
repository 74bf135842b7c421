/*
 * Tutorial step that points the finger at the main panel's ascension button and completes when the
 * ascension panel reports being opened. Any view change re-shows the finger on that button, and
 * OnDisable removes the PanelOpenedEvent subscription.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyseventh : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowRetireButton;
            stateName = "ShowRetireButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.ascensionButton.transform);
            UIManager.Instance.hud.ascension.PanelOpenedEvent += PanelOpened;
        }

        protected override void OnDisable()
        {
            UIManager.Instance.hud.ascension.PanelOpenedEvent -= PanelOpened;
            base.OnDisable();
        }

        private void PanelOpened(bool opened)
        {
            // A close report (false) is ignored, so only opening completes the step.
            if (opened) stateCompleted = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.ascensionButton.transform);
        }
    }
}
