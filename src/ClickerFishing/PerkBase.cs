/*
 * Base for purchasable perks. It holds editor-set tuning fields plus runtime level, cost, effect
 * and unlocked state, and handles buying, pricing, loading and saving. Upgrade takes the cost from
 * collected fish, raises the level, recomputes the effect linearly and reprices through
 * RefreshPrice, which also refreshes the button. Load restores the level and unlocked state from
 * saved data and derives cost and effect with the same formulas. Save writes them back to the
 * matching entry. UIButton must be assigned before Upgrade, RefreshPrice or Load run.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using ClickerFishing.UI;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using Debug = UnityEngine.Debug;

namespace ClickerFishing
{
    [Serializable]
    public class PerkBase
    {
        public string name = "New Perk";
        public string description = "Missing Description!";
        public string nameKey;
        public string descriptionKey;
        public PerkType type;
        public Sprite icon;
        public int baseCost;
        public float costMultiplier;
        public float waterRequirement;
        public float lakeMultiplier;
        public float effect;
        public float effectChange;
        /// <summary>
        /// Assigned by the subclass constructors that take a button; RefreshPrice and Load call
        /// into it.
        /// </summary>
        public UpgradeButton UIButton;

        protected decimal _currentCost;
        protected int _currentLevel;
        protected float _currentEffect;
        protected bool _unlocked;
        
        public PerkBase() { }

        public decimal CurrentCost
        {
            get { return _currentCost; }
            set { _currentCost = value; }
        }

        public int CurrentLevel
        {
            get { return _currentLevel; }
        }

        public float CurrentEffect
        {
            get { return _currentEffect; }
            set { _currentEffect = value; }
        }

        public bool Unlocked
        {
            get { return _unlocked; }
        }

        /// <summary>
        /// Wraps the localized text in a style. The text's own {0} is then replaced by a styled
        /// {0}, so a subclass can run string.Format once more to insert its number.
        /// </summary>
        public virtual string FormattedDescription
        {
            get
            {
                string outputString = string.Empty;

                // Above level 1, FishSense switches to a second localized text instead of its
                // descriptionKey.
                if (type == PerkType.FishSense && _currentLevel > 1)
                {
                    outputString = string.Format("<style=\"PerkDescription\">{0}</style>", Language.Get("Perk_Fishsense_Descriptions_02"));
                }
                else
                {
                    outputString = string.Format("<style=\"PerkDescription\">{0}</style>", Language.Get(descriptionKey));
                }
                
                // Level 20 is the cap that paid upgrades enforce; at or above it the number gets
                // the max style.
                if (_currentLevel >= 20)
                {
                    outputString = string.Format(outputString, "<style=\"PerkPercentMax\">{0}</style>");
                }
                else
                {
                    outputString = string.Format(outputString, "<style=\"PerkPercent\">{0}</style>");
                }

                return outputString;
            }
        }

        /// <summary>
        /// Save matches saved entries to a perk by this value.
        /// </summary>
        public enum PerkType
        {
            Null,
            Autorod,
            WigglierWorms,
            RainHat,
            FishSense,
            Camouflage,
            FishyDeals,
            HopelessChromantic,
            Networking,
            Terraforming,
            GoldDigger,
            SuctionScientist,
            Perky,
            SecondAutorod,
            Overclocking,
            SharkTank,
            CertifiedRecycler,
            WetnessScientist,
            SardinePacking,
            RemoteControl,
            WaterFiltering,
            Lucky,
            LowRiskFinvesting,
            AbyssAdept,
            Harpoonery,
            ThirdAutorod,
            OldTimer,
            Completionist,
            MediumRiskFinvesting,
            FishOiledMachine,
            FishGauntlet,
            LiquidationExpert,
            TouchTapping,
            TopSpot,
            HighRiskFinvesting,
            TimeMachine,
            Fishpocalypse
        }

        public virtual void Upgrade(bool payment = true)
        {
            // A free upgrade skips both the cost check and the level cap of 20. A paid one needs
            // enough fish and a level below 20.
            if (!payment || (Globals.Instance.GameManager.GetFishCollected() >= _currentCost && _currentLevel < 20))
            {
                if (payment)
                {
                    Globals.Instance.GameManager.DecreaseFishCollected(_currentCost);
                }

                _unlocked = true;
                _currentLevel += 1;
                // Effect is linear in level: effect 1 with effectChange 0.1 at level 3 gives 1.3.
                _currentEffect = effect + (_currentLevel * effectChange);
                // Repricing after the level rises makes the stored cost the price of the next
                // level.
                RefreshPrice();

                Globals.Instance.FrameworkBindings.Analytics.PerkUpgrade(name, CurrentLevel, Global.Instance.CurrentGameData.landsTransformed);
            }
        }

        public void RefreshPrice()
        {
            // Cost is ceil(baseCost * costMultiplier^level * waterRequirement^lakeMultiplier *
            // Perky multiplier), computed in float and then converted to decimal. For example,
            // baseCost 100, costMultiplier 1.5, level 2, water term 1 and Perky 1 give 225.
            _currentCost = decimal.Ceiling(baseCost * (decimal)(UnityEngine.Mathf.Pow(costMultiplier, (float)_currentLevel) * UnityEngine.Mathf.Pow(waterRequirement, lakeMultiplier) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkType.Perky)));
            UIButton.UpdateButtonInfo();
        }

        public virtual float GetEffect()
        {
            return _currentEffect;
        }

        public virtual void Load(PerkData data)
        {
            _currentLevel = data.currentLevel;
            _unlocked = data.unlocked;

            // Same formula as RefreshPrice, applied to the loaded level.
            _currentCost = decimal.Ceiling(baseCost * (decimal)(UnityEngine.Mathf.Pow(costMultiplier, (float)_currentLevel) * UnityEngine.Mathf.Pow(waterRequirement, lakeMultiplier) * Globals.Instance.Player.PerkManager.GetMultiplier(PerkType.Perky)));
            _currentEffect = effect + (effectChange * _currentLevel);
            
            UIButton.UpdateButtonInfo();
        }

        public virtual void Save()
        {
            // Every entry with a matching type is updated; if no entry matches, nothing is
            // written.
            foreach (PerkData data in Global.Instance.CurrentGameData.playerData.perkDatas)
            {
                if (data.type == this.type)
                {
                    data.currentLevel = _currentLevel;
                    data.unlocked = _unlocked;
                }
            }
        }
    }
}
