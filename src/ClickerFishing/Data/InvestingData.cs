/*
 * Serializable state for three investment tracks at low, medium and high risk. Each track keeps an
 * invested flag, an unlocked flag and the same set of values: max return, initial and current
 * value as decimal, and max multiplier, fluctuation range and current multiplier as float. A
 * shared cycle timer and cycle length sit alongside the total investment amount.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class InvestingData
    {
        public bool lowRiskInvested;
        public bool mediumRiskInvested;
        public bool highRiskInvested;

        /// <summary>
        /// ResetData leaves these three flags alone, so a track that is unlocked stays unlocked
        /// after a reset.
        /// </summary>
        public bool lowRiskTrackUnlocked;
        public bool mediumRiskTrackUnlocked;
        public bool highRiskTrackUnlocked;

        public decimal totalInvestment;

        public float lowRiskMaxReturn;
        public decimal lowRiskInitialValue;
        public decimal lowRiskCurrentValue;
        public float lowRiskMaxMultiplier;
        public float lowRiskFluctuationRangeMin;
        public float lowRiskFluctuationRangeMax;
        public float lowRiskCurrentMultiplier;

        public float mediumRiskMaxReturn;
        public decimal mediumRiskInitialValue;
        public decimal mediumRiskCurrentValue;
        public float mediumRiskMaxMultiplier;
        public float mediumRiskFluctuationRangeMin;
        public float mediumRiskFluctuationRangeMax;
        public float mediumRiskCurrentMultiplier;

        public float highRiskMaxReturn;
        public decimal highRiskInitialValue;
        public decimal highRiskCurrentValue;
        public float highRiskMaxMultiplier;
        public float highRiskFluctuationRangeMin;
        public float highRiskFluctuationRangeMax;
        public float highRiskCurrentMultiplier;

        public float investmentCycleTimer;
        public float investmentCycleTime;

        /// <summary>
        /// Sets the invested flags to false and zeroes the total, every per-track value, multiplier
        /// and range, and both cycle fields, leaving only the unlocked flags as they were.
        /// </summary>
        public void ResetData()
        {
            lowRiskInvested = false;
            mediumRiskInvested = false;
            highRiskInvested = false;
            totalInvestment = 0;
            lowRiskMaxReturn = 0;
            lowRiskInitialValue = 0;
            lowRiskCurrentValue = 0;
            lowRiskMaxMultiplier = 0;
            lowRiskFluctuationRangeMin = 0;
            lowRiskFluctuationRangeMax = 0;
            lowRiskCurrentMultiplier = 0;
            mediumRiskMaxReturn = 0;
            mediumRiskInitialValue = 0;
            mediumRiskCurrentValue = 0;
            mediumRiskMaxMultiplier = 0;
            mediumRiskFluctuationRangeMin = 0;
            mediumRiskFluctuationRangeMax = 0;
            mediumRiskCurrentMultiplier = 0;
            highRiskMaxReturn = 0;
            highRiskInitialValue = 0;
            highRiskCurrentValue = 0;
            highRiskMaxMultiplier = 0;
            highRiskFluctuationRangeMin = 0;
            highRiskFluctuationRangeMax = 0;
            highRiskCurrentMultiplier = 0;
            investmentCycleTimer = 0;
            investmentCycleTime = 0;
        }
    }
}
