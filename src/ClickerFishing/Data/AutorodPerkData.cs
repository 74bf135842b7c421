/*
 * Serializable record of one auto-tapping perk: base cost, cost multiplier and taps-per-second
 * settings, water requirement and lake multiplier, plus current cost, rate, level and unlock
 * state. currentCost is decimal, the rest float or int.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class AutorodPerkData
    {
        public string perkName;
        public string description;
        public PerkManager.PerkType type;
        public int baseCost;
        public float costMultiplier;
        public float tapsPerSecondIncreasePerUpgrade;
        public float tapsPerSecond;
        public float baseTapsPerSecond;
        public float waterRequirement;
        public float lakeMultiplier;
        public decimal currentCost;
        public float currentTapsPerSecond;
        public int currentLevel;
        public bool unlocked;
    }
}
