/*
 * ScriptableObject asset holding the configured contraption and fishing tackle lists as serialized
 * data.
 */
using ClickerFishing;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    [System.Serializable]
    public class ToolList : ScriptableObject
    {

        public List<ContraptionBase> contraptionList;
        public List<FishingTackleBase> fishingTackleList;
    }
}
