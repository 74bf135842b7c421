/*
 * Multiplier perk whose effect scales with how many distinct tool types the player owns. The
 * constructor subscribes UpdateToolCount to the grid manager's slot placement event, so each
 * placement rescans the player's tool list and stores the count. Upgrade reuses the stored count
 * rather than rescanning. Both compute the effect as effect plus level times effectChange times
 * the count.
 */
using ClickerFishing.Systems;
using ClickerFishing.Data;
using ClickerFishing.UI;
using System;
using System.Collections.Generic;

namespace ClickerFishing
{
    [Serializable]
    public class FishGauntlet : MultiplierPerkBase
    {
        private int _uniqueToolCount;

        public FishGauntlet() { }

        public FishGauntlet(UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
            // Only instances built through this constructor receive the event; others keep a count
            // of 0.
            Globals.Instance.GridManager.ContraptionPlaceInSlotEvent += UpdateToolCount;
        }

        public void UpdateToolCount()
        {
            List<ToolBase> playerTools = Globals.Instance.Player.ContraptionManager.playerTools;

            int uniqueToolCount = 0;

            // One flag per tool type, so several tools of the same type count once, and a type
            // outside this chain adds nothing.
            bool fishHookFound = false;
            bool fishTrapFound = false;
            bool fishNetFound = false;
            bool fishVacuumFound = false;
            bool amplifierFound = false;
            bool humidifierFound = false;

            foreach (ToolBase playerTool in playerTools)
            {
                if (playerTool.toolType == ToolBase.Tool.FishHook)
                {
                    fishHookFound = true;
                }
                else if (playerTool.toolType == ToolBase.Tool.FishTrap)
                {
                    fishTrapFound = true;
                }
                else if (playerTool.toolType == ToolBase.Tool.FishNet)
                {
                    fishNetFound = true;
                }
                else if (playerTool.toolType == ToolBase.Tool.FishVacuum)
                {
                    fishVacuumFound = true;
                }
                else if (playerTool.toolType == ToolBase.Tool.Amplifier)
                {
                    amplifierFound = true;
                }
                else if (playerTool.toolType == ToolBase.Tool.Humidifier)
                {
                    humidifierFound = true;
                }
            }

            if (fishHookFound)
            {
                uniqueToolCount++;
            }

            if (fishTrapFound)
            {
                uniqueToolCount++;
            }

            if (fishNetFound)
            {
                uniqueToolCount++;
            }

            if (fishVacuumFound)
            {
                uniqueToolCount++;
            }

            if (amplifierFound)
            {
                uniqueToolCount++;
            }

            if (humidifierFound)
            {
                uniqueToolCount++;
            }

            // The count ranges from 0 to 6, one for each flag that was set.
            _uniqueToolCount = uniqueToolCount;
            // With effect 1, effectChange 0.05, level 4 and three distinct types, the effect is 1
            // + 4 * 0.15 = 1.6.
            _currentEffect = effect + _currentLevel * (effectChange * _uniqueToolCount);
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Replaces the base effect using the count from the last scan; before any placement
            // the count is 0, which leaves just effect.
            _currentEffect = effect + _currentLevel * (effectChange * _uniqueToolCount);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
