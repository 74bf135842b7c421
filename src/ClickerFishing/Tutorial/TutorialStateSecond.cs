/*
 * A tutorial step that ends once the camera reaches the Contraptions view, with the finger held
 * still on the lake button. Start completes the step at once if that view is already showing.
 * Otherwise HandleViewChanged completes it on the switch, and any other view re-aims the finger
 * from the camera's current view.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateSecond : TutorialState
    {
        public TutorialStateSecond()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToTools1;
            stateName = "MoveToTools1";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = UIManager.Instance.camMovement.lakeButton.transform.position;
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // Without this check, a player who is already on Contraptions would need to leave and
            // come back before the step could complete.
            if(Globals.Instance.CameraMovement.currentView == tutorialView)
            {
                stateCompleted = true;
            }

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView == tutorialView)
            {
                stateCompleted = true;
            }
            else
            {
                tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
            }
        }
    }
}
