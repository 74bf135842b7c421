/*
 * Manages a tool placed on a grid slot: it collects the grid slots it reaches, computes its level
 * boost, shows that boost in its description and sets its price. Activate finds the shared
 * GridManager, then rebuilds the slot list from the direction setting. A single direction gives
 * one straight line of slots, AllDirections gives four lines, Null gives none and Global gives the
 * whole grid. AddMultipliers scales the boost by perk and tier multipliers. Upgrade and
 * CalculateNewPrice run the base step first, then refresh the stats or overwrite the cost.
 */
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class ContraptionBase : ToolBase
    {
        public int baseLevelBoost;
        public int levelBoostChange;
        /// <summary>
        /// Up and Down scan along yIndex, Left and Right along xIndex; no case reaches diagonal
        /// slots.
        /// </summary>
        public Direction direction;
        /// <summary>
        /// Number of slots scanned in each vertical direction; zero or less adds none.
        /// </summary>
        public int verticalRange;
        public int horizontalRange;

        protected int _currentLevelBoost;

        protected GridManager _gridManager;
        /// <summary>
        /// Recreated empty on every Activate, so slots from an earlier placement never linger.
        /// </summary>
        protected List<GridSlot> _gridsInRange;
        public int CurrentLevelBoost { get { return _currentLevelBoost; } }


        public override string FormattedDescription
        {
            get
            {
                // The first pass replaces the base text's {0} and {1} with the same placeholders
                // wrapped in ContraptionStat material tags; the second pass fills {0} with the
                // current boost.
                string formatString1 = string.Format(base.FormattedDescription, "<material=\"ContraptionStat\">{0}</material>", "<material=\"ContraptionStat\">{1}</material>");
                return string.Format(formatString1, _currentLevelBoost.ToString());
            }
        }
        public enum Direction { Null, Up, Right, Down, Left, AllDirections, Global };
        #region Methods
        public override void Activate()
        {
            // Found on the first activation and reused after that.
            if (_gridManager == null)
            {
                _gridManager = Globals.Instance.GridManager;
            }
            _gridsInRange = new List<GridSlot>();
            
            switch (direction)
            {
                case Direction.Up:
                    CheckUp();
                    break;
                case Direction.Right:
                    CheckRight();
                    break;
                case Direction.Down:
                    CheckDown();
                    break;
                case Direction.Left:
                    CheckLeft();
                    break;
                case Direction.AllDirections:
                    CheckUp();
                    CheckDown();
                    CheckLeft();
                    CheckRight();
                    break;
                // Global ignores both ranges and the contraption's position, adding every slot in
                // the array, its own slot included.
                case Direction.Global:

                    //No need to check any directions

                    GridSlot newSlot;

                    GridSlot[,] allSlots = _gridManager.slots;

                    int gridHeight = allSlots.GetLength(0);
                    int gridWidth = allSlots.GetLength(1);

                    for (int x = 0; x < gridHeight; x++)
                    {
                        for (int y = 0; y < gridWidth; y++)
                        {
                            newSlot = allSlots[x, y];
                            _gridsInRange.Add(newSlot);
                        }
                    }
                    break;
            }

            base.Activate();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void UpdateStats()
        {
            base.UpdateStats();
        }

        /// <summary>
        /// The boost is rounded to a whole number after each step. A boost of 10 with
        /// FishOiledMachine 1.5 becomes 15; on ShallowWater with WaterFiltering 1.2 it becomes 18;
        /// a tier multiplier of 2 then gives 36. Any slot type other than ShallowWater uses
        /// AbyssAdept instead.
        /// </summary>
        public override void AddMultipliers()
        {
            //Fish Oiled Machine increases boosting contraptions
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishOiledMachine));

            //Water Filtering and Abyss Adept increase contraptions based on the zone you are placed on
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * (_slot.type == GridManager.SlotType.ShallowWater ? Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WaterFiltering) : Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.AbyssAdept)));
            
            _currentLevelBoost = _currentLevelBoost * CalculateTierMultiplier();

            base.AddMultipliers();
        }

        protected virtual int GetActiveLevel()
        {
            return _activeLevel;
        }

        #region Directions
        /// <summary>
        /// Walks toward yIndex 0 and stops there. From yIndex 1 with verticalRange 3, only yIndex 0
        /// is added. An IndexOutOfRangeException from either index is logged, and the loop moves on
        /// to the next step.
        /// </summary>
        private void CheckUp()
        {
            for (int y = 1; y <= verticalRange; y++)
            {
                try
                {
                    if (_slot.yIndex - 1 * y >= 0)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex, _slot.yIndex - 1 * y]);
                    }

                }
                catch (System.IndexOutOfRangeException e)
                {
                    Debug.Log(e.Message);
                }

            }
        }

        /// <summary>
        /// Mirror of CheckUp, adding larger yIndex values while they stay below gridHeight.
        /// </summary>
        private void CheckDown()
        {
            for (int y = 1; y <= verticalRange; y++)
            {

                try
                {
                    if (_slot.yIndex + 1 * y < _gridManager.gridHeight)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex, _slot.yIndex + 1 * y]);
                    }

                }
                catch (System.IndexOutOfRangeException e)
                {
                    Debug.Log(e.Message);
                }
            }
        }

        /// <summary>
        /// Same scan along xIndex, toward index 0.
        /// </summary>
        private void CheckLeft()
        {
            for (int x = 1; x <= horizontalRange; x++)
            {

                try
                {
                    if (_slot.xIndex - 1 * x >= 0)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex - 1 * x, _slot.yIndex]);
                    }

                }
                catch (System.IndexOutOfRangeException e)
                {
                    Debug.Log(e.Message);
                }

            }
        }

        /// <summary>
        /// Scans increasing xIndex while it stays below gridWidth.
        /// </summary>
        private void CheckRight()
        {
            for (int x = 1; x <= horizontalRange; x++)
            {

                try
                {
                    if (_slot.xIndex + 1 * x < _gridManager.gridWidth)
                    {
                        _gridsInRange.Add(_gridManager.slots[_slot.xIndex + 1 * x, _slot.yIndex]);
                    }

                }
                catch (System.IndexOutOfRangeException e)
                {
                    Debug.Log(e.Message);
                }

            }
        }
        #endregion
        public override void Upgrade()
        {
            base.Upgrade();
            UpdateStats();
        }
        public override void CalculateNewPrice()
        {
            base.CalculateNewPrice();
            try
            {
                // Replaces the price that base.CalculateNewPrice set, using ceiling(baseCost ×
                // costMultiplier^(level − 1) × SharkTank multiplier). With baseCost 100,
                // costMultiplier 1.15, level 3 and multiplier 1, this gives 132.25, rounded up to
                // 133.
                _currentCost = decimal.Ceiling(baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel - 1) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SharkTank)));
            }
            catch (System.OverflowException e)
            {
                // A float too large for decimal, or a product outside decimal's range, ends up
                // here, and the price is capped at decimal.MaxValue.
                Debug.LogWarning("BoostingCont: " + e.Message);
                _currentCost = decimal.MaxValue;
            }
        }
        #endregion
    }
}
