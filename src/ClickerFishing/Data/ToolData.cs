/*
 * Serializable state of a tool in a grid slot: type, names, level, last upgrade cost, current cost
 * and contraption direction. It also keeps a second level and last-cost pair prefixed old.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class ToolData
    {
        public ToolBase.Tool toolType;
        public string toolName;
        public int currentLevel;
        public decimal lastUpgradeCost;
        public ContraptionBase.Direction direction;
        public string contraptionName;
        public string statIconName;
        public decimal currentCost;
        public int oldCurrentLevel;
        public decimal oldLastUpgradeCost;
    }
}
