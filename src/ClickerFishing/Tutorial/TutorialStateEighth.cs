/*
 * Tutorial step that completes once the camera reaches the Upgrades view, with the finger pointing
 * at the view button until then. If the camera is already there at start, the step completes at
 * once. Otherwise the HandleViewChanged call, delayed by one frame, points the finger from the
 * current view. The step also sets the playNewTutorial flag.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateEighth : TutorialState
    {        
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToPerk1;
            stateName = "MoveToPerk1";
            tutorialView = CameraMovement.View.Upgrades;
            fingerStartPos = UIManager.Instance.camMovement.perkButton.transform.position;
            // The start and target are the same point, so the finger stays still on the perk
            // button.
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;          
            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            if (Globals.Instance.CameraMovement.currentView == tutorialView)
            {
                stateCompleted = true;
            }

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Reaching Upgrades from any view completes the step.
            if (newView == tutorialView)
            {
                stateCompleted = true;
            }
            else
            {
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
        }

        protected override void OnDisable()
        {            
            base.OnDisable();
        }
    }
}
