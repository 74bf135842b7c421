/*
 * A multiplier perk whose upgrade also asks the contraption manager to update fish traps. FishTrap
 * scales its output by this perk's multiplier.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class Camouflage : MultiplierPerkBase
    {
        public Camouflage() { }
        public Camouflage(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // This runs after base.Upgrade, so traps are updated with the new level.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions(new ToolBase.Tool[] { ToolBase.Tool.FishTrap });
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
