/*
 * A tutorial step that ends as soon as the camera reaches the Main view. Start holds the finger
 * still on the lake button, hides the helper text and starts the inherited finger-placement
 * coroutine. HandleViewChanged then either marks the step complete on Main or re-aims the finger
 * for any other view.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFifteenth : TutorialState
    {
        public TutorialStateFifteenth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.MoveToMain3;
            stateName = "MoveToMain3";
            tutorialView = CameraMovement.View.Main;
            fingerStartPos = UIManager.Instance.camMovement.lakeButton.transform.position;
            // Start and target are the same point, so with Movement.None the finger rests on the
            // button instead of sliding.
            fingerTargetPos = fingerStartPos;
            fingerMovement = FingerSpriteMover.Movement.None;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }        

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView == CameraMovement.View.Main)
            {
                stateCompleted = true;
            }
            else
            {
                // Any other view keeps the step open, and PointViewButton receives the view just
                // entered plus Main, the goal view.
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
