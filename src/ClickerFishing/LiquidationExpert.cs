/*
 * Perk whose description shows the absolute total change, effectChange times the level with a
 * minimum of 1. The value is shown as a percent when the magnitude of effectChange is below 1.
 */
using System;
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing
{
    [Serializable]
    public class LiquidationExpert : PerkBase
    {
        public float timeDecrease;
        public float timeDecreaseIncrease;

        public LiquidationExpert() { }

        public LiquidationExpert(UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }

        public override string FormattedDescription
        {
            get
            {
                float totalEffect = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string descPostfix = string.Empty;

                // Compares magnitudes. An effectChange of -0.1 at level 1 shows as 10%, while -2
                // shows as a plain 2.
                if(Mathf.Abs(effectChange) < 1f)
                {
                    totalEffect = totalEffect * 100;
                    descPostfix = "%";
                }

                return string.Format(base.FormattedDescription, totalEffect.ToString("0.##") + descPostfix);
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
