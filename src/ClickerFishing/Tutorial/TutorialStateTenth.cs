/*
 * Tutorial step that completes once the camera's view changes to Main. The finger sprite is
 * anchored at the camera movement's perk button and is redirected by PointViewButton while another
 * view is shown. Start hides the finger's helper text, positions the finger for the current view
 * through a coroutine and sets playNewTutorial to true.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToMain2;
            stateName = "MoveToMain2";
            tutorialView = CameraMovement.View.Main;
            fingerStartPos = UIManager.Instance.camMovement.perkButton.transform.position;
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;

            base.Start();

            //Fingerscript from UI
            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            //Gets the finger position to the current view
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Systems.Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Only a change into Main completes the step, so nothing in Start itself sets
            // stateCompleted.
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
