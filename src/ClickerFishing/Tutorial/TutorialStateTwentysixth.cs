/*
 * Tutorial step with no finger or popup that waits until the grid manager's current lake is 4 or
 * higher. It completes at Start if the lake already is; otherwise each LakeChangedEvent is tested.
 * Changing to lake 3 keeps it waiting, while changing to lake 4 completes it.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentysixth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowRetireButton;
            stateName = "ShowRetireButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            if(Systems.Globals.Instance.GridManager.currentLake >= 4)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.LakeChangedEvent += LakeChanged;
            }
        }

        private void LakeChanged(int newLake)
        {
            if(newLake >= 4)
            {
                stateCompleted = true;
            }
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.GridManager.LakeChangedEvent -= LakeChanged;
            base.OnDisable();
        }
    }
}
