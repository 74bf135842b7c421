using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Audio;
using ClickerFishing.Data;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing
{
    public class GridManager : MonoBehaviour
    {
        /// <summary>
        /// Null marks a cell no generator has claimed yet. UpdateSlotTypes treats Null cells as
        /// water.
        /// </summary>
        public enum SlotType
        {
            Null = 0,
            ShallowWater = 1,
            DeepWater = 2,
            Land = 3,
            GoldenLand = 4,
            Rock = 5,
        }

        # region Events

        public delegate void LakeChanged(int newLake);

        public event LakeChanged LakeChangedEvent;

        /// <summary>
        /// Receives the current water slot count.
        /// </summary>
        public delegate void SlotCleared(int waterSlots);

        public event SlotCleared SlotClearedEvent;
        
        public delegate void GoldSlotCleared();

        public event GoldSlotCleared GoldSlotClearedEvent;
        
        public delegate void ContraptionPlacedInSlot();

        public event ContraptionPlacedInSlot ContraptionPlaceInSlotEvent;

        public delegate void DeepWaterCreated();

        public event DeepWaterCreated DeepWaterCreatedEvent;

        # endregion

        public Transform ContraptionViewTransform;
        public float ogAspect = 0.5625f;

        public float slotWidth;
        public Vector3 gridStartingPosition = new Vector3(2.707f, -0.774f, -1);
        public int gridHeight = 6;
        public int gridWidth = 6;
        public int secondSlotPrice = 100;

        public float slotClearPriceMultiplier = 4f;

        public Sprite shallowWaterSprite;
        public Sprite deepWaterSprite;
        public Sprite rockSprite;
        public Sprite landSprite;
        public Sprite goldSprite;

        public SelectionRectangle selectionRectangle;
        public GameObject goldTileExplosion;
        public GameObject landTileExplosion;

        /// <summary>
        /// Counts come from generation; purchases do not lower them, and ResetLake zeroes them.
        /// </summary>
        public int LandInLake
        {
            get { return _landSlotCount + _goldSlotCount; }
        }

        private int _landSlotCount = 0;
        private int _goldSlotCount = 0;
        private int _removableSlotCount = 0;

        public Transform gridSlotPrefab;

        public int currentLake = 1;
        public GridSlot[,] slots;

        public float goldSlotBreakTimeSeconds;
        public float goldSlotBreakTimeMinutes;
        public float goldSlotBreakTimeHours;

        private decimal newWaterSlotPrice = new decimal(0);

        public int waterSlots = 0;

        [SerializeField]
        private ClickerFishing.UI.GraphicTimer _goldSlotGraphicTimer;

        private ToolManager _playerContraptions;


        private float _goldSlotTimer = 0;

        public bool goldSlotClearing = false;
        private int _goldSlotsClearedCount;
        private GridSlot _currentGoldSlotSetToClear;

        private GridSlot _selectedSlot;

        /// <summary>
        /// Setting a slot deselects the previous one first; setting null hides the selection
        /// rectangle.
        /// </summary>
        public GridSlot SelectedSlot
        {
            get => _selectedSlot;
            set
            {
                if (_selectedSlot != null)
                {
                    _selectedSlot.OnDeselect();
                }

                _selectedSlot = value;

                if (_selectedSlot != null)
                {
                    selectionRectangle.Show(_selectedSlot.transform);
                }
                else
                {
                    selectionRectangle.gameObject.SetActive(false);
                }
            }
        }

        private bool _toolReadyToUpgrade = false;

        public bool ToolReadyToUpgrade
        {
            get => _toolReadyToUpgrade;
            set => _toolReadyToUpgrade = value;
        }

        public int SlotsRequiredToMove => _removableSlotCount;

        public LakeConfig levelConfig;

        /// <summary>
        /// Setting it pushes the value to every slot flagged SetToClear, so slots must already
        /// exist.
        /// </summary>
        public float GoldSlotTimer
        {
            get { return _goldSlotTimer; }
            set
            {
                _goldSlotTimer = value;
                foreach (GridSlot slot in slots)
                {
                    if (slot.SetToClear)
                    {
                        slot.GoldSlotTimer = value;
                    }
                }
            }
        }

        public void UpdateGraphicTimer(float time)
        {
            _goldSlotGraphicTimer.UpdateTimerUIElementsDecreasing(time);
        }

        private void Update()
        {
#if UNITY_EDITOR
            DevChangeLake();
#endif
        }

        public GridSlot GoldSlotSetToClear => _currentGoldSlotSetToClear;

        /// <summary>
        /// Base price times the Terraforming perk multiplier; a base of 400 at 0.75 gives 300.
        /// Purchases charge this value rounded.
        /// </summary>
        public decimal NewWaterSlotPrice => newWaterSlotPrice *
                                            (decimal)Systems.Globals.Instance.Player.PerkManager.GetMultiplier(
                                                PerkBase.PerkType.Terraforming);

        public bool ChangingLake => _changingLake;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the middle test is a tracked gold slot whose timer
        /// is at zero or below.
        /// </summary>
        public bool CheckIfActionsAreAvailable()
        {
            if (Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice ||
                _currentGoldSlotSetToClear != null && _currentGoldSlotSetToClear.GoldSlotTimer <= 0 ||
                _toolReadyToUpgrade
            )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs every frame from Update in the editor only, so a player's build ignores the arrow
        /// keys; they rebuild the grid for the previous or next lake.
        /// </summary>
        private void DevChangeLake()
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                currentLake--;
                ResetLake();
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                currentLake++;
                ResetLake();
            }
        }
        
        /// <summary>
        /// Order matters. slots is allocated before SpawnGrid fills it, and both ChangeLake and
        /// LoadExistingLake index into the spawned grid.
        /// </summary>
        public void Init()
        {
            currentLake = Global.Instance.CurrentGameData.lake;

            // highestLakeReached only ever rises here.
            if (Global.Instance.CurrentGameData.lakeData.highestLakeReached <= currentLake)
            {
                Global.Instance.CurrentGameData.lakeData.highestLakeReached = currentLake;
            }

            _playerContraptions = FindObjectOfType<ToolManager>();
            slots = new GridSlot[gridWidth, gridHeight];
            SpawnGrid();

            // With no save file a fresh lake is generated and its removable count recorded;
            // otherwise the saved layout is restored.
            if (!Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                ChangeLake(currentLake);
                Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = _removableSlotCount;
            }
            else
            {
                LoadExistingLake();
            }
        }

        public void ChangeLakePressed()
        {
            StartCoroutine(NextLake());
        }

        bool _changingLake;

        /// <summary>
        /// The lake advances only when every removable slot is cleared. Otherwise only the
        /// transition plays, and LakeChangedEvent still fires with the unchanged lake.
        /// </summary>
        private IEnumerator NextLake()
        {
            _changingLake = true;
            StartCoroutine(UIManager.Instance.PerformTransition(3));
            if (_removableSlotCount <= 0)
            {
                StartCoroutine(Globals.Instance.AudioManager.PauseMusicAndAmbiance(UIManager.Instance.transitionTime));
                Globals.Instance.AudioManager.PlayAudio(GetComponent<AudioSource>(), "SwitchingLakesFanfare", AudioManager.AudioType.Effects);
                Globals.Instance.FrameworkBindings.Analytics.LevelComplete(currentLake);
                
                currentLake++;

                if (Global.Instance.CurrentGameData.lakeData.highestLakeReached <= currentLake)
                {
                    Global.Instance.CurrentGameData.lakeData.highestLakeReached = currentLake;
                }

                // The one-second wait lets the transition start before the grid is rebuilt.
                yield return new WaitForSeconds(1f);
                ResetLake();
                Globals.Instance.GameManager.CurrentLakeMultiplier *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TopSpot);
                StartCoroutine(Globals.Instance.Player.PauseAutorods(4));

                // Stopped before the fish total is rewritten below.
                Globals.Instance.GameManager.StopAllCoroutines();
                // Fish carried over is the current total times the SardinePacking multiplier,
                // rounded; 1000 fish at 0.25 leaves 250. The whole total is removed first, then
                // that amount is added back.
                decimal migrationFish = decimal.Round(Globals.Instance.GameManager.GetFishCollected() *
                                                   (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(
                                                       PerkBase.PerkType.SardinePacking));
                Globals.Instance.GameManager.DecreaseFishCollected(Globals.Instance.GameManager.GetFishCollected());
                Globals.Instance.GameManager.AddFish(migrationFish);
                UIManager.Instance.mainPanel.lakeButton.Alert(waterSlots);
            }

            _changingLake = false;
            LakeChangedEvent?.Invoke(currentLake);
        }

        /// <summary>
        /// Gold-timer state is cleared in memory and in save data before ResetLake.
        /// _goldSlotsClearedCount is left as it is, so later gold timers keep their length.
        /// </summary>
        public void AscensionReset()
        {
            currentLake = 1;
            if (goldSlotClearing)
            {
                goldSlotClearing = false;
                Global.Instance.CurrentGameData.lakeData.goldSlotClearing = false;
                _goldSlotTimer = 0;
                Global.Instance.CurrentGameData.lakeData.goldSlotTimer = 0;
                UIManager.Instance.mainPanel.goldenLandButton.Disable();

                if (_currentGoldSlotSetToClear != null)
                {
                    _currentGoldSlotSetToClear.ResetGoldTile();
                    _currentGoldSlotSetToClear = null;
                }
            }

            ResetLake();
            UIManager.Instance.mainPanel.lakeButton.Alert(waterSlots);
        }

        /// <summary>
        /// Counters are zeroed before ChangeLake because the generators count up from them until
        /// their quotas are met. Every slot is cleared to Null, since the generators only claim
        /// Null cells.
        /// </summary>
        public void ResetLake()
        {
            waterSlots = 0;
            newWaterSlotPrice = 0;
            _landSlotCount = 0;
            _goldSlotCount = 0;
            _removableSlotCount = 0;

            foreach (GridSlot slot in slots)
            {
                slot.hasWhirlpool = false;
                slot.DestroyContraption();
                ClearSlot(slot);
                slot.slotObjectSprite = null;
            }

            SlotClearedEvent?.Invoke(waterSlots);
            ChangeLake(currentLake);
            foreach (GridSlot slot in slots)
            {
                if (slot != null)
                {
                    slot.Init();
                }
            }

            // Written after generation; ChangeLake has already rebuilt the stored slot list.
            Global.Instance.CurrentGameData.lakeData.waterSlots = waterSlots;
            Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = _removableSlotCount;
            Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice = newWaterSlotPrice;
        }

        public void ChangeLake(int level)
        {
            Global.Instance.CurrentGameData.lake = level;
            // The stored slot list is rebuilt below from the new layout. StashSlotData only
            // updates entries already present, so a slot missing from this list would not be
            // saved.
            if (Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Count > 0)
            {
                Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Clear();
            }

            // Set to the plain lake number here; NextLake and LoadExistingLake also apply the
            // TopSpot perk multiplier.
            Globals.Instance.GameManager.CurrentLakeMultiplier = currentLake;

            Lake lakeConfig = levelConfig.GetLakeConfig(level);

            // Order matters in every case. Each generator only claims Null cells, so rock padding
            // goes first, then the ring, then the middle, and FillEmptySlots turns whatever is
            // left into Rock.
            switch (level)
            {

                #region Lake 1

                // Lake 1 uses only the ring, filled with the lake's removableSlots rather than
                // extraSlots.
                case 1:
                {
                    CreateRockPadding(lakeConfig.rockPadding);
                    CreateOuterRing(lakeConfig.rockPadding, lakeConfig.removableSlots, lakeConfig.goldSlots);
                    FillEmptySlots();
                    break;
                }

                #endregion

                #region Lake 4

                // Lakes 3 and 4 are built the same way and require a cell with land on all four
                // sides (forceDeepWater).
                case 4:
                {
                    CreateRockPadding(lakeConfig.rockPadding);
                    CreateOuterRing(lakeConfig.rockPadding, lakeConfig.extraSlots, lakeConfig.goldSlots);
                    CreateMiddle(lakeConfig.rockPadding, lakeConfig.removableSlots, lakeConfig.goldSlots, false,
                        true);
                    FillEmptySlots();
                    break;
                }

                #endregion

                #region Lake 3

                case 3:
                {
                    CreateRockPadding(lakeConfig.rockPadding);
                    CreateOuterRing(lakeConfig.rockPadding, lakeConfig.extraSlots, lakeConfig.goldSlots);
                    CreateMiddle(lakeConfig.rockPadding, lakeConfig.removableSlots, lakeConfig.goldSlots, false,
                        true);
                    FillEmptySlots();
                    break;
                }

                #endregion

                #region Lake 12

                // Lake 12 has no rock padding and no FillEmptySlots. Cells CreateMiddle leaves
                // Null stay Null, and UpdateSlotTypes below turns them into water.
                case 12:
                {
                    CreateMiddle(lakeConfig.rockPadding, lakeConfig.removableSlots, lakeConfig.goldSlots, true,
                        false);
                    break;
                }

                #endregion

                #region Lake Default

                default:
                {
                    CreateRockPadding(lakeConfig.rockPadding);
                    CreateOuterRing(lakeConfig.rockPadding, lakeConfig.extraSlots, lakeConfig.goldSlots);
                    CreateMiddle(lakeConfig.rockPadding, lakeConfig.removableSlots, lakeConfig.goldSlots, false,
                        false);
                    FillEmptySlots();
                    break;
                }

                #endregion
            }

            foreach (GridSlot slot in slots)
            {
                if (slot != null)
                {
                    slot.Init();
                    // Load every slot back into the gridslot list data
                    Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Add(new GridSlotData
                    {
                        type = slot.type, slotTypeName = slot.slotTypeName, xIndex = slot.xIndex,
                        yIndex = slot.yIndex
                    });
                }
            }

            // Runs after the stored list is rebuilt, so the water types it writes through
            // StashSlotData land in existing entries.
            UpdateSlotTypes();
        }

        public void PurchaseNewWaterSlot(GridSlot slotToPurchase)
        {
            bool hasEnoughFish = true;
            bool addWhirlpool = false;
            // A gold tile moves through three states. Unflagged: costs fish and starts the timer.
            // SetToClear while the timer runs: the wait can be skipped with gold fish. SetToClear
            // plus ReadyToBreak: breaks at no cost.
            if (slotToPurchase.type == SlotType.GoldenLand)
            {
                if (!slotToPurchase.SetToClear && !slotToPurchase.ReadyToBreak)
                {
                    if ((Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice))
                    {
                        Globals.Instance.GameManager.DecreaseFishCollected(decimal.Round(NewWaterSlotPrice));
                        _goldSlotTimer = GetGoldSlotTime();
                        slotToPurchase.SetToClear = true;
                        goldSlotClearing = true;
                        _currentGoldSlotSetToClear = slotToPurchase;
                        UIManager.Instance.mainPanel.goldenLandButton.Enable(_goldSlotTimer);
                    }
                    else
                    {
                        hasEnoughFish = false;
                    }
                }
                else if (slotToPurchase.SetToClear && !slotToPurchase.ReadyToBreak)
                {
                    // hasEnoughFish is cleared wherever no fish price is paid (on this branch, on
                    // the one that breaks a ready tile and when the fish fall short), so neither a
                    // gold-fish purchase nor a trip to the bowl or shop raises the fish price of
                    // the next slot.
                    hasEnoughFish = false;
                    if (Globals.Instance.GameManager.GoldFish >= slotToPurchase.GoldSlotPrice)
                    {
                        GoldSlotClearedEvent?.Invoke();
                        addWhirlpool = true;
                        UIManager.Instance.mainPanel.goldenLandButton.Disable();
                        Globals.Instance.GameManager.GoldFish -= slotToPurchase.GoldSlotPrice;
                        // Setting ReadyToBreak makes the block below clear the tile in this same
                        // call.
                        slotToPurchase.ReadyToBreak = true;
                        goldSlotClearing = false;
                        _goldSlotsClearedCount++;
                        Global.Instance.CurrentGameData.goldSlotsTransformed = _goldSlotsClearedCount;
                        Globals.Instance.FrameworkBindings.Analytics.BypassTimer(
                            ++Global.Instance.CurrentGameData.shopData.bypassTimerPurchases,
                            Global.Instance.CurrentGameData.landsTransformed);
                        var explosion =
                            Instantiate(goldTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                        // The effect is destroyed after two seconds.
                        Destroy(explosion.gameObject, 2);
                    }
                    else if (Shop.Shop.GoldFishInBowl >= slotToPurchase.GoldSlotPrice)
                    {
                        UIManager.Instance.hud.bowl.Open();
                    }
                    else
                    {
                        UIManager.Instance.hud.shop.Open();
                    }
                }
                else if (slotToPurchase.SetToClear && slotToPurchase.ReadyToBreak)
                {
                    GoldSlotClearedEvent?.Invoke();
                    addWhirlpool = true;
                    UIManager.Instance.mainPanel.goldenLandButton.Disable();
                    _currentGoldSlotSetToClear = null;
                    goldSlotClearing = false;
                    hasEnoughFish = false;
                    _goldSlotsClearedCount++;
                    Global.Instance.CurrentGameData.goldSlotsTransformed = _goldSlotsClearedCount;
                    _goldSlotGraphicTimer.Reset();
                    var explosion =
                        Instantiate(goldTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                    Destroy(explosion.gameObject, 2);
                }

                Global.Instance.CurrentGameData.lakeData.goldSlotClearing = goldSlotClearing;
            }
            else if (slotToPurchase.type == SlotType.Land)
            {
                if ((Globals.Instance.GameManager.GetFishCollected() >= NewWaterSlotPrice))
                {
                    Globals.Instance.GameManager.DecreaseFishCollected(decimal.Round(NewWaterSlotPrice));
                    slotToPurchase.ReadyToBreak = true;
                    var explosion =
                        Instantiate(landTileExplosion, slotToPurchase.transform.position, Quaternion.identity);
                    Destroy(explosion.gameObject, 2);
                }
                else
                {
                    hasEnoughFish = false;
                }
            }

            // ClearSlot sets the type to Null and the whirlpool is added after it. UpdateSlotTypes
            // then makes the Null cell and its water neighbours shallow or deep.
            if (slotToPurchase.ReadyToBreak)
            {
                ClearSlot(slotToPurchase);
                if (addWhirlpool)
                {
                    slotToPurchase.AddWhirlpool();
                }

                UpdateSlotTypes();
                _currentGoldSlotSetToClear = null;
                _removableSlotCount--;
                waterSlots++;
                Global.Instance.CurrentGameData.landsTransformed++;
                Globals.Instance.FrameworkBindings.Analytics.LandTransformed(
                    Global.Instance.CurrentGameData.landsTransformed);
                // Flags are reset before StashSlotData at the end, so the saved entry shows a
                // plain water slot.
                slotToPurchase.SetToClear = false;
                slotToPurchase.ReadyToBreak = false;
                SelectedSlot = null;
                SlotClearedEvent?.Invoke(waterSlots);
            }

            // Price steps start at 0 after a reset, so the first slot is free. Next comes
            // secondSlotPrice, then each price times slotClearPriceMultiplier, rounded. With 100
            // and 4 that is 0, 100, 400, 1600, with perks applied on top through
            // NewWaterSlotPrice.
            if (hasEnoughFish)
            {
                if (newWaterSlotPrice == 0)
                {
                    newWaterSlotPrice = secondSlotPrice;
                }
                else
                {
                    newWaterSlotPrice = decimal.Round(newWaterSlotPrice * (decimal)slotClearPriceMultiplier);
                }

                Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice = newWaterSlotPrice;
            }

            if (waterSlots > Globals.Instance.GameManager.HighestWaterCount)
            {
                Globals.Instance.GameManager.HighestWaterCount = waterSlots;
            }
            
            Global.Instance.CurrentGameData.lakeData.waterSlots = waterSlots;
            Global.Instance.CurrentGameData.lakeData.removableSlotsLeft = _removableSlotCount;

            StashSlotData(slotToPurchase);
        }

        /// <summary>
        /// Keeps the slot's type; only the tool and its icon are removed.
        /// </summary>
        public void ClearContraptionFromSlot(GridSlot slotToClear)
        {
            slotToClear.slotObjectSprite = null;

            slotToClear.tool = null;

            slotToClear.hasContraption = false;

            slotToClear.Init();

            StashSlotData(slotToClear);
        }

        /// <summary>
        /// Leaves the slot as Null; callers run UpdateSlotTypes to give it a water type.
        /// </summary>
        public void ClearSlot(GridSlot slotToClear, bool init = true)
        {
            slotToClear.type = SlotType.Null;
            slotToClear.slotTypeName = "Empty";
            slotToClear.slotObjectSprite = null;

            slotToClear.tool = null;

            slotToClear.hasContraption = false;

            slotToClear.Init();

            StashSlotData(slotToClear);
        }

        public void PlaceContraptionToSlot(GridSlot slotToAddTo, ToolBase tool)
        {
            // A null tool is ignored and the slot is left unchanged.
            if (tool != null)
            {
                ContraptionPlaceInSlotEvent?.Invoke();
                slotToAddTo.tool = tool;
                slotToAddTo.tool.Slot = slotToAddTo;
                slotToAddTo.tool.Activate();

                slotToAddTo.StashToolData(slotToAddTo.tool);

                // Tools made for the other depth are activated and then switched off again. Tools
                // with any other slotsAllowed stay active.
                if ((slotToAddTo.type == SlotType.ShallowWater && tool.slotsAllowed == ToolBase.SlotsAllowed.Deep) ||
                    slotToAddTo.type == SlotType.DeepWater && tool.slotsAllowed == ToolBase.SlotsAllowed.Shallow)
                {
                    slotToAddTo.tool.Deactivate();
                }

                slotToAddTo.hasContraption = true;
                slotToAddTo.slotObjectSprite = tool.icon;
                slotToAddTo.Init();
                StashSlotData(slotToAddTo);
            }
        }

        public void UpdateSlotTypes()
        {
            foreach (GridSlot slot in slots)
            {
                // Null cells count as water here. A water cell turns deep only if none of its four
                // neighbours is Land, Rock or GoldenLand. It also must not sit on the grid edge,
                // since a side outside the grid counts as land.
                if ((slot.type == SlotType.DeepWater || slot.type == SlotType.ShallowWater || slot.type == SlotType.Null))
                {
                    bool surroundedByLand = false;
                    int x = slot.xIndex;
                    int y = slot.yIndex;

                    try
                    {
                        if (x + 1 < gridWidth)
                        {
                            if (slots[x + 1, y].type == SlotType.Land || slots[x + 1, y].type == SlotType.Rock || slots[x + 1, y].type == SlotType.GoldenLand)
                            {
                                surroundedByLand = true;
                            }
                        }
                        else
                        {
                            surroundedByLand = true;
                        }
                    }
                    catch (System.IndexOutOfRangeException e)
                    {
                        surroundedByLand = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (x - 1 >= 0)
                        {
                            if (slots[x - 1, y].type == SlotType.Land || slots[x - 1, y].type == SlotType.Rock || slots[x - 1, y].type == SlotType.GoldenLand)
                            {
                                surroundedByLand = true;
                            }
                        }
                        else
                        {
                            surroundedByLand = true;
                        }
                    }
                    catch (System.IndexOutOfRangeException e)
                    {
                        surroundedByLand = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (y + 1 < gridHeight)
                        {
                            if (slots[x, y + 1].type == SlotType.Land || slots[x, y + 1].type == SlotType.Rock || slots[x, y + 1].type == SlotType.GoldenLand)
                            {
                                surroundedByLand = true;
                            }
                        }
                        else
                        {
                            surroundedByLand = true;
                        }
                    }
                    catch (System.IndexOutOfRangeException e)
                    {
                        surroundedByLand = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    try
                    {
                        if (y - 1 >= 0)
                        {
                            if (slots[x, y - 1].type == SlotType.Land || slots[x, y - 1].type == SlotType.Rock || slots[x, y - 1].type == SlotType.GoldenLand)
                            {
                                surroundedByLand = true;
                            }
                        }
                        else
                        {
                            surroundedByLand = true;
                        }
                    }
                    catch (System.IndexOutOfRangeException e)
                    {
                        surroundedByLand = true;
                        Debug.LogError("GridManager UpdateSlotTypes: " + e.Message);
                    }

                    // Runs for every deep cell on each call, so DeepWaterCreatedEvent fires for
                    // existing deep water as well as new.
                    if (!surroundedByLand)
                    {
                        DeepWaterCreatedEvent?.Invoke();
                        slot.type = SlotType.DeepWater;
                        slot.slotTypeName = "Deep";
                        slot.deepWaterRenderer.gameObject.SetActive(true);

                        // Only the deep branch changes tool activation: Shallow tools are switched
                        // off and Deep tools on.
                        if (slot.hasContraption)
                        {
                            if (slot.tool.slotsAllowed == ToolBase.SlotsAllowed.Shallow)
                            {
                                slot.tool.Deactivate();
                            }
                            else if (slot.tool.slotsAllowed == ToolBase.SlotsAllowed.Deep)
                            {
                                slot.tool.Activate();
                            }
                        }
                    }
                    else
                    {
                        slot.type = SlotType.ShallowWater;
                        slot.slotTypeName = "Shallow";
                        slot.waterSpriteRenderer.sprite = shallowWaterSprite;
                        slot.deepWaterRenderer.gameObject.SetActive(false);
                    }

                    slot.Init();
                    StashSlotData(slot);
                }
            }
        }

        /// <summary>
        /// Marks rockPadding rows at top and bottom and rockPadding columns at each side as Rock. A
        /// 6x6 grid with padding 1 gets 20 rock cells around a free 4x4 block.
        /// </summary>
        public void CreateRockPadding(int rockPadding)
        {
            Vector3 nextPos = new Vector3(0, 0, 0);
            for (int yPos = 0; yPos < gridHeight; yPos++)
            {
                for (int xPos = 0; xPos < gridWidth; xPos++)
                {
                    if (yPos == 0 && xPos == 0)
                    {
                        nextPos = gridStartingPosition;
                    }
                    else
                    {
                        nextPos = new Vector3(gridStartingPosition.x + xPos * slotWidth,
                            gridStartingPosition.y - yPos * slotWidth, -1);
                    }

                    if (yPos < rockPadding)
                    {
                        slots[xPos, yPos].type = SlotType.Rock;
                        slots[xPos, yPos].slotTypeName = "Empty";
                        slots[xPos, yPos].slotObjectSprite = rockSprite;
                        slots[xPos, yPos].xIndex = xPos;
                        slots[xPos, yPos].yIndex = yPos;
                    }
                    else if ((yPos >= rockPadding && xPos < rockPadding) ||
                             (yPos >= rockPadding && xPos > gridWidth - (rockPadding + 1)))
                    {
                        slots[xPos, yPos].type = SlotType.Rock;
                        slots[xPos, yPos].slotTypeName = "Empty";
                        slots[xPos, yPos].slotObjectSprite = rockSprite;
                        slots[xPos, yPos].xIndex = xPos;
                        slots[xPos, yPos].yIndex = yPos;
                    }
                    else if (yPos > gridHeight - (rockPadding + 1))
                    {
                        slots[xPos, yPos].type = SlotType.Rock;
                        slots[xPos, yPos].slotTypeName = "Empty";
                        slots[xPos, yPos].slotObjectSprite = rockSprite;
                        slots[xPos, yPos].xIndex = xPos;
                        slots[xPos, yPos].yIndex = yPos;
                    }
                }
            }
        }

        /// <summary>
        /// Slots are laid out from gridStartingPosition, x to the right and y downwards, slotWidth
        /// apart. Cell (2, 3) sits at the start plus (2 * slotWidth, -3 * slotWidth), and every
        /// cell but the first uses z -1.
        /// </summary>
        public void SpawnGrid()
        {
            Vector3 nextPos = new Vector3(0, 0, 0);

            for (int yPos = 0; yPos < gridHeight; yPos++)
            {
                for (int xPos = 0; xPos < gridWidth; xPos++)
                {
                    if (xPos == 0 && yPos == 0)
                    {
                        nextPos = gridStartingPosition;
                        Transform newSlot = Instantiate(gridSlotPrefab, transform, true);
                        newSlot.position = nextPos;
                        GridSlot hotReplacement = newSlot.GetComponent<GridSlot>();
                        hotReplacement.xIndex = xPos;
                        hotReplacement.yIndex = yPos;
                        slots[xPos, yPos] = hotReplacement;
                    }
                    else
                    {
                        nextPos = new Vector3(gridStartingPosition.x + xPos * slotWidth,
                            gridStartingPosition.y - yPos * slotWidth, -1);
                        Transform newSlot = Instantiate(gridSlotPrefab, transform, true);
                        newSlot.position = nextPos;
                        GridSlot hotReplacement = newSlot.GetComponent<GridSlot>();
                        hotReplacement.xIndex = xPos;
                        hotReplacement.yIndex = yPos;
                        slots[xPos, yPos] = hotReplacement;
                    }

                    slots[xPos, yPos].tool = null;
                }
            }

            // On screens narrower than ogAspect the tool view is shrunk in proportion; an aspect
            // of 0.45 scales it by 0.45 / 0.5625 = 0.8.
            if (Camera.main.aspect < ogAspect)
                ContraptionViewTransform.localScale = new Vector3(
                    ContraptionViewTransform.localScale.x * (Camera.main.aspect / ogAspect),
                    ContraptionViewTransform.localScale.y * (Camera.main.aspect / ogAspect), 1);
        }

        public void CreateOuterRing(int rockPadding, int extraSlots, int goldAmount)
        {
            int count = 0;

            // Keeps sweeping the ring until extraSlots tiles are placed, so the ring must have at
            // least that many Null cells or this never ends. The break only leaves the x loop, but
            // the count checks stop any further placement.
            while (count < extraSlots)
            {
                for (int yPos = 0; yPos < gridHeight; yPos++)
                {
                    for (int xPos = 0; xPos < gridWidth; xPos++)
                    {
                        // Ring cells just inside the rock padding: row rockPadding, the matching
                        // bottom row, and the two matching columns.
                        if ((yPos == rockPadding && xPos >= rockPadding &&
                             xPos <= gridWidth - (rockPadding + 1)) ||
                            (yPos == gridHeight - (rockPadding + 1) && xPos >= rockPadding &&
                             xPos <= gridWidth - (rockPadding + 1)) ||
                            (xPos == rockPadding && yPos >= rockPadding && yPos <= gridHeight - (rockPadding + 1)) ||
                            (xPos == gridWidth - (rockPadding + 1) && yPos >= rockPadding &&
                             yPos <= gridHeight - (rockPadding + 1)))
                        {
                            // Values run from 0 to 100, so 71 of 101 try Land. The rest try
                            // GoldenLand only while the gold quota has room, and otherwise place
                            // nothing on this visit. CreateMiddle also reads _goldSlotCount, so
                            // gold placed here counts towards its quota.
                            int randGold = Random.Range(0, 101);

                            if (randGold <= 70 && count < extraSlots)
                            {
                                if (slots[xPos, yPos].type == SlotType.Null)
                                {
                                    slots[xPos, yPos].type = SlotType.Land;
                                    slots[xPos, yPos].slotTypeName = "Land";
                                    slots[xPos, yPos].slotObjectSprite = landSprite;
                                    slots[xPos, yPos].xIndex = xPos;
                                    slots[xPos, yPos].yIndex = yPos;
                                    _landSlotCount++;
                                    _removableSlotCount++;
                                    count++;
                                }
                            }
                            else if (randGold > 70 && _goldSlotCount < goldAmount && count < extraSlots)
                            {
                                if (slots[xPos, yPos].type == SlotType.Null)
                                {
                                    slots[xPos, yPos].type = SlotType.GoldenLand;
                                    slots[xPos, yPos].slotTypeName = "Gold";
                                    slots[xPos, yPos].slotObjectSprite = goldSprite;
                                    slots[xPos, yPos].xIndex = xPos;
                                    slots[xPos, yPos].yIndex = yPos;
                                    _goldSlotCount++;
                                    _removableSlotCount++;
                                    count++;
                                }
                            }

                            if (count >= extraSlots)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        public void CreateMiddle(int rockPadding, int removableSlots, int goldAmount, bool fillAll = false, bool forceDeepWater = false)
        {
            // Loops over the grid until both quotas are met, counting tiles CreateOuterRing
            // already placed. The eligible area must hold enough Null cells to meet them, or this
            // never ends.
            while (_goldSlotCount < goldAmount || _removableSlotCount < removableSlots)
            {
                for (int yPos = 0; yPos < gridHeight; yPos++)
                {
                    for (int xPos = 0; xPos < gridWidth; xPos++)
                    {
                        // Only cells strictly inside the outer ring are used. On a 6x6 grid with
                        // rockPadding 1 that is the 2x2 block at x and y 2 to 3.
                        if (yPos > rockPadding && xPos > rockPadding && yPos < gridHeight - (rockPadding + 1) && xPos <
                            gridWidth - (rockPadding + 1) && !fillAll)
                        {
                            // Random.Range with int bounds excludes the max, so rand runs from 0
                            // to 101 and Land is tried first for 71 of 102 values. Land is capped
                            // at removableSlots minus goldAmount. For example, removableSlots 10
                            // and goldAmount 2 allow at most 8 Land. Once both gold tiles are
                            // placed, every free cell qualifies for Land up to that cap.
                            int rand = Random.Range(0, 102);

                            if ((rand <= 70 && slots[xPos, yPos].type == SlotType.Null &&
                                 _landSlotCount < removableSlots - goldAmount) ||
                                (_goldSlotCount >= goldAmount && slots[xPos, yPos].type == SlotType.Null &&
                                 _landSlotCount < removableSlots - goldAmount))
                            {
                                slots[xPos, yPos].type = SlotType.Land;
                                slots[xPos, yPos].slotTypeName = "Land";
                                slots[xPos, yPos].slotObjectSprite = landSprite;
                                _removableSlotCount++;
                                _landSlotCount++;
                                slots[xPos, yPos].xIndex = xPos;
                                slots[xPos, yPos].yIndex = yPos;
                            }
                            else if (rand > 70 && _goldSlotCount < goldAmount &&
                                     slots[xPos, yPos].type == SlotType.Null)
                            {
                                slots[xPos, yPos].type = SlotType.GoldenLand;
                                slots[xPos, yPos].slotTypeName = "Gold";
                                slots[xPos, yPos].slotObjectSprite = goldSprite;
                                _goldSlotCount++;
                                _removableSlotCount++;
                                slots[xPos, yPos].xIndex = xPos;
                                slots[xPos, yPos].yIndex = yPos;
                            }
                        }
                        else if (fillAll == true)
                        {
                            int rand = Random.Range(0, 102);

                            if ((rand <= 50 && slots[xPos, yPos].type == SlotType.Null &&
                                 _landSlotCount < removableSlots - goldAmount) ||
                                (_goldSlotCount >= goldAmount && slots[xPos, yPos].type == SlotType.Null &&
                                 _landSlotCount < removableSlots - goldAmount))
                            {
                                slots[xPos, yPos].type = SlotType.Land;
                                slots[xPos, yPos].slotTypeName = "Land";
                                slots[xPos, yPos].slotObjectSprite = landSprite;
                                _removableSlotCount++;
                                _landSlotCount++;
                                slots[xPos, yPos].xIndex = xPos;
                                slots[xPos, yPos].yIndex = yPos;
                            }
                            else if (rand >= 51 && _goldSlotCount < goldAmount &&
                                     slots[xPos, yPos].type == SlotType.Null)
                            {
                                slots[xPos, yPos].type = SlotType.GoldenLand;
                                slots[xPos, yPos].slotTypeName = "Gold";
                                slots[xPos, yPos].slotObjectSprite = goldSprite;
                                _goldSlotCount++;
                                _removableSlotCount++;
                                slots[xPos, yPos].xIndex = xPos;
                                slots[xPos, yPos].yIndex = yPos;
                            }
                        }
                    }
                }
            }

            try
            {
                if (forceDeepWater)
                {
                    // Every cell is checked, whatever its own type, for Land or GoldenLand on all
                    // four sides. One such cell is enough to keep the layout.
                    int nearbyTiles = 0;
                    bool createdNewGrid = true;

                    for (int yPos = 0; yPos < gridHeight; yPos++)
                    {
                        for (int xPos = 0; xPos < gridWidth; xPos++)
                        {
                            try
                            {
                                if ((xPos + 1 < gridWidth && slots[xPos + 1, yPos].type == SlotType.Land) ||
                                    (xPos + 1 < gridWidth && slots[xPos + 1, yPos].type == SlotType.GoldenLand))
                                {
                                    nearbyTiles++;
                                }
                            }
                            catch (System.IndexOutOfRangeException e)
                            {
                                Debug.LogError("GridManager ForceDeepWater: " + e.Message);
                            }

                            try
                            {
                                if ((xPos - 1 >= 0 && slots[xPos - 1, yPos].type == SlotType.Land) ||
                                    (xPos - 1 >= 0 && slots[xPos - 1, yPos].type == SlotType.GoldenLand))
                                {
                                    nearbyTiles++;
                                }
                            }
                            catch (System.IndexOutOfRangeException e)
                            {
                                Debug.LogError("GridManager ForceDeepWater: " + e.Message);
                            }

                            try
                            {
                                if ((yPos + 1 < gridHeight && slots[xPos, yPos + 1].type == SlotType.Land) ||
                                    (yPos + 1 < gridHeight && slots[xPos, yPos + 1].type == SlotType.GoldenLand))
                                {
                                    nearbyTiles++;
                                }
                            }
                            catch (System.IndexOutOfRangeException e)
                            {
                                Debug.LogError("GridManager ForceDeepWater: " + e.Message);
                            }

                            try
                            {
                                if ((yPos - 1 >= 0 && slots[xPos, yPos - 1].type == SlotType.Land) ||
                                    (yPos - 1 >= 0 && slots[xPos, yPos - 1].type == SlotType.GoldenLand))
                                {
                                    nearbyTiles++;
                                }
                            }
                            catch (System.IndexOutOfRangeException e)
                            {
                                Debug.LogError("GridManager ForceDeepWater: " + e.Message);
                            }

                            if (nearbyTiles == 4)
                            {
                                createdNewGrid = false;
                                break;
                            }

                            nearbyTiles = 0;
                        }
                    }

                    // No cell had Land or GoldenLand on all four sides, so the whole lake is
                    // rebuilt through ResetLake. That calls ChangeLake and re-enters this method,
                    // and this repeats until a layout passes. Edge cells can never pass, because
                    // sides outside the grid add nothing to the count. The stored slot list is
                    // emptied again, since the ChangeLake that called this adds every slot to it.
                    if (createdNewGrid)
                    {
                        ResetLake();
                        foreach (GridSlot slot in slots)
                        {
                            if (slot != null)
                            {
                                slot.Init();
                            }
                        }
                        Global.Instance.CurrentGameData.lakeData.gridSlotDatas.Clear();
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Must run last in a build, since every cell still Null becomes Rock.
        /// </summary>
        public void FillEmptySlots()
        {
            for (int yPos = 0; yPos < gridHeight; yPos++)
            {
                for (int xPos = 0; xPos < gridWidth; xPos++)
                {
                    if (slots[xPos, yPos].type == SlotType.Null)
                    {
                        slots[xPos, yPos].type = SlotType.Rock;
                        slots[xPos, yPos].slotTypeName = "Empty";
                        slots[xPos, yPos].slotObjectSprite = rockSprite;
                        slots[xPos, yPos].xIndex = xPos;
                        slots[xPos, yPos].yIndex = yPos;
                    }
                }
            }
        }

        public void UpdateSlotStats(SlotType type)
        {
            foreach (GridSlot slot in slots)
            {
                if (slot.type == type)
                {
                    slot.UpdateSlotStats();
                }
            }
        }

        /// <summary>
        /// Gold timer in seconds, growing with the gold tiles cleared so far: 10, 60, 600, 3600,
        /// then 3600 per lake number. Each is multiplied by GoldDigger. Lake 5 after four clears at
        /// 0.5 gives 5 * 3600 * 0.5 = 9000.
        /// </summary>
        public float GetGoldSlotTime()
        {
            float time = 0;

            
            if (_goldSlotsClearedCount >= 4)
            {
                time = (currentLake * 3600) *
                    Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 3)
            {
                time = 3600 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 2)
            {
                time = 600 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 1)
            {
                time = 60 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }
            else if (_goldSlotsClearedCount == 0)
            {
                time = 10 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.GoldDigger);
            }

            return time;
        }

        /// <summary>
        /// The saved timer minus the elapsed seconds is written back as the new saved value. It can
        /// drop below zero, which CheckIfActionsAreAvailable treats as ready.
        /// </summary>
        public void UpdateTimer()
        {
            _goldSlotTimer = Global.Instance.CurrentGameData.lakeData.goldSlotTimer -
                             TimePassedChecker.GetTimePassedInSeconds();

            foreach (GridSlot slot in slots)
            {
                if (slot.type == SlotType.GoldenLand && slot.SetToClear)
                {
                    slot.GoldSlotTimer = _goldSlotTimer;
                }
            }

            Global.Instance.CurrentGameData.lakeData.goldSlotTimer = _goldSlotTimer;
        }

        /// <summary>
        /// Unlike setting SelectedSlot to null, this keeps the reference and leaves the rectangle
        /// as it is.
        /// </summary>
        public void DeselectSlot()
        {
            if (_selectedSlot != null)
            {
                _selectedSlot.OnDeselect();
            }
        }

        /// <summary>
        /// Restores counters and gold-timer state from save data and matches each slot to its saved
        /// entry by grid index. Saved indices must therefore match the spawned grid.
        /// </summary>
        public void LoadExistingLake()
        {
            newWaterSlotPrice = Global.Instance.CurrentGameData.lakeData.newWaterSlotPrice;
            waterSlots = Global.Instance.CurrentGameData.lakeData.waterSlots;
            _removableSlotCount = Global.Instance.CurrentGameData.lakeData.removableSlotsLeft;
            _goldSlotsClearedCount = Global.Instance.CurrentGameData.goldSlotsTransformed;
            _goldSlotTimer = Global.Instance.CurrentGameData.lakeData.goldSlotTimer -
                             TimePassedChecker.GetTimePassedInSeconds();
            goldSlotClearing = Global.Instance.CurrentGameData.lakeData.goldSlotClearing;

            if (goldSlotClearing)
            {
                UIManager.Instance.mainPanel.goldenLandButton.Enable(_goldSlotTimer);
            }

            Globals.Instance.GameManager.CurrentLakeMultiplier = currentLake *
                                                                 Globals.Instance.Player.PerkManager.GetMultiplier(
                                                                     PerkBase.PerkType.TopSpot);

            foreach (GridSlot slot in slots)
            {
                foreach (GridSlotData slotData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
                {
                    if (slot.xIndex == slotData.xIndex && slot.yIndex == slotData.yIndex)
                    {
                        slot.type = slotData.type;
                        slot.slotTypeName = slotData.slotTypeName;
                        slot.SetToClear = slotData.setToClear;
                        slot.ReadyToBreak = slotData.readyToBreak;
                        slot.hasContraption = slotData.hasContraption;
                        slot.hasWhirlpool = slotData.hasWhirlpool;

                        // The last restored slot with either gold flag becomes the tracked gold
                        // slot.
                        if (slot.SetToClear || slot.ReadyToBreak)
                        {
                            _currentGoldSlotSetToClear = slot;
                        }

                        // Tools are rebuilt through PlaceContraptionToSlot, which also re-stashes
                        // the slot. A slot flagged hasContraption without toolData keeps the flag
                        // but gets no tool.
                        if (slot.hasContraption && slotData.toolData != null)
                        {
                            PlaceContraptionToSlot(slot,
                                _playerContraptions.CreateTool(slotData.toolData.toolType, slot, slotData.toolData));
                        }

                        slot.Init();
                        break;
                    }
                }
            }

            // Runs after every slot and tool is restored.
            Globals.Instance.Player.PerkManager.RefreshFishGauntlet();
        }

        /// <summary>
        /// Updates only entries already in the list and never adds one. Tool data is stored
        /// separately through the slot's StashToolData.
        /// </summary>
        public void StashSlotData(GridSlot slot)
        {
            foreach (GridSlotData slotData in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
            {
                if (slot.xIndex == slotData.xIndex && slot.yIndex == slotData.yIndex)
                {
                    slotData.type = slot.type;
                    slotData.slotTypeName = slot.slotTypeName;
                    slotData.hasContraption = slot.hasContraption;
                    slotData.setToClear = slot.SetToClear;
                    slotData.readyToBreak = slot.ReadyToBreak;
                    slotData.hasWhirlpool = slot.hasWhirlpool;
                }
            }
        }
    }
}
