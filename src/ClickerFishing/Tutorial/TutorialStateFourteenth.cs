/*
 * A tutorial step that waits for the hook upgrade, with the finger resting on the land-tile
 * window's purchase button. If the selection is lost, the step falls back to the previous tutorial
 * state through ChangeTutorial(state - 1). The selection is lost when the player deselects the
 * tile, selects a tile without a contraption, leaves the Contraptions view, or has nothing
 * selected when Start runs. HookUpgradedEvent is the only route to completion, and OnDisable
 * removes all three subscriptions.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFourteenth : TutorialState
    {
        public TutorialStateFourteenth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.UpgradeHook;
            stateName = "UpgradeHook";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = GetButtonPosition();
            fingerStartPos.z = 0;
            fingerMovement = FingerSpriteMover.Movement.None;

            // The handlers are attached before base.Start so that events raised during start-up
            // are already seen.
            Globals.Instance.Player.ContraptionManager.HookUpgradedEvent += HandleHookUpgraded;
            Globals.Instance.Player.InputManager.TileDeselectedEvent += HandleTileDeselected;
            Globals.Instance.Player.InputManager.TileSelectedEvent += HandleTileSelected;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // If nothing is selected on entry, the step drops straight back to the previous state.
            if(Globals.Instance.GridManager.SelectedSlot == null)
            {
                HandleTileDeselected();
            }

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        private void WindowClosed()
        {
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.WindowClosedEvent -= WindowClosed;
            // state - 1 is the TutorialStateType value just below UpgradeHook.
            tutorialManager.ChangeTutorial(state - 1);
        }

        private void HandleTileSelected(GridManager.SlotType type, bool hasContraption = false)
        {
            // Selecting a tile that has a contraption keeps the step, and any other tile counts as
            // a deselection.
            if(!hasContraption)
                HandleTileDeselected();
        }

        private void HandleTileDeselected()
        {
            tutorialManager.ChangeTutorial(state - 1);
        }

        private void HandleHookUpgraded()
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.Player.ContraptionManager.HookUpgradedEvent -= HandleHookUpgraded;
            Globals.Instance.Player.InputManager.TileDeselectedEvent -= HandleTileDeselected;
            Globals.Instance.Player.InputManager.TileSelectedEvent -= HandleTileSelected;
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
                // Leaving the view first falls back to the previous state and then still points
                // the finger toward Contraptions.
                HandleTileDeselected();
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            }
        }
    }
}
