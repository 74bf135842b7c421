/*
 * A contraption that raises the tackle level of grid slots in its range, scaled by the
 * WetnessScientist perk. UpdateStats takes the old boost off each grid and refreshes its tackle.
 * It then recomputes the boost from the active level, adds it back and refreshes again, so grids
 * never keep a stale boost. While it is active and selected, each tackle grid in range shows a
 * pooled effect, which is returned on deselect.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class Humidifier : ContraptionBase
    {
        public Humidifier() { }
        public Humidifier(ContraptionBase toolInfo)
        {
            // Unlike the vacuum, no range fields are copied from the template.
            baseLevelBoost = toolInfo.baseLevelBoost;
            levelBoostChange = toolInfo.levelBoostChange;
            direction = toolInfo.direction;
        }
        public override void Selected()
        {
            base.Selected();
            // Effects appear only while the humidifier is active, and only on grids holding
            // tackle. Empty grids and grids with other tools get none.
            if (_isActive)
            {
                foreach (var grid in _gridsInRange)
                {
                    if (grid.tool is FishingTackleBase)
                    {
                        grid.VisualEffect = Globals.Instance.Pools.ToolEffectPool.GetEffectByType(toolType);
                        grid.VisualEffect.transform.position = grid.transform.position;
                        grid.VisualEffect.gameObject.SetActive(true);
                    }
                }
            }
        }
        public override void Deselected()
        {
            base.Deselected();
            foreach (var grid in _gridsInRange)
            {
                // Only non-null effects on tackle grids go back to the pool, the same grids
                // Selected fills; the grid lets go of it, so it is not returned twice.
                if (grid.tool is FishingTackleBase && grid.VisualEffect != null)
                {
                    Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(grid.VisualEffect);
                    grid.VisualEffect = null;
                }
            }
        }
        public override void UpdateStats()
        {
            //reset effect on grids
            //do opposite calculation
            foreach (var grid in _gridsInRange)
            {
                // The old boost is removed first, using the same rounding as the re-add, so the
                // grid's total stays balanced.
                grid.slotTackleLevelBoost -= Mathf.RoundToInt(_currentLevelBoost);
                if (grid.tool != null)
                {
                    if (grid.tool is FishingTackleBase)
                        grid.tool.UpdateStats();
                }
            }


            // A deactivated humidifier gets level 0, and so a boost of 0.
            if (_state == State.Deactivated)
                _activeLevel = 0;
            else
                GetActiveLevel();

            // Example: baseLevelBoost 3 at active level 2 gives 6. A WetnessScientist multiplier
            // of 1.5 then makes it 9.
            _currentLevelBoost = (int)(baseLevelBoost * _activeLevel);
            AddMultipliers();
            CalculateNewPrice();
            //modify grids
            foreach (var grid in _gridsInRange)
            {

                // The new boost is applied, and tackle grids are refreshed so their output
                // includes it.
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
            // The result is rounded to a whole level, with halves going to even: 7 × 1.5 = 10.5
            // gives 10.
            _currentLevelBoost = Mathf.RoundToInt(_currentLevelBoost * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WetnessScientist));
            base.AddMultipliers();
        }
        protected override int GetActiveLevel()
        {
            // The active level is the humidifier's own level plus the contraption boost on its
            // slot.
            _activeLevel = _currentLevel + _slot.slotContraptionLevelBoost;
            return _activeLevel;
        }
    }
}
