/*
 * Tutorial step that asks the player to select a land tile in the Contraptions view. Start places
 * the finger over the first land slot found in the grid and subscribes to TileSelectedEvent;
 * selecting any Land tile sets stateCompleted, and OnDisable unsubscribes. Entering the
 * Contraptions view opens a localized popup. Only once that popup closes does ShowFingerSprite
 * show the finger, and it then detaches itself so later closes do nothing.
 */
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateThird : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.SelectTile;
            stateName = "SelectTile";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = GetRandomTilePosition();
            // Drops the slot's z so the finger start position lies on z = 0.
            fingerStartPos.z = 0;
            fingerMovement = FingerSpriteMover.Movement.None;

            Systems.Globals.Instance.Player.InputManager.TileSelectedEvent += HandleTileSelected;

            base.Start();

            //Fingerscript from UI
            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);

            // Keys are assigned after base.Start() and are read only later, when HandleViewChanged
            // opens the popup.
            messageLocalizationKey = "Tutorial_Description_03";
            titleLocalizationKey = "Tutorial_Title_03";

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
            if (type == GridManager.SlotType.Land) stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Systems.Globals.Instance.Player.InputManager.TileSelectedEvent -= HandleTileSelected;
            base.OnDisable();
        }

        /// <summary>
        /// Scans by x first, then z, and returns the world position of the first Land slot. For a
        /// 3x3 grid where only [1,0] and [2,2] are land, it returns the position of [1,0]. Returns
        /// Vector3.zero when no slot is Land.
        /// </summary>
        private Vector3 GetRandomTilePosition()
        {
            GridSlot[,] slots = Systems.Globals.Instance.GridManager.slots;
            int sizeX = slots.GetLength(0);
            int sizeZ = slots.GetLength(1);
            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    GridSlot slot = slots[i, j];
                    if (slot.type == GridManager.SlotType.Land)
                    {
                        return slot.transform.position;
                    }
                }
            }
            return Vector3.zero;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            if (newView != tutorialView)
            {
                // Points from the camera's current view toward Contraptions, rather than from
                // newView.
                tutorialManager.fingerSprite.PointViewButton(Systems.Globals.Instance.CameraMovement.currentView, tutorialView);
            }
            else
            {
                tutorialTextBox = Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();
                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));
                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}
