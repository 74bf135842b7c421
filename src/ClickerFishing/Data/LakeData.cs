/*
 * Serializable lake state: the counts of water slots and removable slots, the next water slot
 * price, the gold-slot timer and clearing flag, the highest counts and lake reached, and the saved
 * GridSlotData list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class LakeData
    {
        public int removableSlotsLeft;
        public int waterSlots;
        public decimal newWaterSlotPrice;
        public float goldSlotTimer;
        public int highestWaterSlotCount;
        public bool goldSlotClearing;
        public int highestLakeReached;
        public List<GridSlotData> gridSlotDatas;
    }
}
