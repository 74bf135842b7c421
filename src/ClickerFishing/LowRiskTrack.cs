/*
 * Low-risk investment track that mirrors its values into the save data's lowRisk fields.
 * Initialize writes all six after the base sets up the track. UpdateTrack writes back only the
 * value and multiplier, the two fields it refreshes after each base update. LoadData reads all six
 * back to restore a saved track.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class LowRiskTrack : InvestmentTrack
    {
        /// <summary>
        /// The cap on the multiplier is fixed per track when it is constructed.
        /// </summary>
        public LowRiskTrack(float maxReturn)
        {
            maxMultiplier = maxReturn;
        }

        public override void Initialize(decimal initialValue)
        {
            // The base runs first, so the current value, ranges and multipliers saved below are
            // the ones it just set.
            base.Initialize(initialValue);

            // The initial value saved here is the argument passed in, not a field read back from
            // the track.
            Global.Instance.CurrentGameData.investingData.lowRiskInitialValue = initialValue;
            Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.lowRiskFluctuationRangeMax = fluctuationRangeMax;
            Global.Instance.CurrentGameData.investingData.lowRiskFluctuationRangeMin = fluctuationRangeMin;
            Global.Instance.CurrentGameData.investingData.lowRiskMaxMultiplier = maxMultiplier;
            Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier = currentMultiplier;
        }

        public override void UpdateTrack()
        {
            base.UpdateTrack();

            Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier = currentMultiplier;
        }

        public override void LoadData()
        {
            // The base loads first, so the saved fields read afterwards replace anything it
            // assigned to these six.
            base.LoadData();

            initialValue = Global.Instance.CurrentGameData.investingData.lowRiskInitialValue;
            currentValue = Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue;
            fluctuationRangeMax = Global.Instance.CurrentGameData.investingData.lowRiskFluctuationRangeMax;
            fluctuationRangeMin = Global.Instance.CurrentGameData.investingData.lowRiskFluctuationRangeMin;
            maxMultiplier = Global.Instance.CurrentGameData.investingData.lowRiskMaxMultiplier;
            currentMultiplier = Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier;
        }

    }
}
