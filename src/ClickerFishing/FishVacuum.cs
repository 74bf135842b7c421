/*
 * A rotatable contraption that raises the tackle level of grid slots in its range. UpdateStats
 * first takes its old boost off every grid in range and refreshes that grid's tackle. It then
 * recomputes the boost from the active level and the SuctionScientist multiplier, adds it back and
 * refreshes again. Selecting shows a pooled effect on its own slot, turned to face its direction.
 * Rotating writes the new direction into the saved lake data so Load can restore it.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class FishVacuum : ContraptionBase
    {
        public FishVacuum() { }
        public FishVacuum(ContraptionBase toolInfo)
        {
            // Only the template's configuration fields are copied.
            baseLevelBoost = toolInfo.baseLevelBoost;
            levelBoostChange = toolInfo.levelBoostChange;
            direction = toolInfo.direction;
            verticalRange = toolInfo.verticalRange;
            horizontalRange = toolInfo.horizontalRange;
        }
        public override void Activate()
        {
            base.Activate();
            // RotateEffect returns early when no effect is shown, so this is harmless while
            // unselected.
            RotateEffect();
        }
        public override void Selected()
        {
            base.Selected();
            // The effect is taken from the pool by tool type and placed on this slot.
            Slot.VisualEffect = Globals.Instance.Pools.ToolEffectPool.GetEffectByType(toolType);
            Slot.VisualEffect.transform.position = Slot.transform.position;
            Slot.VisualEffect.gameObject.SetActive(true);
            RotateEffect();
        }
        public override void Deselected()
        {
            base.Deselected();
            Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(Slot.VisualEffect);
            // Let go of the returned effect, so RotateEffect leaves it alone.
            Slot.VisualEffect = null;
        }
        public override void UpdateStats()
        {
            //reset effect on grids
            //do opposite calculation
            foreach (var grid in _gridsInRange)
            {
                // The old boost must come off before _currentLevelBoost changes. Both the
                // subtraction and the later addition round the same value, so a grid's total
                // returns to where it was before this vacuum added anything.
                grid.slotTackleLevelBoost -= Mathf.RoundToInt(_currentLevelBoost);
                if (grid.tool != null)
                {
                    if (grid.tool is FishingTackleBase)
                        grid.tool.UpdateStats();
                }
            }


            // A level of 0 makes the boost 0, so a deactivated vacuum adds nothing to its grids.
            if (_state == State.Deactivated)
                _activeLevel = 0;
            else
                GetActiveLevel();

            // Example: baseLevelBoost 2 at active level 3 gives 6. A SuctionScientist multiplier
            // of 1.5 then makes it 9.
            _currentLevelBoost = (int)(baseLevelBoost * _activeLevel);
            AddMultipliers();
            CalculateNewPrice();
            //modify grids
            foreach (var grid in _gridsInRange)
            {
                // The tackle is refreshed after the new boost is added, so its rates include it.
                grid.slotTackleLevelBoost += Mathf.RoundToInt(_currentLevelBoost);
                if (grid.tool != null)
                {
                    if (grid.tool is FishingTackleBase)
                        grid.tool.UpdateStats();
                }
            }
            base.UpdateStats();
        }
        public override void AddMultipliers()
        {
            // The result is rounded to a whole level, with halves going to the even number: 5 ×
            // 1.3 = 6.5 gives 6.
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.SuctionScientist));
            base.AddMultipliers();
        }
        protected override int GetActiveLevel()
        {
            // The active level is the vacuum's own level plus the contraption boost on its slot.
            _activeLevel = _currentLevel + _slot.slotContraptionLevelBoost;
            return _activeLevel;
        }
        public void RotateClicked()
        {
            // The vacuum is deactivated while its direction changes and activated again
            // afterwards.
            Deactivate();
            Rotate();
            Activate();
            // The saved slot is found by matching x and y indices, so a later Load restores the
            // new direction.
            foreach (var slot in Global.Instance.CurrentGameData.lakeData.gridSlotDatas)
            {
                if (slot.xIndex == _slot.xIndex && slot.yIndex == _slot.yIndex)
                {
                    slot.toolData.direction = direction;
                }
            }
        }
        void Rotate()
        {
            // The vacuum turns clockwise: Up, Right, Down, Left, then back to Up.
            if (direction == Direction.Up)
                direction = Direction.Right;
            else if (direction == Direction.Right)
                direction = Direction.Down;
            else if (direction == Direction.Down)
                direction = Direction.Left;
            else if (direction == Direction.Left)
                direction = Direction.Up;
        }
        void RotateEffect()
        {
            if (_slot.VisualEffect == null)
                return;
            // Clockwise directions use negative Z angles: Right is -90, Down is -180, Left is 90
            // and Up is 0.
            if (direction == Direction.Right)
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
            else if (direction == Direction.Down)
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
            else if (direction == Direction.Left)
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            else if (direction == Direction.Up)
                _slot.VisualEffect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        public override void Load(Data.ToolData data)
        {
            // The direction is set before base.Load runs, so the base loading sees the saved
            // direction.
            direction = data.direction;
            base.Load(data);
        }
    }
}
