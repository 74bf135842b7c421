/*
 * A tutorial step that completes when a grid slot is cleared, with the finger resting on the
 * land-tile window's purchase button. Losing the tile selection, either by deselecting, by leaving
 * the Contraptions view or by having no slot selected when Start runs, sends the tutorial back one
 * state through ChangeTutorial(state - 1). OnDisable removes both subscriptions.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFourth : TutorialState
    {
        public TutorialStateFourth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.RemoveTile;
            stateName = "RemoveTile";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = GetButtonPosition();
            fingerStartPos.z = 0;
            fingerMovement = FingerSpriteMover.Movement.None;

            // Subscribed before base.Start, so a clear or deselect raised during start-up is
            // already handled.
            Globals.Instance.GridManager.SlotClearedEvent += HandleSlotCleared;
            Globals.Instance.Player.InputManager.TileDeselectedEvent += HandleTileDeselected;

            base.Start();
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            if (Globals.Instance.GridManager.SelectedSlot == null)
            {
                HandleTileDeselected();
            }

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        private void HandleTileDeselected()
        {
            // state - 1 is the TutorialStateType value just below RemoveTile.
            tutorialManager.ChangeTutorial(state - 1);
        }

        /// <summary>
        /// The water-slot count is ignored, because any clear completes the step.
        /// </summary>
        private void HandleSlotCleared(int waterSlots)
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.GridManager.SlotClearedEvent -= HandleSlotCleared;
            Globals.Instance.Player.InputManager.TileDeselectedEvent -= HandleTileDeselected;
            base.OnDisable();
        }

        private Vector3 GetButtonPosition()
        {
            return UIManager.Instance.contraptionPanel.landTileInfoWindow.purchaseButton.transform.position;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                HandleTileDeselected();
                // The finger is aimed from the camera's current view rather than from the newView
                // argument.
                tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
        }
    }
}
