/*
 * One cell of the lake grid. It holds the cell's type and grid indices, an optional placed tool,
 * and modifiers that tools and perks change. Init must run after type, hasContraption,
 * hasWhirlpool and setToClear are set, because it picks sprites and shows or hides child objects
 * from them. Each frame, Update counts down the golden-land clearing timer and refreshes the level
 * label, the level-up icon and the timer label. A touch goes through GridSlotPressed to open a
 * window. A drag goes through BeginDrag, Drag and EndDrag: these lift the tool out of the slot,
 * move a sprite under the first touch, then place the tool, swap it with another slot's tool, or
 * return it here. StashToolData copies the tool's state into the saved slot entry with the same
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Globals = ClickerFishing.Systems.Globals;
using Global = ClickerFishing.Systems.Global;
using TMPro;
using ClickerFishing.UI;
using ClickerFishing.Audio;

namespace ClickerFishing {
    public class GridSlot : MonoBehaviour {

        #region Fields

        // Basic Info
        public string slotTypeName;
        public float secondsToBreak = 0;
        public float minutesToBreak = 0;

        // Input and Identifier Info
        [NonSerialized] public ToolBase tool;
        public Sprite slotObjectSprite;
        public SpriteRenderer waterSpriteRenderer;
        public SpriteRenderer deepWaterRenderer;
        public Transform whirlpool;
        public AudioSource gridAudioSource;

        // UI Stuff
        public Color normalLevelTextColor;
        public Color boostedLevelTextColor;
        public Color deactivatedLevelTextColor;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI goldSlotTimerText;
        public Canvas levelTextCanvas;

        
        // Properties
        public GridManager.SlotType type;
        public int xIndex;
        public int yIndex;

        // Stuff our contraptions can effect
        public float slotMultiplier = 1f;
        public int slotTackleLevelBoost = 0;
        public int slotContraptionLevelBoost = 0;
        public bool hasContraption = false;
        public bool hasWhirlpool = false;

        public Transform vacuumEffect; // bubble game object that flies up to shallow water when vacuumed
        public Transform levelUpIcon;

        private InputManager _input;
        private SpriteRenderer _slotObjectRenderer;
        private GridManager _gridManager;
        private GameObject _dragObject;
        /// <summary>
        /// Holds the lifted tool between BeginDrag and EndDrag; every path through EndDrag clears
        /// it.
        /// </summary>
        private ToolBase _tempTool;
        private ToolEffect _currentToolEffect;

        /// <summary>
        /// Seconds left before a golden slot being cleared becomes ready.
        /// </summary>
        private float goldSlotTimer = 0f;

        private bool setToClear = false;
        private bool readyToBreak = false;

        private int goldSlotPrice;


        #endregion

        #region Properties
        /// <summary>
        /// Price in whole tens of minutes of the remaining timer, never below 1. For example, 1800
        /// s gives 1800 / 60 / 10 = 3, and 300 s gives 0.5, which is raised to 1.
        /// </summary>
        public int GoldSlotPrice {
            get {
                return Mathf.RoundToInt(Mathf.Clamp(goldSlotTimer / 60f / 10f, 1f, (goldSlotTimer / 60f) / 10f));
            }
            set {
                goldSlotPrice = value;
            }
        }

        public float GoldSlotTimer {
            get {
                return goldSlotTimer;
            }
            set {
                goldSlotTimer = value;
            }
        }

        public bool ReadyToBreak {
            get {
                return readyToBreak;
            }
            set {
                readyToBreak = value;
            }
        }

        /// <summary>
        /// Turning this on loads the grid manager's timer length into the slot and shows the label.
        /// Turning it off only hides the label and leaves the timer value as it is.
        /// </summary>
        public bool SetToClear {
            get {
                return setToClear;
            }
            set {
                setToClear = value;

                if (setToClear) {
                    goldSlotTimer = Systems.Globals.Instance.GridManager.GoldSlotTimer;
                    goldSlotTimerText.gameObject.SetActive(true);
                }
                else {
                    goldSlotTimerText.gameObject.SetActive(false);
                }
            }
        }

        public ToolEffect VisualEffect {
            get {
                return _currentToolEffect;
            }
            set {
                _currentToolEffect = value;
            }
        }

        #endregion





        #region Custom Methods
        /// <summary>
        /// Rock and Null slots lose their water and object sprites. Other types get the shallow
        /// water sprite. Empty Land and GoldenLand get their default object sprite; in other cases
        /// slotObjectSprite keeps whatever was assigned.
        /// </summary>
        public void Init() {
            levelTextCanvas = GetComponentInChildren<Canvas>(true);
            _slotObjectRenderer = GetComponent<SpriteRenderer>();
            _gridManager = GetComponentInParent<GridManager>();
            _input = Globals.Instance.Player.InputManager;
            gridAudioSource = _gridManager.GetComponent<AudioSource>();

            // If it's neither Rock nor Null
            if (type != GridManager.SlotType.Rock && type != GridManager.SlotType.Null) {
                waterSpriteRenderer.sprite = _gridManager.shallowWaterSprite;

                if (type == GridManager.SlotType.DeepWater) {
                    deepWaterRenderer.gameObject.SetActive(true);
                }

                if (type == GridManager.SlotType.Land && !hasContraption) {
                    slotObjectSprite = _gridManager.landSprite;
                }
                else if (type == GridManager.SlotType.GoldenLand && !hasContraption) {
                    slotObjectSprite = _gridManager.goldSprite;
                }
            }
            else {
                _slotObjectRenderer.sprite = null;
                waterSpriteRenderer.sprite = null;
                deepWaterRenderer.gameObject.SetActive(false);

            }

            // Runs after the type branch, so a non-null slotObjectSprite is shown even on a Rock
            // or Null slot.
            if (slotObjectSprite != null) {
                _slotObjectRenderer.sprite = slotObjectSprite;
            }
            else {
                _slotObjectRenderer.sprite = null;
            }

            if (hasWhirlpool) {
                whirlpool.gameObject.SetActive(true);
            }
            else {
                whirlpool.gameObject.SetActive(false);
            }

            // Reads the field directly rather than the SetToClear setter, so Init never reloads
            // the timer length.
            if (!setToClear) {
                goldSlotTimerText.gameObject.SetActive(false);
            }
            else {
                goldSlotTimerText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The countdown stops once ReadyToBreak is set, so the last frame can leave the timer
        /// slightly below zero. Each tick is copied into the saved lake data so the remaining time
        /// persists. The labels refresh every frame whatever the slot type.
        /// </summary>
        private void Update() {
            if (type == GridManager.SlotType.GoldenLand && SetToClear && !ReadyToBreak) {
                // Running gold slot timer.
                goldSlotTimer -= Time.deltaTime;
                _gridManager.UpdateGraphicTimer(goldSlotTimer);
                Global.Instance.CurrentGameData.lakeData.goldSlotTimer = goldSlotTimer;

                if (goldSlotTimer <= 0) {
                    ReadyToBreak = true;
                    UIManager.Instance.mainPanel.goldenLandButton.HideTimer();
                }
            }

            UpdateLevelText();
        }

        /// <summary>
        /// Writes the fields directly instead of using the SetToClear setter, which would reload
        /// the timer from the grid manager.
        /// </summary>
        public void ResetGoldTile() {
            goldSlotTimerText.gameObject.SetActive(false);
            setToClear = false;
            readyToBreak = false;
            goldSlotTimer = 0;
            goldSlotTimerText.text = string.Empty;
        }

        /// <summary>
        /// Only the largest whole unit is shown. For example, 5400 s gives floor(1.5) = 1 hour; 150
        /// s gives 0 hours and 2 minutes; 30.4 s rounds to 30 seconds. Anything that rounds to 0
        /// seconds, including a negative value, shows the done text.
        /// </summary>
        private void RunGoldSlotTimer() {
            // Full Minutes Left
            float hoursLeft = Mathf.Floor(((GoldSlotTimer / 60) / 60));
            float minutesLeft = Mathf.Floor(GoldSlotTimer / 60);
            float secondsLeft = Mathf.RoundToInt(GoldSlotTimer % 60); ;

            if (hoursLeft >= 1) {
                goldSlotTimerText.text = string.Format("{0}{1}", hoursLeft.ToString(), Language.Get("Suffix_Hour"));
            }
            else if (minutesLeft >= 1) {
                goldSlotTimerText.text = string.Format("{0}{1}", minutesLeft.ToString(), Language.Get("Suffix_Minute"));
            }
            else if (secondsLeft > 0) {
                goldSlotTimerText.text = string.Format("{0}{1}", secondsLeft.ToString(), Language.Get("Suffix_Second"));
            }
            else {
                goldSlotTimerText.text = Language.Get("Grid_Done");
            }
        }

        /// <summary>
        /// Called every frame. The SetActive calls are guarded by activeInHierarchy, so they happen
        /// only when the visible state changes.
        /// </summary>
        private void UpdateLevelText() {
            if (setToClear) {
                RunGoldSlotTimer();
            }

            if (hasContraption) {
                if (!levelText.gameObject.activeInHierarchy) {
                    levelText.gameObject.SetActive(true);
                }

                if (tool != null) {
                    // The label colour follows the tool's state: one colour for boosted, one for
                    // deactivated, and the normal colour otherwise.
                    if (tool.CurrentState == ToolBase.State.Boosted) {
                        levelText.color = boostedLevelTextColor;
                    } else if (tool.CurrentState == ToolBase.State.Deactivated) {
                        levelText.color = deactivatedLevelTextColor;
                    } else {
                        levelText.color = normalLevelTextColor;
                    }

                    levelText.text = string.Format("{0}", NumberFormatter.FormatNumber(tool.ActiveLevel));
                }

                // The icon shows once the tool's next cost is within the fish collected. The
                // shared flag is written only when this slot's icon changes state, not every
                // frame; hiding this icon leaves it set while another slot still shows one.
                if (tool != null && tool.CurrentCost <= Globals.Instance.GameManager.GetFishCollected()) {
                    if (!levelUpIcon.gameObject.activeInHierarchy) {
                        levelUpIcon.gameObject.SetActive(true);
                        _gridManager.ToolReadyToUpgrade = true;
                    }
                } else if (levelUpIcon.gameObject.activeInHierarchy) {
                    levelUpIcon.gameObject.SetActive(false);
                    _gridManager.ToolReadyToUpgrade = _gridManager.slots.Cast<GridSlot>().Any(slot => slot.levelUpIcon.gameObject.activeInHierarchy);
                }
            } else {
                if (levelText.gameObject.activeInHierarchy) {
                    levelText.gameObject.SetActive(false);
                }

                if (levelUpIcon.gameObject.activeInHierarchy) {
                    levelUpIcon.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only shallow and deep water take a perk multiplier, from WaterFiltering and AbyssAdept
        /// respectively; the tool is rechecked for every slot type.
        /// </summary>
        public void UpdateSlotStats() {
            if (type == GridManager.SlotType.ShallowWater) {
                slotMultiplier = Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WaterFiltering);
            } else if (type == GridManager.SlotType.DeepWater) {
                slotMultiplier = Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.AbyssAdept);
            }

            CheckToolStats();
        }

        public void CheckToolStats() {
            if (tool != null) {
                tool.UpdateStats();
            }
        }

        public void AddWhirlpool() {
            hasWhirlpool = true;
        }

        /// <summary>
        /// DeselectSlot runs before this slot is stored, so the previous selection is handled
        /// first.
        /// </summary>
        public void OnSelect() {
            _gridManager.DeselectSlot();
            _gridManager.SelectedSlot = this; // the void OnMouseDown() call doesnt work with ui

        }

        public void OnDeselect() {
            if (tool != null) {
                tool.Deselected();
            }
        }

        /// <summary>
        /// Empty slots open the land info window, and the sound depends on the type. Rock and Null
        /// match no case, so they are only selected. A slot flagged with a contraption but holding
        /// no tool does nothing past selection.
        /// </summary>
        public void GridSlotPressed() {
            OnSelect();

            // toggle the empty slot window
            if (!hasContraption) {
                switch (type) {
                    case GridManager.SlotType.Land:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "LandSelect02", AudioManager.AudioType.Effects);
                        break;

                    case GridManager.SlotType.GoldenLand:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "GoldSelect07", AudioManager.AudioType.Effects);
                        break;

                    case GridManager.SlotType.ShallowWater:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);
                        Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "LandSelect02", AudioManager.AudioType.Effects);
                        break;

                    case GridManager.SlotType.DeepWater:
                        UIManager.Instance.contraptionPanel.landTileInfoWindow.Open(this);                       
                        Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "LandSelect02", AudioManager.AudioType.Effects);
                        break;
                }
            }
            else if (hasContraption && tool != null) {
                tool.Selected();
                // UpgradePanel
                UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Open(tool);
            }
        }

        #endregion

        #region Drag Functions
        /// <summary>
        /// Uses Input.GetTouch(0), so it must be called while a touch is active. If the slot has no
        /// tool, _tempTool stays null and no drag sprite is made.
        /// </summary>
        public void BeginDrag() {

            // clear selected slot
            Globals.Instance.Player.InputManager.TriggerDeselect();
            Globals.Instance.GridManager.SelectedSlot = null;

            // close contraption windows
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();

            if (tool != null) {
                _tempTool = tool;
                tool.Deactivate();
            }

            if (_tempTool != null) {
                Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "PickupContraption07", AudioManager.AudioType.Effects);

                // The slot is emptied and slot types are recomputed before the drag begins, so the
                // source slot counts as empty while the tool is in the air.
                ClearSlot();
                _gridManager.UpdateSlotTypes();

                // Draggable Object
                _dragObject = new GameObject(name);
                SpriteRenderer _dragSpriteRenderer = _dragObject.AddComponent<SpriteRenderer>();
                _dragSpriteRenderer.sprite = _tempTool.icon;
                // Drawn on the UI sorting layer so the dragged icon shows over the grid sprites.
                _dragSpriteRenderer.sortingLayerName = "UI";
                _dragSpriteRenderer.sortingOrder = 2;

                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                // ScreenToWorldPoint returns the camera's depth, so z is zeroed to keep the sprite
                // on the grid plane.
                pos.z = 0f;

                _dragObject.transform.position = pos;
            }
        }

        /// <summary>
        /// The drop is resolved at the first touch. On an empty water slot, the tool is placed
        /// there. On an occupied water slot, the two tools swap. On any other grid slot, on a
        /// non-grid hit, or with no hit, the tool returns to this slot. The drag sprite is
        /// destroyed in every case.
        /// </summary>
        public void EndDrag() {
            RaycastHit2D hit2D = _input.GetHitInfoAtTouchPosition(0);
            if (hit2D) {
                if (hit2D.transform.gameObject.layer == LayerMask.NameToLayer("GridSlot")) {
                    GridSlot gridSlot = hit2D.transform.GetComponent<GridSlot>();
                    if (gridSlot.type == GridManager.SlotType.ShallowWater || gridSlot.type == GridManager.SlotType.DeepWater) {
                        if (!gridSlot.hasContraption) {
                            _gridManager.PlaceContraptionToSlot(gridSlot, _tempTool);
                            Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "ReleaseContraption16", AudioManager.AudioType.Effects);

                        }
                        else {
                            Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "ContraptionSelect05", AudioManager.AudioType.Effects);

                            ToolBase toolToSwap = gridSlot.tool;
                            // The target is deactivated and emptied, and its types are updated,
                            // before either placement, so both slots are free when the two tools
                            // are put down.
                            toolToSwap.Deactivate();
                            gridSlot.ClearSlot();
                            _gridManager.UpdateSlotTypes();
                            _gridManager.PlaceContraptionToSlot(this, toolToSwap);
                            _gridManager.PlaceContraptionToSlot(gridSlot, _tempTool);
                        }
                    }
                    else {
                        _gridManager.PlaceContraptionToSlot(this, _tempTool);
                        Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);

                    }
                    _tempTool = null;
                }
                else {
                    _gridManager.PlaceContraptionToSlot(this, _tempTool);
                    _tempTool = null;
                    Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);

                }
            }
            else {
                _gridManager.PlaceContraptionToSlot(this, _tempTool);
                _tempTool = null;
                Globals.Instance.AudioManager.PlayAudio(gridAudioSource, "PickupContraption08", AudioManager.AudioType.Effects);

            }
            Destroy(_dragObject);

        }

        /// <summary>
        /// Does nothing unless BeginDrag created a drag sprite.
        /// </summary>
        public void Drag() {
            if (_dragObject != null) {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                pos.z = 0f;
                _dragObject.transform.position = pos;
            }
        }

        private void ClearSlot() {
            _gridManager.ClearSlot(this, true);
        }

        /// <summary>
        /// Deactivates the tool, takes it out of the player's tool list and drops the slot's
        /// reference to it.
        /// </summary>
        public void DestroyContraption() {
            if (tool != null) {
                tool.Deactivate();
                Globals.Instance.Player.ContraptionManager.playerTools.Remove(tool);
                tool = null;
            }
        }

        #endregion

        #region Data
        /// <summary>
        /// Uses the passed tool, not the slot's tool field. Every saved entry with matching indices
        /// is updated, and its ToolData is created if missing; if no entry matches, nothing is
        /// written. Tools that are not ContraptionBase store Direction.Null.
        /// </summary>
        public void StashToolData(ToolBase tool) {
            foreach (GridSlotData gsData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas) {
                if (gsData.xIndex == xIndex && gsData.yIndex == yIndex) {
                    if (gsData.toolData == null) {
                        gsData.toolData = new ToolData();
                    }
                    gsData.toolData.lastUpgradeCost = tool.LastUpgradeCost;
                    gsData.toolData.contraptionName = tool.toolName;
                    gsData.toolData.toolType = tool.toolType;
                    gsData.toolData.currentLevel = tool.CurrentLevel;
                    gsData.toolData.direction = tool is ContraptionBase ? (tool as ContraptionBase).direction : ContraptionBase.Direction.Null;
                    gsData.hasContraption = true;
                }
            }
        }
        #endregion
    }
}
