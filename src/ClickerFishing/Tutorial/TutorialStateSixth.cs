/*
 * Tutorial step that finishes as soon as the camera reaches the Main view; until then the finger
 * sprite points at the view button leading to Main. The finger starts still at the camera
 * movement's lake button, and Start also sets playNewTutorial in the current game data to true.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSixth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToMain1;
            stateName = "MoveToMain1";
            fingerStartPos = UIManager.Instance.camMovement.lakeButton.transform.position;
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;
            tutorialView = CameraMovement.View.Main;

            base.Start();

            //Fingerscript from UI
            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            //Gets the finger position to the current view
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Systems.Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Compares against Main directly rather than tutorialView; both are Main in this
            // state.
            if(newView == CameraMovement.View.Main)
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
