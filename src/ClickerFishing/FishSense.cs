/*
 * Perk whose description shows its total change: effectChange times the level, with a minimum
 * level of 1, as an absolute value. When effectChange is below 1 the value is shown as a percent.
 */
using System;
using UnityEngine;
using ClickerFishing.UI;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [Serializable]
    public class FishSense : PerkBase
    {
        public float chancePerTap;
        public float secondsPerProc;
        public float secondsPerProcIncrease;

        public FishSense() { }

        public FishSense(UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override string FormattedDescription
        {
            get
            {
                float totalEffect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string descPostfix = string.Empty;

                // Compares the signed value, so any negative effectChange also takes the percent
                // branch. For example, effectChange 0.05 at level 3 gives 0.15, shown as 15%.
                if(effectChange < 1f)
                {
                    totalEffect = totalEffect * 100;
                    descPostfix = "%";
                }

                // The number fills the styled placeholder that the base description leaves open.
                return string.Format(base.FormattedDescription, totalEffect.ToString("0.##") + descPostfix);
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
