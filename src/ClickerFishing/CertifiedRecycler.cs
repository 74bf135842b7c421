/*
 * A multiplier perk with no extra behaviour. Its constructor links the upgrade button, and
 * GetEffect passes the base value through unchanged.
 */
using UnityEngine;

namespace ClickerFishing
{
    [System.Serializable]
    public class CertifiedRecycler : MultiplierPerkBase
    {
        public CertifiedRecycler() { }
        public CertifiedRecycler(UI.UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
