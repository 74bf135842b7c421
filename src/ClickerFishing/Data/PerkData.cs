/*
 * Serializable saved level and unlock state for one perk type.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class PerkData
    {
        public PerkBase.PerkType type;
        public int currentLevel;
        public bool unlocked;
    }
}
