/*
 * Serializable player state: four outfit colors stored as float arrays, plus the saved perk levels
 * and the perk button states.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class PlayerData
    {
        public float[] hatColor;
        public float[] moustacheColor;
        public float[] shirtColor;
        public float[] pantsColor;
        public List<PerkData> perkDatas;
        public List<PerkButtonData> perkButtonDatas;
    }
}
