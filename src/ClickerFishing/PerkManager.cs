/*
 * Builds and manages the player's perks. Each entry of the perk list becomes a concrete perk
 * object bound to its upgrade button, gets a record in the current save data, and is restored from
 * an existing save if there is one. Other code reads perk strength through GetMultiplier, buys
 * perks through UpgradePerk, and wipes them on ascension through AscensionReset, which rebuilds
 * them the same way. Autorod is a perk that adds fish on a timer: once bought, or loaded with a
 * level above zero, it registers itself with the player. Its AutomaticTaps coroutine then pays out
 * whole fish each second and carries fractions forward between ticks.
 */
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    public class PerkManager : MonoBehaviour
    {
        public enum PerkCategory { Null, General, Tapping, Events, Discount }

        public enum PerkType { Null, Multiplier, Autorod }

        public delegate void AutorodPurchased();
        /// <summary>
        /// Raised by UpgradePerk only for the Autorod type, after the upgrade has been saved.
        /// </summary>
        public event AutorodPurchased AutorodPurchasedEvent;

        public delegate void InvestingPurchased(float cycleTime);
        public event InvestingPurchased InvestingPurchasedEvent;

        public delegate void PerkMaxed();
        /// <summary>
        /// Raised by UpgradePerk after every upgrade that leaves a perk at level 20 or more.
        /// </summary>
        public event PerkMaxed PerkMaxedEvent;

        public PerkList perkList;
        public List<UpgradeButton> perkButtons;

        public float combinedFishPerSecond;
        public List<PerkBase> playerPerks;
        [SerializeField] private FishpocalypseEffect _fishpocalypseEffect = null;


        private bool _perkReadyToBuy;


        /// <summary>
        /// Buttons are gathered first, inactive ones included, because CreateNewPerk binds each
        /// perk to the button with the same perk type. Saved state is applied only after every perk
        /// exists.
        /// </summary>
        public void Initialize()
        {
            UpgradeButton[] buttons = UIManager.Instance.upgradePanel.GetComponentsInChildren<UpgradeButton>(true);

            for (int i = 0; i < buttons.Length; i++)
            {
                perkButtons.Add(buttons[i]);
            }


            InitializePerks();
            if (Systems.Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                LoadPerks();
            }
            
        }

        private void InitializePerks()
        {
            if(playerPerks.Count > 0)
            {
                playerPerks.Clear();
            }

            // The list is rebuilt from scratch, so perk objects from an earlier build are no
            // longer reachable through playerPerks.
            playerPerks = new List<PerkBase>();

            foreach (PerkBase p in perkList.perkList)
            {
                playerPerks.Add(CreateNewPerk(p.type));
            }
        }

        /// <summary>
        /// Upgrades with payment, raises PerkMaxedEvent if the new level is 20 or more, then saves
        /// the perk. For the Autorod type only, it also raises AutorodPurchasedEvent.
        /// </summary>
        public void UpgradePerk(PerkBase perk)
        {
            perk.Upgrade(true);
            if (perk.CurrentLevel >= 20 && PerkMaxedEvent != null)
            {
                PerkMaxedEvent.Invoke();
            }
            perk.Save();
            if (perk.type == PerkBase.PerkType.Autorod && AutorodPurchasedEvent != null)
            {
                AutorodPurchasedEvent();
            }
        }

        private PerkBase CreateNewPerk(PerkBase.PerkType type)
        {
            PerkBase newPerk = null;
            UpgradeButton newUI = null;

            // Each perk type is expected to have a matching button; if several match, the last one
            // wins.
            foreach (UpgradeButton b in perkButtons)
            {
                if (b.perkType == type) { newUI = b; }
            }

            switch (type)
            {
                // All three autorod types share the Autorod class and differ only in the template
                // data copied below.
                case PerkBase.PerkType.Autorod:
                case PerkBase.PerkType.SecondAutorod:
                case PerkBase.PerkType.ThirdAutorod:
                    newPerk = new Autorod(newUI);
                    break;

                case PerkBase.PerkType.WigglierWorms:
                    newPerk = new WigglierWorms(newUI);
                    break;

                case PerkBase.PerkType.RainHat:
                    newPerk = new RainHat(newUI);
                    break;

                case PerkBase.PerkType.FishSense:
                    newPerk = new FishSense(newUI);
                    break;

                case PerkBase.PerkType.Camouflage:
                    newPerk = new Camouflage(newUI);
                    break;

                case PerkBase.PerkType.FishyDeals:
                    newPerk = new FishyDeals(newUI);
                    break;

                case PerkBase.PerkType.HopelessChromantic:
                    newPerk = new HopelessChromantic(newUI);
                    break;

                case PerkBase.PerkType.Networking:
                    newPerk = new Networking(newUI);
                    break;

                case PerkBase.PerkType.Terraforming:
                    newPerk = new Terraforming(newUI);
                    break;

                case PerkBase.PerkType.GoldDigger:
                    newPerk = new GoldDigger(newUI);
                    break;

                case PerkBase.PerkType.SuctionScientist:
                    newPerk = new SuctionScientist(newUI);
                    break;

                case PerkBase.PerkType.Perky:
                    newPerk = new Perky(newUI);
                    break;

                case PerkBase.PerkType.Overclocking:
                    newPerk = new Overclocking(newUI);
                    break;

                case PerkBase.PerkType.SharkTank:
                    newPerk = new SharkTank(newUI);
                    break;

                case PerkBase.PerkType.CertifiedRecycler:
                    newPerk = new CertifiedRecycler(newUI);
                    break;

                case PerkBase.PerkType.WetnessScientist:
                    newPerk = new WetnessScientist(newUI);
                    break;

                case PerkBase.PerkType.SardinePacking:
                    newPerk = new SardinePacking(newUI);
                    break;

                case PerkBase.PerkType.RemoteControl:
                    newPerk = new RemoteControl(newUI);
                    break;

                case PerkBase.PerkType.WaterFiltering:
                    newPerk = new WaterFiltering(newUI);
                    break;

                case PerkBase.PerkType.Lucky:
                    newPerk = new Lucky(newUI);
                    break;

                case PerkBase.PerkType.LowRiskFinvesting:
                    newPerk = new LowRiskFinvesting(newUI);
                    break;

                case PerkBase.PerkType.AbyssAdept:
                    newPerk = new AbyssAdept(newUI);
                    break;

                case PerkBase.PerkType.Harpoonery:
                    newPerk = new Harpoonery(newUI);
                    break;

                case PerkBase.PerkType.OldTimer:
                    newPerk = new OldTimer(newUI);
                    break;

                case PerkBase.PerkType.Completionist:
                    newPerk = new Completionist(newUI);
                    break;

                case PerkBase.PerkType.MediumRiskFinvesting:
                    newPerk = new MediumRiskFinvesting(newUI);
                    break;

                case PerkBase.PerkType.FishOiledMachine:
                    newPerk = new FishOiledMachine(newUI);
                    break;

                case PerkBase.PerkType.FishGauntlet:
                    newPerk = new FishGauntlet(newUI);
                    break;

                case PerkBase.PerkType.LiquidationExpert:
                    newPerk = new LiquidationExpert(newUI);
                    break;

                case PerkBase.PerkType.TouchTapping:
                    newPerk = new TouchTapping(newUI);
                    break;

                case PerkBase.PerkType.TopSpot:
                    newPerk = new TopSpot(newUI);
                    break;

                case PerkBase.PerkType.HighRiskFinvesting:
                    newPerk = new HighRiskFinvesting(newUI);
                    break;

                case PerkBase.PerkType.TimeMachine:
                    newPerk = new TimeMachine(newUI);
                    break;

                case PerkBase.PerkType.Fishpocalypse:
                    newPerk = new Fishpocalypse(newUI);
                    break;
            }

            // The template from perkList supplies the static data, and its effect also becomes the
            // starting CurrentEffect.
            PerkBase nextPerk = GetPerkInfo(type);
            newPerk.type = type;
            newPerk.name = nextPerk.name;
            newPerk.nameKey = nextPerk.nameKey;
            newPerk.description = nextPerk.description;
            newPerk.descriptionKey = nextPerk.descriptionKey;
            newPerk.icon = nextPerk.icon;
            newPerk.baseCost = nextPerk.baseCost;
            newPerk.costMultiplier = nextPerk.costMultiplier;
            newPerk.waterRequirement = nextPerk.waterRequirement;
            newPerk.lakeMultiplier = nextPerk.lakeMultiplier;
            newPerk.effect = nextPerk.effect;
            newPerk.effectChange = nextPerk.effectChange;

            newPerk.CurrentEffect = nextPerk.effect;
            // Starting price is ceil(baseCost * costMultiplier^level *
            // waterRequirement^lakeMultiplier). Example: baseCost 50, costMultiplier 2, level 0,
            // waterRequirement 3 and lakeMultiplier 1 give 50 * 1 * 3 = 150.
            newPerk.CurrentCost = Decimal.Ceiling(newPerk.baseCost * (decimal)(Mathf.Pow(newPerk.costMultiplier, newPerk.CurrentLevel) * Mathf.Pow(newPerk.waterRequirement, newPerk.lakeMultiplier)));
            newPerk.UIButton.Initialize(newPerk);
            // Adds a save record for this type if the save data has none yet.
            SavePerk(newPerk);
            return newPerk;
        }

        /// <summary>
        /// Adds a PerkData with the perk's level and unlock flag only when no record of the same
        /// type exists. An existing record is left as it is, so saved progress is never overwritten
        /// here.
        /// </summary>
        private void SavePerk(PerkBase perk)
        {
            List<PerkData> saveList = Global.Instance.CurrentGameData.playerData.perkDatas;
            bool perkFound = true;

            foreach (PerkData save in saveList)
            {
                if (save.type == perk.type)
                {
                    perkFound = false;
                }
            }

            if (perkFound)
            {
                PerkData newPerkData = new PerkData()
                {
                    type = perk.type,
                    currentLevel = perk.CurrentLevel,
                    unlocked = perk.Unlocked
                };

                saveList.Add(newPerkData);
            }
        }

        /// <summary>
        /// Applies the first save record matching each perk's type. It then refreshes prices and
        /// the Completionist count, so both reflect the loaded levels.
        /// </summary>
        public void LoadPerks()
        {
            List<PerkData> saveList = Global.Instance.CurrentGameData.playerData.perkDatas;

            foreach (PerkBase p in playerPerks)
            {
                foreach (PerkData save in saveList)
                {
                    if (p.type == save.type)
                    {
                        p.Load(save);
                        break;
                    }
                }
            }
            RefreshPerkPrices();
            RefreshCompletionist();
        }

        /// <summary>
        /// Finds the FishGauntlet perk and has it recount tools; does nothing if the list has no
        /// such perk.
        /// </summary>
        public void RefreshFishGauntlet()
        {
            FishGauntlet perk = null;
            foreach (PerkBase p in playerPerks)
            {
                if (p.type == PerkBase.PerkType.FishGauntlet)
                {
                    perk = p as FishGauntlet;
                    perk.UpdateToolCount();
                    break;
                }
            }
        }

        /// <summary>
        /// Calls AddCompletedPerk once on the Completionist perk for each perk at level 20 or more,
        /// Completionist itself included. A Completionist perk must be present in playerPerks.
        /// </summary>
        private void RefreshCompletionist()
        {
            Completionist perk = null;
            foreach (PerkBase p in playerPerks)
            {
                if (p.type == PerkBase.PerkType.Completionist)
                {
                    perk = p as Completionist;
                    break;
                }
            }

            foreach (PerkBase p in playerPerks)
            {
                if (p.CurrentLevel >= 20)
                {
                    perk.AddCompletedPerk();
                }
            }
        }

        public void RefreshPerkPrices()
        {
            foreach (PerkBase p in playerPerks)
            {
                p.RefreshPrice();
            }
        }

        /// <summary>
        /// Returns the GetEffect value of the first perk of that type. Returns 0 when no such perk
        /// exists, which zeroes any product it is multiplied into.
        /// </summary>
        public float GetMultiplier(PerkBase.PerkType type)
        {
            foreach (PerkBase p in playerPerks)
            {
                if (p.type == type)
                {
                    return p.GetEffect();
                }
            }

            return 0;
        }

        /// <summary>
        /// Save records are cleared before InitializePerks, so SavePerk writes fresh records for
        /// the rebuilt perks instead of keeping the old levels.
        /// </summary>
        public void AscensionReset(bool hardReset = false)
        {
            UIManager.Instance.mainPanel.investingButton.Disable();
            Global.Instance.CurrentGameData.playerData.perkDatas.Clear();
            UIManager.Instance.upgradePanel.ResetPerkButtons(hardReset);
            StopFishpocalypse();

            InitializePerks();
            Globals.Instance.Player.ShowAutorodSprite(false);
            Globals.Instance.Player.Investing.Reset();
        }

        public void UpdatePerkPrices()
        {
            UIManager.Instance.upgradePanel.UpdateButtonInfo();
        }

        /// <summary>
        /// Sums GetFishPerSecond over the player's registered autorods; the result is 0 when none
        /// are registered.
        /// </summary>
        public decimal GetAutorodFPS()
        {
            decimal fps = 0;
          
            foreach (Autorod p in Globals.Instance.Player.Autorods)
            {
                fps += p.GetFishPerSecond();
            }

            return fps;
        }

        /// <summary>
        /// Returns the perk list's template for a type, or null with a warning.
        /// </summary>
        public PerkBase GetPerkInfo(PerkBase.PerkType type)
        {
            foreach (PerkBase p in perkList.perkList)
            {
                if (p.type == type) { return p; }
            }
            Debug.LogWarning("PerkManager: Perk of type: " + type + " could not be found.");
            return null;
        }

        /// <summary>
        /// Starts and stops the serialized Fishpocalypse effect component.
        /// </summary>
        public void StartFishpocalypse()
        {
            _fishpocalypseEffect.StartEffect(false);
        }

        public void StopFishpocalypse()
        {
            _fishpocalypseEffect.StopEffect();
        }
    }

    /// <summary>
    /// Perk that adds fish automatically; the same class serves all three autorod types.
    /// </summary>
    [System.Serializable]
    public class Autorod : PerkBase
    {

        private Player _player;
        private float _fishSurplus = 0;
        /// <summary>
        /// Makes Upgrade register the autorod with the player only once. Load clears this flag when
        /// a saved level already exists.
        /// </summary>
        private bool _firstUpgrade = true;

        public Autorod() { }
        public Autorod(UpgradeButton UIButton)
        {
            this.UIButton = UIButton;
            _player = Globals.Instance.Player;
        }

        public override string FormattedDescription
        {
            get
            {
                string formattedDescription = base.FormattedDescription;
                // A level-0 autorod shows the level-1 value. Example: effectChange 0.5 shows 0.5
                // at level 0 or 1 and 1.5 at level 3. The format drops trailing zeros, so 2 shows
                // as "2".
                float fps = effectChange * Mathf.Max(_currentLevel, 1);
                
                formattedDescription = string.Format(formattedDescription, fps.ToString("0.##"));
                return formattedDescription;
            }
        }

        public override void Upgrade(bool payment = true)
        {
            base.Upgrade(payment);
            if (_firstUpgrade)
            {
                _player.AddAutorod(this);
                Globals.Instance.Player.ShowAutorodSprite(true);
                _firstUpgrade = false;
            }
        }

        /// <summary>
        /// Loops forever once started as a coroutine, paying out once per second.
        /// </summary>
        public IEnumerator AutomaticTaps() //Any PerkDependent things for tapping should also be accounted for here.
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                Globals.Instance.GameManager.AddFish(CalculateFishToGain());
            }
        }

        public decimal GetFishPerSecond()
        {
            // Leaves out the idle and TimeMachine multipliers that real payouts use, and rounds
            // down.
            decimal amount = (decimal)_currentEffect * Globals.Instance.GameManager.FishPerTap;
            amount = Decimal.Floor(amount);
            return amount;
        }

        private decimal CalculateFishToGain()
        {
            decimal amount = 0;
            try
            {
                // Payout is FishPerTap times the idle multiplier, the TimeMachine multiplier and
                // this perk's effect. A TimeMachine multiplier of 0 makes the payout 0.
                amount = Globals.Instance.GameManager.FishPerTap * (decimal)Globals.Instance.GameManager.CurrentIdleFishMultiplier * (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.TimeMachine) * (decimal)_currentEffect;

                // Fractions are banked in _fishSurplus: a payout under 1 is banked whole, while a
                // larger one banks only its fractional part.
                if (amount < 1)
                {
                    _fishSurplus += (float)amount;
                }
                else
                {
                    decimal temp = Decimal.Floor(amount);
                    _fishSurplus += (float)amount - (float)temp;
                }

                // Whole fish in the bank are paid out: they replace an amount under 1 or are added
                // to a larger one. Example: at 0.4 per tick, the bank holds 0.4 then 0.8 and pays
                // 0 twice; the third tick banks 1.2, pays 1 and keeps 0.2. At 2.7 per tick, the
                // first tick pays 2 and banks 0.7; the second banks 1.4 and pays floor(3.7) = 3.
                if (_fishSurplus >= 1 && amount < 1)
                {
                    float fishSurplus = Mathf.Floor(_fishSurplus);
                    amount = (decimal)fishSurplus;
                    _fishSurplus -= fishSurplus;
                }
                else if (_fishSurplus >= 1)
                {
                    float fishSurplus = Mathf.Floor(_fishSurplus);
                    amount += (decimal)fishSurplus;
                    _fishSurplus -= fishSurplus;
                }
            }
            catch (OverflowException e)
            {
                // A payout too large for decimal returns Decimal.MaxValue instead of throwing.
                Debug.LogWarning("Autorod: " + e.Message);
                return Decimal.MaxValue;
            }
            return Decimal.Floor(amount);
        }

        public override void Load(PerkData data)
        {
            base.Load(data);
            // A saved level above zero registers the autorod right away. Clearing _firstUpgrade
            // stops the next Upgrade from registering it again.
            if (_currentLevel > 0)
            {
                _player.AddAutorod(this);
                Globals.Instance.Player.ShowAutorodSprite(true);
                _firstUpgrade = false;
            }
        }

        public override float GetEffect()
        {
            return base.GetEffect();
        }
    }
}
