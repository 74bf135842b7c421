/*
 * A perk whose multiplier comes from MultiplierPerkBase. After each upgrade it asks the grid
 * manager to refresh deep-water slot stats, so the new level shows at once.
 */
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [System.Serializable]
    public class AbyssAdept : MultiplierPerkBase
    {
        public AbyssAdept() { }
        public AbyssAdept(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // This runs after base.Upgrade, so the refresh reads the raised level.
            Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.DeepWater);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
