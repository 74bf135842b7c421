/*
 * Tutorial step that completes when the camera is on the Contraptions view, either already at
 * Start or after a later view change. Until then the finger sprite is pointed toward the
 * Contraptions view button. Start anchors the finger at the lake button, hides the helper text and
 * sets playNewTutorial to true.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwelvth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToTools2;
            stateName = "MoveToTools2";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = UIManager.Instance.camMovement.lakeButton.transform.position;
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;

            base.Start();

            //Fingerscript from UI
            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            //Gets the finger position to the current view
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // Checked after base.Start(), so a player already in Contraptions is not left waiting
            // for a view change.
            if (Systems.Globals.Instance.CameraMovement.currentView == tutorialView) stateCompleted = true;

            Systems.Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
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
