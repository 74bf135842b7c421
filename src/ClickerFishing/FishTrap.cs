/*
 * A fishing tackle built from a template's base and per-level stats. Its per-second and per-tap
 * output are scaled by the Camouflage perk multiplier before the base multipliers run.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class FishTrap : FishingTackleBase
    {
        public FishTrap() { }
        public FishTrap(FishingTackleBase toolInfo)
        {
            basefishPerTap = toolInfo.basefishPerTap;
            basefishPerSecond = toolInfo.basefishPerSecond;
            fishPerSecondChange = toolInfo.fishPerSecondChange;
            fishPerTapChange = toolInfo.fishPerTapChange;
        }
        public override void UpdateStats()
        {
            base.UpdateStats();
        }
        public override void AddMultipliers()
        {
            // Example: 2 fish per second with a Camouflage multiplier of 1.5 becomes 3 before
            // base.AddMultipliers. Camouflage.Upgrade passes FishTrap to UpdateContraptions.
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Camouflage);
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Camouflage);
            base.AddMultipliers();
        }
    }
}
