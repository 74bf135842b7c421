/*
 * A fishing tackle that copies its base and per-level stats from a template. It scales both
 * per-second and per-tap output by the Networking perk multiplier.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class FishNet : FishingTackleBase
    {
        public FishNet() { }
        public FishNet(FishingTackleBase toolInfo)
        {
            basefishPerTap = toolInfo.basefishPerTap;
            basefishPerSecond = toolInfo.basefishPerSecond;
            fishPerSecondChange = toolInfo.fishPerSecondChange;
            fishPerTapChange = toolInfo.fishPerTapChange;
        }
        public override void AddMultipliers()
        {
            _currentFishPerSecond *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Networking);
            _currentFishPerTap *= Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Networking);
            // Networking is applied first, so the base AddMultipliers works on values that are
            // already scaled.
            base.AddMultipliers();
        }
    }
}
