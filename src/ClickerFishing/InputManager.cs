/*
 * Routes each frame's player input to game actions according to the camera's current view. Update
 * picks a touch handler for the main, upgrade or contraption view, but only while AllowInput is
 * true. In the main view a tap catches a fish, or adds catch progress while the big fish event is
 * active. In the contraption view a tap raycasts into the world to select or clear a grid slot and
 * raises TileSelectedEvent or TileDeselectedEvent. A press held on a water slot with a contraption
 * turns into a drag, and slotHit, toolHit, touchPos and draggingSlot carry that press from the
 * frame it starts to the frame it ends.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClickerFishing
{
    public class InputManager : MonoBehaviour
    {
        /// <summary>
        /// Physics layers the 2D raycasts in GetHitInfoAtMousePosition and
        /// GetHitInfoAtTouchPosition can hit; colliders on any other layer are ignored.
        /// </summary>
        public LayerMask layerMask;

        public bool draggingInventory;
        /// <summary>
        /// True once a held press on a slot with a contraption has moved far enough to count as a
        /// drag. It is cleared, after EndDrag, on the frame that press ends.
        /// </summary>
        public bool draggingSlot;
        Player _player;
        CameraMovement _camMovement;

        /// <summary>
        /// Screen position where the current press started, in pixels; the 30-pixel drag threshold
        /// in the contraption view is measured from here.
        /// </summary>
        Vector2 touchPos;
        Touch currentTouch;
        /// <summary>
        /// GridSlot under the press that started in the contraption view. It is kept until the
        /// press ends so that BeginDrag, Drag and EndDrag all go to the same slot.
        /// </summary>
        GridSlot slotHit = null;
        bool _allowDrag = false;
        /// <summary>
        /// Set only when the pressed slot is shallow or deep water holding a contraption; only then
        /// is the press tracked for dragging and release.
        /// </summary>
        bool toolHit = false;

        bool _lockGestures = false;

        public float gestureThreshold = 10f;
        public float gestureSpeedThreshold = 1000f;

        /// <summary>
        /// Read by Update every frame; while false no view handler runs, so taps, Escape and drags
        /// are all ignored.
        /// </summary>
        [SerializeField]
        private bool _allowInput = true;
        public bool LockGestures { get => _lockGestures; set => _lockGestures = value; }
        public bool AllowInput { get => _allowInput; set => _allowInput = value; }

        // Start is called before the first frame update
        void Start()
        {
            // The Player must sit on the same GameObject; CatchFish and the animation calls go
            // through it.
            _player = GetComponent<Player>();
            // Update reads currentView from the CameraMovement found here on every frame, and view
            // switches are requested through it.
            _camMovement = FindObjectOfType<CameraMovement>();
        }

        // Update is called once per frame
        void Update()
        {
            if (_allowInput == true)
            {
                // Any view not listed in this switch gets no input handling at all.
                switch (_camMovement.currentView)
                {
                    case CameraMovement.View.Main:
                        MainViewTouchInput();
                        break;
                    case CameraMovement.View.Upgrades:
                        UpgradeViewTouchInput();
                        break;
                    case CameraMovement.View.Contraptions:
                        LakeViewTouchInput();
                        break;
                }
            }
        }

        /// <summary>
        /// Coroutine to be run with StartCoroutine: it turns input off, waits timeToWait seconds of
        /// scaled game time, then sets AllowInput to true whatever it was before. If two timers
        /// overlap, the first one to finish turns input back on.
        /// </summary>
        public IEnumerator InputLockTimer(float timeToWait)
        {
            AllowInput = false;

            yield return new WaitForSeconds(timeToWait);
            
            AllowInput = true;
        }

        #region MOUSE INPUT
        /// <summary>
        /// Mouse version of the main view. Scroll or left click catches fish, a left click goes to
        /// the big fish event while it is active, right and middle click move to the upgrade and
        /// contraption views when no popup is open, and Escape closes popups.
        /// </summary>
        void MainViewMouseInput()
        {
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            // Scroll in either direction counts, and each frame with nonzero scroll catches one
            // fish with no UI blocking check.
            if (scroll != 0.0f)
            {
                _player.CatchFish();
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (Globals.Instance.EventManager.BigFishEventActive())
                {
                    if (UIManager.Instance.TapBlockedByUI() == false)
                        Globals.Instance.EventManager.bigFishEvent.IncreaseCatchProgress();
                }
                else
                {
                    if (UIManager.Instance.TapBlockedByUI() == false)
                        _player.CatchFish();
                }
            }

            // View switches are refused while a popup is open, so a popup cannot be left on screen
            // over another view.
            if (Input.GetMouseButtonDown(1) && !UIManager.Instance.hud.ArePopupsOpen())
            {
                _camMovement.SwitchView(CameraMovement.View.Upgrades);
            }
            if (Input.GetMouseButtonDown(2) && !UIManager.Instance.hud.ArePopupsOpen())
            {
                _camMovement.SwitchView(CameraMovement.View.Contraptions);
            }
            // Close open UI popup
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.hud.ClosePopups();
            }
        }

        /// <summary>
        /// Right click always returns to the main view. Escape only closes popups if any are open,
        /// so a second press is needed to leave the view.
        /// </summary>
        void UpgradeViewMouseInput()
        {
            if (Input.GetMouseButtonDown(1))
            {
                _camMovement.SwitchView(CameraMovement.View.Main);
            }
            // Close open UI popup
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // If a UI popup is open, close it
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                // If no UI popups are open, close upgrade view
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
        }

        /// <summary>
        /// Mouse version of the contraption view. A left click selects or clears a grid slot, a
        /// left press held on a water slot with a contraption becomes a drag, and Escape or middle
        /// click lead back to the main view.
        /// </summary>
        void LakeViewMouseInput()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // If a UI element is open, close the UI element
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                // If no UI elements are open, default back to main view
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
            if (Input.GetMouseButtonDown(2))
            {
                _camMovement.SwitchView(CameraMovement.View.Main);
            }
            // check for hit on slots
            if (Input.GetMouseButtonDown(0))
            {
                // Stored on the press frame so the drag threshold below is measured from the click
                // point.
                touchPos = Input.mousePosition;
                RaycastHit2D hit = GetHitInfoAtMousePosition();
                if (hit)
                {
                    // Only hits on the GridSlot layer react. A hit on another layer in layerMask
                    // neither selects nor deselects.
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                    {
                        if (UIManager.Instance.TapBlockedByUI() == false)
                        {
                            // Assumes every object on the GridSlot layer carries a GridSlot
                            // component.
                            slotHit = hit.transform.GetComponent<GridSlot>();
                            // A rock slot clears the selection instead of selecting.
                            if (slotHit.type != GridManager.SlotType.Rock)
                            {
                                slotHit.GridSlotPressed();
                                
                                // Only water slots pass hasContraption to listeners and can start
                                // a drag. Other slots raise the event with the delegate's default
                                // of false.
                                if (slotHit.type == GridManager.SlotType.ShallowWater || slotHit.type == GridManager.SlotType.DeepWater)
                                {
                                    toolHit = slotHit.hasContraption;
                                    if (TileSelectedEvent != null)
                                        TileSelectedEvent(slotHit.type, slotHit.hasContraption);
                                }
                                else
                                {
                                    if (TileSelectedEvent != null)
                                        TileSelectedEvent(hit.transform.GetComponent<GridSlot>().type);
                                }
                            }
                            else
                            {
                                // Listeners hear a deselect only if a slot was selected, but the
                                // three panels are closed and the selection cleared either way.
                                if (Globals.Instance.GridManager.SelectedSlot != null)
                                    if (TileDeselectedEvent != null)
                                        TileDeselectedEvent();

                                UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                                UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                                UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();

                                Globals.Instance.GridManager.SelectedSlot = null;
                            }
                        }
                    }
                }
                else
                {
                    //clicked empty space so deselect (if there's a slot selected)
                    if (UIManager.Instance.TapBlockedByUI() == false)
                    {
                        if (Globals.Instance.GridManager.SelectedSlot != null)
                            if (TileDeselectedEvent != null)
                                TileDeselectedEvent();

                        UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                        UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();

                        Globals.Instance.GridManager.SelectedSlot = null;
                    }
                }
            }
            // Runs on every frame the left button stays down after a press on a contraption.
            // Example: a press at (100,100) moved to (118,124) is exactly 30 pixels away, so
            // BeginDrag fires once and later frames call Drag.
            if(toolHit && Input.GetMouseButton(0))
            {
                if(!draggingSlot)
                {
                    if ((touchPos - (Vector2)Input.mousePosition).magnitude >= 30)
                    {
                        draggingSlot = true;
                        slotHit.BeginDrag();
                    }
                }
                else
                {
                    slotHit.Drag();
                }
            }
            // Releasing ends the press. EndDrag runs only if the threshold was passed, so a click
            // without movement only selects the slot.
            if (toolHit && Input.GetMouseButtonUp(0))
            {
                toolHit = false;
                if (draggingSlot)
                {
                    draggingSlot = false;
                    slotHit.EndDrag();
                }
                slotHit = null;
            }
        }
        /// <summary>
        /// Converts the screen point to world space, drops z, and casts with a zero direction,
        /// which reports the collider lying under that point. The returned RaycastHit2D tests false
        /// when nothing is hit.
        /// </summary>
        public RaycastHit2D GetHitInfoAtMousePosition()
        {
            Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 pp = new Vector2(p.x, p.y);
            return Physics2D.Raycast(pp, Vector2.zero, 1f, (int)layerMask);
        }
        /// <summary>
        /// Same as GetHitInfoAtMousePosition for the touch at touchIndex; Input.GetTouch throws if
        /// the index is not below touchCount.
        /// </summary>
        public RaycastHit2D GetHitInfoAtTouchPosition(int touchIndex)
        {
            Vector3 p = Camera.main.ScreenToWorldPoint(Input.GetTouch(touchIndex).position);
            Vector2 pp = new Vector2(p.x, p.y);
            return Physics2D.Raycast(pp, Vector2.zero, 1f, (int)layerMask);
        }

        /// <summary>
        /// Keyboard shortcuts for testing. Number keys 1–3 play the big fish animations, H toggles
        /// the UI, R, T and Y start the rain, rainbow and big fish events, and N removes every
        /// collected fish.
        /// </summary>
        void DevInput()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                _player.PlayBigFishEndAnimation(true);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                _player.PlayBigFishAlertAnimation();
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                _player.PlayBigFishAnimation();
            }
            if(Input.GetKeyDown(KeyCode.H))
            {
                UIManager.Instance.ToggleUI();
            }
            // Paired with the key-up check below, so each hold of Left Control makes two
            // ToggleDevFish calls, one on press and one on release.
            if (Input.GetKeyDown(KeyCode.LeftControl)) //dev way of testing other colored fish
            {
                _player.FishingRod.ToggleDevFish();
            }
            if (Input.GetKeyUp(KeyCode.LeftControl)) //dev way of testing other colored fish
            {
                _player.FishingRod.ToggleDevFish();
            }
            if(Input.GetKeyDown(KeyCode.R))
            {
                Globals.Instance.EventManager.rainEvent.ActivateBuff();
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                Globals.Instance.EventManager.rainbowEvent.ActivateBuff();
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Globals.Instance.EventManager.bigFishEvent.ActivateEvent();
            }
            if (Input.GetKeyDown(KeyCode.N))
            {
                // Remove all fish from collection
                Globals.Instance.GameManager.DecreaseFishCollected(Globals.Instance.GameManager.GetFishCollected());
            }
        }
        #endregion

        #region TOUCH INPUT
        void DevTouchInput()
        {
            // Fires on every frame that five or more fingers are down, not once per gesture.
            if (Input.touches.Length >= 5)
            {
                _player.FishingRod.ToggleDevFish();
            }
        }

        /// <summary>
        /// Main view by touch. In Unity the Android back button arrives as KeyCode.Escape, so it
        /// closes popups here.
        /// </summary>
        void MainViewTouchInput()
        {
            // Close open UI popup
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIManager.Instance.hud.ClosePopups();
            }

            if (Input.touchCount > 0)
            {
                // Only the last touch in the list is checked, and only on its Began frame. This
                // makes each new finger one catch, even while other fingers stay down.
                if (Input.GetTouch(Input.touchCount - 1).phase == TouchPhase.Began)
                {
                    // The UI blocking check is made for the same touch index that began.
                    if (UIManager.Instance.TapBlockedByUI(Input.touchCount - 1) == false)
                    {
                        // While the big fish event is active, taps go to its catch progress
                        // instead of catching fish.
                        if (Globals.Instance.EventManager.BigFishEventActive())
                        {
                            Globals.Instance.EventManager.bigFishEvent.IncreaseCatchProgress();
                        }
                        else
                        {
                            _player.CatchFish();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Upgrade view by touch. It records where a lone touch begins in touchPos, and Escape
        /// either closes popups or returns to the main view.
        /// </summary>
        void UpgradeViewTouchInput()
        {
            if (Input.touches.Length == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPos = Input.GetTouch(0).position;
                }
            }

            // Close open UI popup or back to main view
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // If a UI popup is open, close it
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                // If no UI popups are open, close upgrade view
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }
        }

        /// <summary>
        /// Touch version of LakeViewMouseInput. Selecting and dragging happen only while exactly
        /// one finger is down, so a second finger neither selects nor drags.
        /// </summary>
        void LakeViewTouchInput()
        {
            // If a UI element is open:
            //  Close it
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // If a UI element is open, close the UI element
                if (UIManager.Instance.hud.ArePopupsOpen())
                {
                    UIManager.Instance.hud.ClosePopups();
                }
                // If no UI elements are open, default back to main view
                else
                {
                    _camMovement.SwitchView(CameraMovement.View.Main);
                }
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPos = Input.GetTouch(0).position;

                    // The raycast uses touch 0, the same touch whose start position was just
                    // stored.
                    RaycastHit2D hit = GetHitInfoAtTouchPosition(0);
                    if (hit)
                    {
                        if (hit.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot"))
                        {
                            if (UIManager.Instance.TapBlockedByUI(0) == false)
                            {
                                slotHit = hit.transform.GetComponent<GridSlot>();
                                if (slotHit.type != GridManager.SlotType.Rock)
                                {
                                    slotHit.GridSlotPressed();

                                    if (slotHit.type == GridManager.SlotType.ShallowWater || slotHit.type == GridManager.SlotType.DeepWater)
                                    {
                                        toolHit = slotHit.hasContraption;
                                        if (TileSelectedEvent != null)
                                            TileSelectedEvent(slotHit.type, slotHit.hasContraption);
                                    }
                                    else
                                    {
                                        if (TileSelectedEvent != null)
                                            TileSelectedEvent(hit.transform.GetComponent<GridSlot>().type);
                                    }
                                }
                                else
                                {
                                    if (Globals.Instance.GridManager.SelectedSlot != null)
                                        if (TileDeselectedEvent != null)
                                            TileDeselectedEvent();

                                    UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                                    UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                                    UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();

                                    Globals.Instance.GridManager.SelectedSlot = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (UIManager.Instance.TapBlockedByUI(0) == false)
                        {
                            // Uses TriggerDeselect, which raises the same TileDeselectedEvent as
                            // the inline checks in the other branches.
                            if (Globals.Instance.GridManager.SelectedSlot != null)
                                TriggerDeselect();

                            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
                            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
                            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();

                            Globals.Instance.GridManager.SelectedSlot = null;
                        }
                    }
                }
            }
            // Same 30-pixel threshold as the mouse handler, measured from touchPos. It is checked
            // only while exactly one finger is down, so adding a finger pauses the drag updates.
            if (toolHit && Input.touchCount == 1)
            {
                if (!draggingSlot)
                {
                    Vector2 difference = touchPos - Input.GetTouch(0).position;
                    if (difference.magnitude >= 30)
                    {
                        draggingSlot = true;
                        slotHit.BeginDrag();
                    }
                }
                else
                {
                    slotHit.Drag();
                }
            }
            // Lifting the first touch, or the system cancelling it, ends the press. The slot
            // reference is dropped after any drag has finished.
            if(toolHit)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    toolHit = false;
                    if (draggingSlot)
                    {
                        draggingSlot = false;
                        slotHit.EndDrag();
                    }
                    slotHit = null;
                }
            }
        }
        #endregion

        #region SWIPING
        /// <summary>
        /// SwipedDown and SwipedUp switch views only when the camera's isMoving is false, so no new
        /// view change starts during a transition.
        /// </summary>
        void SwipedDown(CameraMovement.View nextView)
        {
            if (_camMovement.isMoving == false)
                _camMovement.SwitchView(nextView);
        }

        void SwipedUp(CameraMovement.View nextView)
        {
            if (_camMovement.isMoving == false)
                _camMovement.SwitchView(nextView);
        }
        #endregion

        #region CALL EVENTS
        /// <summary>
        /// Listeners receive the slot type and whether it holds a contraption. Non-water slots are
        /// raised without the flag, so it defaults to false.
        /// </summary>
        public delegate void TileSelected(GridManager.SlotType type, bool hasContraption = false);
        public delegate void TileDeselected();
        /// <summary>
        /// Raised by the contraption view handlers when a non-rock GridSlot is tapped.
        /// </summary>
        public event TileSelected TileSelectedEvent;
        /// <summary>
        /// Raised when a tap on a rock or on empty space clears a selection that existed.
        /// </summary>
        public event TileDeselected TileDeselectedEvent;

        /// <summary>
        /// Lets other code raise the deselect event; it does nothing when no listener is attached.
        /// </summary>
        public void TriggerDeselect()
        {
            if (TileDeselectedEvent != null)
                TileDeselectedEvent();
        }
        #endregion
    }
}
