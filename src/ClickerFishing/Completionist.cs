/*
 * Multiplier perk whose effect grows with the number of perks maxed out. The constructor
 * subscribes to the perk manager's maxed event. Each event and each upgrade recompute the effect
 * as effect plus level times effectChange times that count, then refresh the button.
 */
using System;
using UnityEngine;
using ClickerFishing.UI;
using ClickerFishing.Data;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    [Serializable]
    public class Completionist : MultiplierPerkBase
    {
        private int _completedPerks;

        public Completionist() { }

        public Completionist(UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
            // Only this constructor subscribes, so an instance built with the parameterless
            // constructor never counts maxed perks.
            Globals.Instance.Player.PerkManager.PerkMaxedEvent += AddCompletedPerk;
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);

            // Overwrites the value the base upgrade set. With effect 1, effectChange 0.1, level 2
            // and 3 maxed perks, the effect is 1 + 2 * 0.3 = 1.6.
            _currentEffect = effect + _currentLevel * (effectChange * _completedPerks);
            UIButton.UpdateButtonInfo();
        }

        public override void Load(PerkData data)
        {
            base.Load(data);
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }

        public void AddCompletedPerk()
        {
            _completedPerks += 1;
            _currentEffect = effect + _currentLevel * (effectChange * _completedPerks);
            UIButton.UpdateButtonInfo();
        }
    }
}
