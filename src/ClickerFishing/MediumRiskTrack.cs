/*
 * Medium-risk investment track that keeps its values in the save data's mediumRisk fields.
 * Initialize copies all six into the save data once the base has set up the track. UpdateTrack
 * copies back only the current value and multiplier after each base update. LoadData restores all
 * six from the save data.
 */
using ClickerFishing;
using UnityEngine;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class MediumRiskTrack : InvestmentTrack
    {
        /// <summary>
        /// The multiplier cap comes from the constructor argument and is set before Initialize
        /// runs.
        /// </summary>
        public MediumRiskTrack(float maxReturn)
        {
            maxMultiplier = maxReturn;
        }

        public override void Initialize(decimal initialValue)
        {
            // The base must run before the copy, or the save data would get the values from before
            // setup.
            base.Initialize(initialValue);

            // The argument itself is stored as the initial value.
            Global.Instance.CurrentGameData.investingData.mediumRiskInitialValue = initialValue;
            Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.mediumRiskFluctuationRangeMax = fluctuationRangeMax;
            Global.Instance.CurrentGameData.investingData.mediumRiskFluctuationRangeMin = fluctuationRangeMin;
            Global.Instance.CurrentGameData.investingData.mediumRiskMaxMultiplier = maxMultiplier;
            Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier = currentMultiplier;
        }

        public override void UpdateTrack()
        {
            base.UpdateTrack();

            Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier = currentMultiplier;
        }

        public override void LoadData()
        {
            // Loading the base first lets the saved values below overwrite whatever it put in
            // these six fields.
            base.LoadData();

            initialValue = Global.Instance.CurrentGameData.investingData.mediumRiskInitialValue;
            currentValue = Global.Instance.CurrentGameData.investingData.mediumRiskCurrentValue;
            fluctuationRangeMax = Global.Instance.CurrentGameData.investingData.mediumRiskFluctuationRangeMax;
            fluctuationRangeMin = Global.Instance.CurrentGameData.investingData.mediumRiskFluctuationRangeMin;
            maxMultiplier = Global.Instance.CurrentGameData.investingData.mediumRiskMaxMultiplier;
            currentMultiplier = Global.Instance.CurrentGameData.investingData.mediumRiskCurrentMultiplier;
        }
    }
}
