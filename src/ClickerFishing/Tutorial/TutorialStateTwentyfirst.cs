/*
 * Tutorial step that completes once the grid manager's SlotsRequiredToMove reaches zero or below.
 * The count is checked at Start and again after each SlotClearedEvent. The event's waterSlots
 * argument is ignored; only the manager's count is consulted.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentyfirst : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowNextLakeButton;
            stateName = "ShowNextLakeButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            if(Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                stateCompleted = true;
            }
            else
            {
                Systems.Globals.Instance.GridManager.SlotClearedEvent += CompleteState;
            }
        }

        protected override void OnDisable()
        {
            // Removing a handler that Start never added is a no-op, so this is harmless when the
            // count was already zero.
            Systems.Globals.Instance.GridManager.SlotClearedEvent -= CompleteState;
            base.OnDisable();
        }

        private void CompleteState(int waterSlots)
        {
            if(Systems.Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
            {
                stateCompleted = true;
            }
        }
    }
}
