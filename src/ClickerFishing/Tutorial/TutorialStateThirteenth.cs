/*
 * Tutorial step in the Contraptions view that completes when the player selects a tile holding a
 * contraption. The finger starts over the first shallow-water slot that already has a contraption.
 * It is shown only after the localized popup, opened on entering Contraptions, is closed. Start
 * subscribes to TileSelectedEvent and OnDisable removes it; ShowFingerSprite unsubscribes itself
 * from PopupClosedEvent after one call.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateThirteenth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.SelectHook;
            stateName = "SelectHook";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = GetStartPos();
            fingerStartPos.z = 0f;
            fingerMovement = FingerSpriteMover.Movement.None;

            Systems.Globals.Instance.Player.InputManager.TileSelectedEvent += HandleTileSelected;

            base.Start();

            //Fingerscript from UI
            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            messageLocalizationKey = "Tutorial_Description_13";
            titleLocalizationKey = "Tutorial_Title_13";

            //Gets the finger position to the current view
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            Systems.Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        private void ShowFingerSprite()
        {
            tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);
            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleTileSelected(GridManager.SlotType type, bool hasContraption)
        {
            // The slot type is ignored here: any tile with a contraption completes the step, while
            // the start-position search looks only at shallow water.
            if (hasContraption) stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.Player.InputManager.TileSelectedEvent -= HandleTileSelected;
            base.OnDisable();
        }

        /// <summary>
        /// Scans the grid x-major and returns the position of the first slot that is both
        /// ShallowWater and has a contraption. For a 2x2 grid whose only contraption sits on a land
        /// slot, nothing matches and Vector3.zero is returned.
        /// </summary>
        public Vector3 GetStartPos()
        {
            GridSlot[,] slots = Systems.Globals.Instance.GridManager.slots;
            int sizeX = slots.GetLength(0);
            int sizeZ = slots.GetLength(1);
            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    GridSlot slot = slots[i, j];
                    if (slot.type == GridManager.SlotType.ShallowWater)
                    {
                        if (slot.hasContraption)
                        {
                            return slot.transform.position;
                        }
                    }
                }
            }
            return Vector3.zero;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                tutorialManager.fingerSprite.PointViewButton(newView, tutorialView);
            }
            else
            {
                // Each entry into Contraptions instantiates a new popup under the UI root and
                // replaces the tutorialTextBox reference.
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialTextBox>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}
