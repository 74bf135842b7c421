/*
 * Editor asset holding the list of perk definitions, created from the Create menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    [Serializable]
    [CreateAssetMenu(fileName = "PerkList", menuName = "Create/Perk List", order = 7)]
    public class PerkList : ScriptableObject
    {
        public List<PerkBase> perkList;
    }
}
