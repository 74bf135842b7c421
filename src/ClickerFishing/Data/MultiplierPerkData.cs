/*
 * Serializable record of one multiplier perk and its target name. It holds base and per-upgrade
 * cost and multiplier settings, water requirement and lake multiplier, plus current cost,
 * multiplier, level and unlock state. currentCost is decimal.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class MultiplierPerkData
    {
        public string perkName;
        public string description;
        public PerkManager.PerkType type;
        public string targetName;
        public int baseCost;
        public float costMultiplier;       
        public float baseMultiplier;         
        public float multiplierIncreasePerUpgrade;
        public float waterRequirement;
        public float lakeMultiplier;
        public decimal currentCost;
        public float currentMultiplier;
        public bool unlocked;
        public int currentLevel;
    }
}
