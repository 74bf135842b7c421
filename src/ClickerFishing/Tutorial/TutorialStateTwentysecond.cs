/*
 * Tutorial step that guides the player through changing lake. The finger points at the main
 * panel's lake button, moves to the confirmation panel's move button while that panel is open, and
 * returns to the lake button when it closes. Any LakeChangedEvent completes the step, whatever the
 * new lake's number. Off the Main view, the finger instead points toward the Main view button.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentysecond : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ChangeLake;
            stateName = "ChangeLake";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            if (Systems.Globals.Instance.CameraMovement.currentView == tutorialView)
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.lakeButton.transform);
            }
            else
            {
                // Reuses HandleViewChanged, so starting outside Main gets the same view-button
                // hint as a later view change.
                HandleViewChanged(Systems.Globals.Instance.CameraMovement.currentView);
            }

            UIManager.Instance.hud.lakeConfirmation.PanelOpenedEvent += PanelOpened;
            Systems.Globals.Instance.GridManager.LakeChangedEvent += LakeChanged;
        }

        private void LakeChanged(int newLake)
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            UIManager.Instance.hud.lakeConfirmation.PanelOpenedEvent -= PanelOpened;
            Systems.Globals.Instance.GridManager.LakeChangedEvent -= LakeChanged;
            base.OnDisable();
        }

        private void PanelOpened(bool opened)
        {
            if (opened)
            {
                // Both branches call Hide before Show, switching the finger between the move
                // button and the lake button.
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.Show(UIManager.Instance.hud.lakeConfirmation.moveButton);
            }
            else
            {
                tutorialManager.fingerSprite.Hide();
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.lakeButton.transform);
            }
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.Show(UIManager.Instance.mainPanel.lakeButton.transform);
            }
        }
    }
}
