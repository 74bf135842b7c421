/*
 * Runs fish investing. Invest stakes a third of the collected fish on each unlocked risk track,
 * builds one InvestmentTrack per track and starts a repeating cycle timer. Update counts the timer
 * down while any track exists; on each expiry every track draws a new value and the total is
 * saved. Withdraw pays every track's current value back as fish and clears them. State is mirrored
 * into Global.Instance.CurrentGameData.investingData, so Awake can rebuild tracks through
 * LoadInvestingData and OnEnable can advance them by whole cycles for time spent away.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing
{
    public class Investing : MonoBehaviour
    {
        public long investment;

        public LowRiskTrack lowRiskTrack;
        public MediumRiskTrack mediumRiskTrack;
        public HighRiskTrack highRiskTrack;

        /// <summary>
        /// Cycle length in seconds before perks; the LiquidationExpert multiplier is subtracted
        /// from it.
        /// </summary>
        public float baseCycleDuration = 60;
        [SerializeField] GraphicTimer _graphicTimer;
        /// <summary>
        /// Seconds left in the current cycle; RunCycleTimer counts it down and copies it into the
        /// save data every frame.
        /// </summary>
        [SerializeField] float nextCycleTimer;

        /// <summary>
        /// Fish taken by the last Invest across all tracks, used as the base for GetTotalChange.
        /// </summary>
        decimal initialInvestment;

        public bool lowRiskUnlocked;
        public bool mediumRiskUnlocked;
        public bool highRiskUnlocked;

        /// <summary>
        /// Perk-adjusted cycle length, set by Invest, UpdateCycleDuration or loading. It is also
        /// the divisor for offline time in OnEnable.
        /// </summary>
        [SerializeField] float currentCycleDuration;

        /// <summary>
        /// Tracks of the running investment, added in low, medium, high order; empty when nothing
        /// is invested.
        /// </summary>
        List<InvestmentTrack> investmentTracks;

        bool _invested;
        public bool Invested { get => _invested; set => _invested = value; }
        public float CycleTimer { get => nextCycleTimer; }

        #region Unity Functions
        /// <summary>
        /// The list is created before loading because LoadInvestingData adds tracks to it. Without
        /// a save, only the panel is refreshed.
        /// </summary>
        private void Awake()
        {
            investmentTracks = new List<InvestmentTrack>();
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                LoadInvestingData();
            }
            else
                UIManager.Instance.investingPanel.UpdateValues();
        }

        /// <summary>
        /// Unity calls OnEnable after Awake on the same object, so tracks restored by
        /// LoadInvestingData already exist when cycles are skipped here.
        /// </summary>
        private void OnEnable()
        {
            // Offline time is counted in whole cycles of the saved cycle length. For example, 150
            // seconds away with 60-second cycles gives 2 cycles and the remaining 30 seconds are
            // dropped.
            if (_invested == true)
                SkipCycles(Mathf.FloorToInt(TimePassedChecker.GetTimePassedInSeconds() / currentCycleDuration));
        }

        private void Update()
        {
            // The timer runs whenever any track reference is set, which happens after Invest or
            // after loading a saved investment.
            if (lowRiskTrack != null || mediumRiskTrack != null || highRiskTrack != null)
            {
                RunCycleTimer();
            }
        }
        #endregion

        #region Investing Functions
        /// <summary>
        /// Every unlocked track gets the same stake, one third of the fish collected. Example: 900
        /// fish with low and medium unlocked stakes 300 on each, removes 600 and leaves 300.
        /// </summary>
        public void Invest()
        {
            // Example: a base of 60 and a LiquidationExpert multiplier of 10 give 50-second
            // cycles.
            currentCycleDuration = baseCycleDuration - Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LiquidationExpert);
            Global.Instance.CurrentGameData.investingData.investmentCycleTime = currentCycleDuration;

            // Each investment uses 33% of total fish collected to make the investment
            decimal newInvestment = Globals.Instance.GameManager.GetFishCollected() / 3;

            // Running sum of the stakes actually placed. Only unlocked tracks add to it, and this
            // sum is what leaves the fish count.
            decimal overflowChecker = 0;

            // Reset timer
            nextCycleTimer = currentCycleDuration;
            _graphicTimer.Initialize(currentCycleDuration, false);
            UIManager.Instance.mainPanel.investingButton.StartTimer(currentCycleDuration);

            if (lowRiskUnlocked == true)
            {
                lowRiskTrack = new LowRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LowRiskFinvesting));
                lowRiskTrack.Initialize(newInvestment);
                overflowChecker += newInvestment;
                investmentTracks.Add(lowRiskTrack);
                Global.Instance.CurrentGameData.investingData.lowRiskInvested = true;
            }

            if (mediumRiskUnlocked == true)
            {
                mediumRiskTrack = new MediumRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MediumRiskFinvesting));
                mediumRiskTrack.Initialize(newInvestment);
                overflowChecker += newInvestment;
                investmentTracks.Add(mediumRiskTrack);
                Global.Instance.CurrentGameData.investingData.mediumRiskInvested = true;
            }

            if (highRiskUnlocked == true)
            {
                highRiskTrack = new HighRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HighRiskFinvesting));
                highRiskTrack.Initialize(newInvestment);
                overflowChecker += newInvestment;
                investmentTracks.Add(highRiskTrack);
                Global.Instance.CurrentGameData.investingData.highRiskInvested = true;
            }

            // Fish are removed once, after all tracks exist, using the summed stake.
            Globals.Instance.GameManager.DecreaseFishCollected(overflowChecker);

            initialInvestment = overflowChecker;
            _invested = true;
            // The graph is scaled by each track's MaxMultiplier, with 0 for tracks not created.
            UIManager.Instance.investingPanel.InitializeGraph(GetMaxValues());
            UIManager.Instance.investingPanel.UpdateValues();
            Global.Instance.CurrentGameData.investingData.totalInvestment = initialInvestment;
        }

        /// <summary>
        /// Each track's current value is added back as fish. Clearing the three references
        /// afterwards makes Update stop running the timer.
        /// </summary>
        public void Withdraw()
        {
            foreach(InvestmentTrack i in investmentTracks)
            {
                Globals.Instance.GameManager.AddFish(i.GetCurrentValue());
            }
            investmentTracks.Clear();
            lowRiskTrack = null;
            mediumRiskTrack = null;
            highRiskTrack = null;
            _invested = false;
            _graphicTimer.Reset();
            Global.Instance.CurrentGameData.investingData.ResetData();
            UIManager.Instance.investingPanel.UpdateValues();
            UIManager.Instance.mainPanel.investingButton.HideTimer();
        }

        /// <summary>
        /// At expiry every track draws a new value and the timer restarts at currentCycleDuration.
        /// Any time below zero is dropped rather than carried into the next cycle. The saved
        /// investment becomes the new total.
        /// </summary>
        void RunCycleTimer()
        {
			nextCycleTimer -= Time.deltaTime;
            Global.Instance.CurrentGameData.investingData.investmentCycleTimer = nextCycleTimer;
			_graphicTimer.UpdateTimerUIElementsDecreasing(nextCycleTimer);

            if (nextCycleTimer <= 0)
            {
                foreach (InvestmentTrack i in investmentTracks)
                {
                    i.UpdateTrack();

                    nextCycleTimer = currentCycleDuration;
                    _graphicTimer.Initialize(currentCycleDuration, false);
                    Global.Instance.CurrentGameData.investment = GetTotalValue();
                }
                UIManager.Instance.investingPanel.UpdateValues();
			}
		}

        /// <summary>
        /// Applies cyclesToSkip track updates back to back without touching the timer. A zero or
        /// negative count only rewrites the saved total.
        /// </summary>
        public void SkipCycles(int cyclesToSkip)
        {      
            for (int i = 0; i < cyclesToSkip; i++)
            {
                foreach (InvestmentTrack inv in investmentTracks)
                {
                   inv.UpdateTrack();
                }
                UIManager.Instance.investingPanel.UpdateValues();
            }
            Global.Instance.CurrentGameData.investment = GetTotalValue();
        }

        /// <summary>
        /// Restores unlock flags, cycle length and remaining timer from the save. It then makes a
        /// fresh track for each saved invested flag and lets LoadData restore that track's values.
        /// </summary>
        public void LoadInvestingData()
        {
            initialInvestment = Global.Instance.CurrentGameData.investingData.totalInvestment;
            lowRiskUnlocked = Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked;
            mediumRiskUnlocked = Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked;
            highRiskUnlocked = Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked;
            currentCycleDuration = Global.Instance.CurrentGameData.investingData.investmentCycleTime;
            // Example: 40 seconds left at save and 25 seconds offline leave 15. If more than 40
            // seconds passed, the timer goes negative and the first Update ends the cycle at once.
            nextCycleTimer = Global.Instance.CurrentGameData.investingData.investmentCycleTimer - TimePassedChecker.GetTimePassedInSeconds();

            // ENABLE INVESTING BUTTON
            if (lowRiskUnlocked == true || mediumRiskUnlocked == true || highRiskUnlocked == true)
            {
                UIManager.Instance.mainPanel.investingButton.Enable();
            }

            // IF AN INVESTMENT WAS MADE, LOAD THE INVESTMENTS
            if (Global.Instance.CurrentGameData.investingData.lowRiskInvested || Global.Instance.CurrentGameData.investingData.mediumRiskInvested || Global.Instance.CurrentGameData.investingData.highRiskInvested)
            {
                // Enable investing button timer
                UIManager.Instance.mainPanel.investingButton.Enable(currentCycleDuration);

                // Set here, before OnEnable runs, so the offline cycle skip in OnEnable applies to
                // the loaded tracks.
                _invested = true;

                if (Global.Instance.CurrentGameData.investingData.lowRiskInvested == true)
                {
                    lowRiskTrack = new LowRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LowRiskFinvesting));
                    investmentTracks.Add(lowRiskTrack);
                }
                if (Global.Instance.CurrentGameData.investingData.mediumRiskInvested == true)
                {
                    mediumRiskTrack = new MediumRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.MediumRiskFinvesting));
                    investmentTracks.Add(mediumRiskTrack);
                }
                if (Global.Instance.CurrentGameData.investingData.highRiskInvested == true)
                {
                    highRiskTrack = new HighRiskTrack(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HighRiskFinvesting));
                    investmentTracks.Add(highRiskTrack);
                }

                foreach(InvestmentTrack i in investmentTracks)
                {
                    i.LoadData();
                }
                UIManager.Instance.investingPanel.InitializeGraph(GetMaxValues());
                UIManager.Instance.investingPanel.UpdateValues();
            }
            // OTHERWISE JUST UPDATE THE UI AS SHOWING EVERYTHING AT 0
            else
                UIManager.Instance.investingPanel.UpdateValues();
        }

        /// <summary>
        /// Clears only the unlock flags, both in memory and in the save; any running investment and
        /// its tracks are left alone.
        /// </summary>
        public void Reset()
        {
            // reset unlockables (currently just investments)
            lowRiskUnlocked = false;
            Global.Instance.CurrentGameData.investingData.lowRiskTrackUnlocked = false;
            mediumRiskUnlocked = false;
            Global.Instance.CurrentGameData.investingData.mediumRiskTrackUnlocked = false;
            highRiskUnlocked = false;
            Global.Instance.CurrentGameData.investingData.highRiskTrackUnlocked = false;
        }

        /// <summary>
        /// Sums every track's current value. If the decimal sum overflows, the total becomes
        /// decimal.MaxValue instead of throwing.
        /// </summary>
        public decimal GetTotalValue()
        {
            decimal value = 0;
            try
            {
                foreach (InvestmentTrack pos in investmentTracks)
                {
                    value += pos.GetCurrentValue();
                }
            }
            catch (System.OverflowException e)
            {
                Debug.Log("Investing: " + e.Message);
                value = decimal.MaxValue;
            }
           
            return value;
        }

        /// <summary>
        /// Percent change of the total against the summed stake. Example: 600 invested and now
        /// worth 750 gives (750/600 − 1) × 100 = 25. It returns 0 when either value is 0.
        /// </summary>
        public float GetTotalChange()
        {
            float t = 0;
            decimal currentValue = GetTotalValue();
            if (currentValue != 0 && initialInvestment != 0)
            {
                try
                {
                    t = (float)((currentValue / initialInvestment - 1) * 100);
                }
                catch (System.DivideByZeroException e)
                {
                    t = 0;
                    Debug.LogError(e.Message);
                }
            }
            else
                t = 0;
            return t;
        }

        #region Investment related perks
        /// <summary>
        /// Applies the current perk level to future cycles only; the running nextCycleTimer keeps
        /// its remaining time.
        /// </summary>
        public void UpdateCycleDuration()
        {
            currentCycleDuration = baseCycleDuration - Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.LiquidationExpert);

            //UPDATE SAVE
            Global.Instance.CurrentGameData.investingData.investmentCycleTime = currentCycleDuration;
        }
        #endregion

        #region Getters
        /// <summary>
        /// Max multipliers in low, medium, high order, with 0 for tracks not created.
        /// </summary>
        public float[] GetMaxValues()
        {
            return new float[] { lowRiskTrack != null ? lowRiskTrack.MaxMultiplier : 0, mediumRiskTrack != null ? mediumRiskTrack.MaxMultiplier : 0, highRiskTrack != null ? highRiskTrack.MaxMultiplier : 0 };
        }
        #endregion
        #endregion
    }
}
