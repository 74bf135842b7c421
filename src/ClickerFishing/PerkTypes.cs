/*
 * Defines the concrete perk types as subclasses of two shared bases, MultiplierPerkBase and
 * FinvestingPerkBase, both derived from PerkBase and both rendering the per-level effect into the
 * description text. Many perks override Upgrade to run base.Upgrade and then push the new state
 * into another game system through Globals.Instance: contraption updates for chosen tool types, a
 * perk price refresh, the rain event, slot stats, the ascension or lake multiplier, or an
 * investing track unlock. The three Finvesting perks also reapply their unlock flag in Load. Each
 * concrete perk has a constructor taking the UI.UpgradeButton it is shown on, and every GetEffect
 * override returns base.GetEffect unchanged.
 */
using System;

using UnityEngine;

using ClickerFishing.Systems;

namespace ClickerFishing
{
    /// <summary>
    /// Base for the investing perks; it formats the effect into the description and turns on the
    /// investing button once the perk has a level.
    /// </summary>
    [Serializable] public class FinvestingPerkBase: PerkBase
    {
        /// <summary>
        /// Fills the first format placeholder of base.FormattedDescription with the effect at the
        /// current level, treating level 0 as level 1 so a perk that has not been bought still
        /// shows one step of its effect.
        /// </summary>
        public override string FormattedDescription
        {
            get
            {
                // The absolute value makes a negative effectChange print as a positive amount;
                // e.g. effectChange 0.05 at level 3 gives 0.15.
                float parameter = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string suffix = string.Empty;
                // Any effectChange below 1, negative ones included, is shown as a percentage: the
                // 0.15 above becomes 15 and prints as "15%", while effectChange 2 at level 0
                // prints as "2" with no suffix.
                if (effectChange < 1)
                {
                    parameter *= 100;
                    suffix = "%";
                }
                // The "0.##" format keeps at most two decimals and drops trailing zeros, so 1.5
                // prints as "1.5" and 2.0 as "2".
                return string.Format(base.FormattedDescription, parameter.ToString("0.##") + suffix);
            }
        }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Checked after base.Upgrade, so it sees the level that call leaves behind; at level 0
            // the button is left as it was.
            if (_currentLevel > 0)
            {
                UI.UIManager.Instance.mainPanel.investingButton.Enable();
            }
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Perk whose upgrade refreshes the vacuum, amplifier and humidifier contraptions.
    /// </summary>
    [Serializable] public class FishOiledMachine: MultiplierPerkBase
    {
        public FishOiledMachine() : base() { }
        /// <summary>
        /// Runs the base parameterless constructor implicitly, then stores the button this perk is
        /// shown on; every other concrete perk below repeats this pattern.
        /// </summary>
        public FishOiledMachine(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Runs after base.Upgrade, so the contraption update sees the level and effect that
            // call leaves.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishVacuum,
                ToolBase.Tool.Amplifier,
                ToolBase.Tool.Humidifier
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Fishpocalypse: MultiplierPerkBase
    {
        public Fishpocalypse() : base() { }
        public Fishpocalypse(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            // Tested before base.Upgrade so it reads the level as it was before this call;
            // StartFishpocalypse runs only when the perk starts from level 0.
            if (_currentLevel == 0)
            {            
                Globals.Instance.Player.PerkManager.StartFishpocalypse();
            }
            base.Upgrade(payment);
            // Set after base.Upgrade so it uses the effect that call leaves in _currentEffect, and
            // it replaces the current value instead of multiplying into it; e.g. a base ascension
            // multiplier of 2 and an effect of 1.5 give 3.
            Globals.Instance.GameManager.CurrentAscensionMultiplier = Globals.Instance.Ascension.baseAscensionMultiplier * _currentEffect;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class FishyDeals: MultiplierPerkBase
    {
        public FishyDeals() : base() { }
        public FishyDeals(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Updates the hook, trap and net contraptions, the same three tools that OldTimer
            // updates.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishHook,
                ToolBase.Tool.FishTrap,
                ToolBase.Tool.FishNet
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class GoldDigger: MultiplierPerkBase
    {
        public GoldDigger() : base() { }
        public GoldDigger(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Harpoonery: MultiplierPerkBase
    {
        public Harpoonery() : base() { }
        public Harpoonery(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class HighRiskFinvesting: FinvestingPerkBase
    {
        public HighRiskFinvesting() : base() { }
        public HighRiskFinvesting(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Unlocks the high risk track in two places: the runtime flag on the player's
            // Investing, reached through Globals, and the track flag in CurrentGameData's
            // investing data, reached through Global. This runs on every upgrade, whatever the
            // payment argument.
            Globals.Instance.Player.Investing.highRiskUnlocked = true;

            Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked = true;
        }
        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            // Load sets only the runtime flag, and sets it whatever level the loaded data holds;
            // the track flag in CurrentGameData is not touched here.
            Globals.Instance.Player.Investing.highRiskUnlocked = true;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class HopelessChromantic: MultiplierPerkBase
    {
        public HopelessChromantic() : base() { }
        public HopelessChromantic(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class LowRiskFinvesting: FinvestingPerkBase
    {
        public LowRiskFinvesting() : base() { }
        public LowRiskFinvesting(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Same two-place unlock as HighRiskFinvesting, for the low risk track.
            Globals.Instance.Player.Investing.lowRiskUnlocked = true;

            Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked = true;
        }
        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            // As in HighRiskFinvesting, only the runtime flag is restored on load.
            Globals.Instance.Player.Investing.lowRiskUnlocked = true;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Lucky: MultiplierPerkBase
    {
        public Lucky() : base() { }
        public Lucky(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class MediumRiskFinvesting: FinvestingPerkBase
    {
        public MediumRiskFinvesting() : base() { }
        public MediumRiskFinvesting(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Same two-place unlock as HighRiskFinvesting, for the medium risk track.
            Globals.Instance.Player.Investing.mediumRiskUnlocked = true;

            Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked = true;
        }
        public override void Load(Data.PerkData data)
        {
            base.Load(data);
            Globals.Instance.Player.Investing.mediumRiskUnlocked = true;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    /// <summary>
    /// Base for most perks; its description formatting matches FinvestingPerkBase, and it adds no
    /// upgrade behaviour of its own.
    /// </summary>
    [Serializable] public class MultiplierPerkBase: PerkBase
    {
        public override string FormattedDescription
        {
            get
            {
                // Same rule as FinvestingPerkBase: effectChange 0.1 at level 2 prints "20%", while
                // effectChange 3 at level 2 prints "6".
                float parameter = Mathf.Abs(effectChange * Mathf.Max(_currentLevel, 1));
                string suffix = string.Empty;
                if (effectChange < 1)
                {
                    parameter *= 100;
                    suffix = "%";
                }
                return string.Format(base.FormattedDescription, parameter.ToString("0.##") + suffix);
            }
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Networking: MultiplierPerkBase
    {
        public Networking() : base() { }
        public Networking(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Only the net contraption is updated.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishNet
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class OldTimer: MultiplierPerkBase
    {
        public OldTimer() : base() { }
        public OldTimer(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishHook,
                ToolBase.Tool.FishTrap,
                ToolBase.Tool.FishNet
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Overclocking: MultiplierPerkBase
    {
        public Overclocking() : base() { }
        public Overclocking(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Only the amplifier contraption is updated.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.Amplifier
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class Perky: MultiplierPerkBase
    {
        public Perky() : base() { }
        public Perky(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Asks PerkManager to refresh perk prices after base.Upgrade, so the refresh runs with
            // this perk's new level.
            Globals.Instance.Player.PerkManager.RefreshPerkPrices();
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class RainHat: MultiplierPerkBase
    {
        public RainHat() : base() { }
        public RainHat(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Asks EventManager to update the Rain event once the new level is in place.
            Globals.Instance.EventManager.UpdateEvent(EventManager.EventName.Rain);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class RemoteControl: MultiplierPerkBase
    {
        public RemoteControl() : base() { }
        public RemoteControl(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class SardinePacking: MultiplierPerkBase
    {
        public SardinePacking() : base() { }
        public SardinePacking(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class SecondAutorod: MonoBehaviour
    {

    }

    [Serializable] public class SharkTank: MultiplierPerkBase
    {
        public SharkTank() : base() { }
        public SharkTank(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Updates the same three contraptions as FishOiledMachine.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishVacuum,
                ToolBase.Tool.Amplifier,
                ToolBase.Tool.Humidifier
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class SuctionScientist: MultiplierPerkBase
    {
        public SuctionScientist() : base() { }
        public SuctionScientist(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Only the vacuum contraption is updated.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishVacuum
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    public class Terraforming: MultiplierPerkBase
    {
        public Terraforming() : base() { }
        public Terraforming(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class TimeMachine: MultiplierPerkBase
    {
        public TimeMachine() : base() { }
        public TimeMachine(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class TopSpot: MultiplierPerkBase
    {
        public TopSpot() : base() { }
        public TopSpot(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Recomputes the lake multiplier as GridManager's currentLake times the new effect,
            // overwriting the previous value; e.g. currentLake 3 and an effect of 1.2 give 3.6.
            Globals.Instance.GameManager.CurrentLakeMultiplier = Globals.Instance.GridManager.currentLake * _currentEffect;
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class TouchTapping: MultiplierPerkBase
    {
        public TouchTapping() : base() { }
        public TouchTapping(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class WaterFiltering: MultiplierPerkBase
    {
        public WaterFiltering() : base() { }
        public WaterFiltering(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Has GridManager update the stats of shallow water slots after the upgrade.
            Globals.Instance.GridManager.UpdateSlotStats(GridManager.SlotType.ShallowWater);
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class WetnessScientist: MultiplierPerkBase
    {
        public WetnessScientist() : base() { }
        public WetnessScientist(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Only the humidifier contraption is updated.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.Humidifier
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }

    [Serializable] public class WigglierWorms: MultiplierPerkBase
    {
        public WigglierWorms() : base() { }
        public WigglierWorms(UI.UpgradeButton UIButton) { this.UIButton = UIButton; }
        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            // Only the hook contraption is updated.
            Globals.Instance.Player.ContraptionManager.UpdateContraptions
            (
                ToolBase.Tool.FishHook
            );
        }
        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
