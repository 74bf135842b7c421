/*
 * Serializable saved state of one perk button: its name, perk type, and unlocked and visible
 * flags.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class PerkButtonData
    {
        public string name;
        public PerkBase.PerkType type;
        public bool unlocked;
        public bool visible;
    }
}
