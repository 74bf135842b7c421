/*
 * Works out a fishing tackle tool's fish per tap, fish per second and next upgrade price, and
 * keeps the player's combined totals in step with them. Upgrade lets ToolBase charge the price and
 * raise the level, then calls UpdateStats. UpdateStats takes the tool's old output out of the
 * ContraptionManager totals and recomputes it from the active level. It then applies perk and tier
 * multipliers through AddMultipliers, reprices, adds the new output back, and lets ToolBase settle
 * the Normal or Boosted state. Multipliers and the price discount come from the player's
 * PerkManager.
 */
using ClickerFishing.Systems;
using System;
using UnityEngine;

namespace ClickerFishing
{
    [Serializable]
    public class FishingTackleBase : ToolBase
    {
        public float basefishPerSecond;
        public float fishPerSecondChange;
        public float basefishPerTap;
        public float fishPerTapChange;

        protected float _currentFishPerSecond;
        protected float _currentFishPerTap;

        /// <summary>
        /// Any calculated upgrades to fish per second go here.
        /// </summary>
        public float CurrentFishperSecond { get { return _currentFishPerSecond; } }

        /// <summary>
        /// Any calculated upgrades to fish per tap go here.
        /// </summary>
        public float CurrentFishPerTap { get { return _currentFishPerTap; } }

        public override string FormattedDescription
        {
            get
            {
                // Formatting runs in two passes. The first Format turns any {0} and {1} in the
                // localized description into the same placeholders wrapped in ContraptionStat
                // material tags. The second Format then puts the per-tap and per-second numbers
                // inside that styling.
                string formattedDescription = string.Format(base.FormattedDescription, "<material=\"ContraptionStat\">{0}</material>", "<material=\"ContraptionStat\">{1}</material>");
                formattedDescription = string.Format(formattedDescription, NumberFormatter.FormatNumber((decimal)_currentFishPerTap), NumberFormatter.FormatNumber((decimal)_currentFishPerSecond));
                return formattedDescription;
            }
        }

        public override void Upgrade()
        {
            base.Upgrade();
            UpdateStats();
        }

        public override void UpdateStats()
        {
            // The old contribution is subtracted before anything changes and the new one is added
            // at the end. This keeps the combined totals equal to the sum of each tool's current
            // output, so calling this repeatedly never double-counts.
            Globals.Instance.Player.ContraptionManager.CombinedFPT -= (decimal)_currentFishPerTap;
            Globals.Instance.Player.ContraptionManager.CombinedFPS -= (decimal)_currentFishPerSecond;
            if(_state == State.Deactivated)
            {
                _activeLevel = 0;
            }
            else
            {
                // A slot boost raises output without raising the price, which uses _currentLevel.
                // Example: level 3 in a slot with boost 1 gives active level 4, so basefishPerTap
                // 2 yields 8 before multipliers. A deactivated tool gets 0 and contributes
                // nothing.
                _activeLevel = _currentLevel + _slot.slotTackleLevelBoost;
            }
            _currentFishPerTap = basefishPerTap * _activeLevel;
            _currentFishPerSecond = basefishPerSecond * _activeLevel;
            AddMultipliers();
            CalculateNewPrice();
            Globals.Instance.Player.ContraptionManager.CombinedFPT += (decimal)_currentFishPerTap;
            Globals.Instance.Player.ContraptionManager.CombinedFPS += (decimal)_currentFishPerSecond;
            base.UpdateStats();
        }

        public override void AddMultipliers()
        {
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.OldTimer);
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.OldTimer);
            // Shallow-water slots take the WaterFiltering multiplier; every other slot type takes
            // AbyssAdept.
            _currentFishPerSecond *= (_slot.type == GridManager.SlotType.ShallowWater) ? (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WaterFiltering)) : (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.AbyssAdept));
            _currentFishPerTap *= (_slot.type == GridManager.SlotType.ShallowWater) ? (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.WaterFiltering)) : (Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.AbyssAdept));
            // The tier multiplier grows by one per ten levels and by one more in a whirlpool slot;
            // see ToolBase.CalculateTierMultiplier.
            _currentFishPerSecond *= CalculateTierMultiplier();
            _currentFishPerTap *= CalculateTierMultiplier();
            base.AddMultipliers();
        }

        public override void CalculateNewPrice()
        {
            base.CalculateNewPrice();

            try
            {
                // Example: baseCost 100, costMultiplier 1.15, level 2 and a FishyDeals multiplier
                // of 1 give 100 * 1.3225 = 132.25, which is rounded up to 133.
                _currentCost = Decimal.Ceiling((baseCost * (decimal)(Mathf.Pow(costMultiplier, _currentLevel) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishyDeals))));
            }
            catch (OverflowException e)
            {
                Debug.LogWarning("FishingCont: " + e.Message);
                _currentCost = Decimal.MaxValue;
            }
        }
    }
}
