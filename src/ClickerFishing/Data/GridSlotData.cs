/*
 * Serializable state of one lake grid cell: slot type and name, x and y indices, clearing and
 * breaking flags, whirlpool flag, and a contraption's ToolData.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class GridSlotData
    {
        public GridManager.SlotType type;
        public string slotTypeName;
        public int xIndex;
        public int yIndex;
        public bool setToClear;
        public bool readyToBreak;
        public bool hasContraption;
        public ToolData toolData;
        public bool hasWhirlpool;

    }
}
