/*
 * A tutorial step where the player places the first inventory contraption on a free shallow-water
 * tile; completion comes only from the grid's ContraptionPlaceInSlotEvent. Entering the
 * Contraptions view opens a text popup, and closing that popup runs ShowFingerSprite.
 * ShowFingerSprite arms the item-selected and tile-selected handlers and slides the finger from
 * inventory item 0 to the target tile. Either selection opens a window, disarms both handlers and
 * moves the finger to that window's close button. Closing the window runs WindowClosed, which
 * calls ShowFingerSprite again, so the cycle repeats until a contraption is placed or OnDisable
 * removes every subscription.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateFifth : TutorialState
    {
        public TutorialStateFifth()
        {
        }

        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.PurchaseHook;
            stateName = "PurchaseHook";
            tutorialView = CameraMovement.View.Contraptions;
            fingerStartPos = UIManager.Instance.contraptionPanel.inventory.items[0].transform.position;
            fingerTargetPos = GetTargetPosition();
            // Both points are flattened to z = 0 so the finger moves in a single plane whatever
            // depth the source transforms have.
            fingerStartPos.z = 0;
            fingerTargetPos.z = 0;
            fingerMovement = FingerSpriteMover.Movement.OneDirection;

            // Subscribed before base.Start, so a placement that happens during start-up still
            // completes the step.
            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent += HandleContraptionPlaced;

            base.Start();

            tutorialManager.fingerSprite.helperText.gameObject.SetActive(false);
            messageLocalizationKey = "Tutorial_Description_05";
            titleLocalizationKey = "Tutorial_Title_05";
            StartCoroutine(GetFingerStartingPos(UIManager.Instance.camMovement.currentView));

            // Moves the parent of the HUD fish counter to x = 0 and keeps its y.
            // TutorialStateSeventeenth later shifts the same element to x = 120.
            UIManager.Instance.hud.fishText.transform.parent.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(0f, UIManager.Instance.hud.fishText.transform.parent.GetComponent<RectTransform>().anchoredPosition.y);

            Global.Instance.CurrentGameData.playNewTutorial = true;
        }

        /// <summary>
        /// Runs when inventory item 0 is selected. Removing both selection handlers keeps the
        /// finger on the close button, because a later selection can no longer re-aim it.
        /// WindowClosed adds them back through ShowFingerSprite.
        /// </summary>
        private void ItemSelected()
        {
            Globals.Instance.Player.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent += WindowClosed;
            // Stops whatever the finger is doing, such as the slide loop, before pointing it
            // somewhere new.
            tutorialManager.fingerSprite.StopAllCoroutines();
            // The info panel is read-only: its one button is the close button.
            Vector3 closePos = UIManager.Instance.contraptionPanel.contraptionInfoPanel.GetComponentInChildren<UnityEngine.UI.Button>().transform.position;
            tutorialManager.fingerSprite.Show(closePos, closePos, FingerSpriteMover.Movement.None, false);
        }

        /// <summary>
        /// One handler serves both the land-tile window and the contraption info panel. It
        /// unsubscribes from both because it cannot tell which window raised the event, and a
        /// second subscription never stacks.
        /// </summary>
        private void WindowClosed()
        {
            Debug.Log("closed");
            ShowFingerSprite();
            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent -= WindowClosed;
        }

        /// <summary>
        /// Mirrors ItemSelected for tile taps: the handlers are disarmed, the land-tile window's
        /// close event is armed, and the finger rests on that window's close button.
        /// </summary>
        private void InputManager_TileSelectedEvent(GridManager.SlotType type, bool hasContraption = false)
        {
            if (type != GridManager.SlotType.Rock || (int)type != 0)
            {
                Globals.Instance.Player.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
                UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
                UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent += WindowClosed;
                tutorialManager.fingerSprite.StopAllCoroutines();
                tutorialManager.fingerSprite.Show(UIManager.Instance.contraptionPanel.landTileInfoWindow.closeButton.transform.position, UIManager.Instance.contraptionPanel.landTileInfoWindow.closeButton.transform.position, FingerSpriteMover.Movement.None, false);
            }            
        }

        /// <summary>
        /// The start and target positions are read again on every call, so after a window closes
        /// the finger heads for whichever shallow-water slot is free at that moment.
        /// </summary>
        private void ShowFingerSprite()
        {
            Globals.Instance.Player.InputManager.TileSelectedEvent += InputManager_TileSelectedEvent;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent += ItemSelected;

            fingerStartPos = UIManager.Instance.contraptionPanel.inventory.items[0].transform.position;
            fingerStartPos.z = 0;

            fingerTargetPos = GetTargetPosition();
            fingerTargetPos.z = 0;

            tutorialManager.fingerSprite.Show(fingerStartPos, fingerTargetPos, fingerMovement, false);

            // Unsubscribing is harmless on the calls that come from WindowClosed, when the handler
            // is no longer attached.
            tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
        }

        private void HandleContraptionPlaced()
        {
            stateCompleted = true;
        }

        protected override void OnDisable()
        {
            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent -= HandleContraptionPlaced;
            Globals.Instance.Player.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
            UIManager.Instance.contraptionPanel.landTileInfoWindow.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.WindowClosedEvent -= WindowClosed;
            UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
            if (tutorialTextBox != null)
            {
                tutorialTextBox.PopupClosedEvent -= ShowFingerSprite;
            }
            base.OnDisable();
        }

        /// <summary>
        /// Scans column by column (i over dimension 0, then j over dimension 1) and returns the
        /// first ShallowWater slot that has no contraption. For example, if slots[1,0] is an
        /// occupied ShallowWater slot and slots[1,1] is a free one, the result is slots[1,1]'s
        /// position. If no slot qualifies, the result is Vector3.zero.
        /// </summary>
        private Vector3 GetTargetPosition()
        {
            GridSlot[,] slots = Globals.Instance.GridManager.slots;

            int width = slots.GetLength(0);
            int height = slots.GetLength(1);

            GridSlot slot;

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    slot = slots[i, j];

                    if (slot.type == GridManager.SlotType.ShallowWater && !slot.hasContraption)
                    {
                        return slot.transform.position;
                    }
                }
            }

            return Vector3.zero;
        }

        protected override void HandleViewChanged(CameraMovement.View newView)
        {
            // Leaving Contraptions disarms the selection handlers and halts the finger. Only Main
            // and Upgrades get a pointer back, and any other view leaves the finger stopped.
            if(newView != tutorialView)
            {
                Globals.Instance.Player.InputManager.TileSelectedEvent -= InputManager_TileSelectedEvent;
                UIManager.Instance.contraptionPanel.inventory.items[0].ItemSelectedEvent -= ItemSelected;
                tutorialManager.fingerSprite.StopAllCoroutines();

                if (newView == CameraMovement.View.Main || newView == CameraMovement.View.Upgrades)
                {
                    tutorialManager.fingerSprite.PointViewButton(Globals.Instance.CameraMovement.currentView, tutorialView);
                }
            }
            else
            {
                // A new popup is instantiated each time the player returns to Contraptions, and
                // its close event leads into ShowFingerSprite.
                tutorialTextBox = Object.Instantiate(tutorialManager.textPanel, UIManager.Instance.transform).GetComponent<TutorialPopup>();

                tutorialTextBox.Open(Language.Get(messageLocalizationKey), Language.Get(titleLocalizationKey));

                tutorialTextBox.PopupClosedEvent += ShowFingerSprite;
            }
        }
    }
}
