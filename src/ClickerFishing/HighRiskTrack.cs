/*
 * Keeps a high-risk investment track in step with the game's saved investing data: after each base
 * Initialize or UpdateTrack call it copies the track's fields into the high-risk save slots, and
 * LoadData reads the same slots back. Initialize writes all six fields, UpdateTrack only the value
 * and multiplier.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing
{
    public class HighRiskTrack : InvestmentTrack
    {
        public HighRiskTrack(float maxReturn)
        {
            // The cap reaches the save data only once Initialize runs, and LoadData replaces it
            // with the saved value.
            this.maxMultiplier = maxReturn;
        }

        public override void Initialize(decimal initialValue)
        {
            // Runs first so the copies below capture whatever the base setup assigned.
            base.Initialize(initialValue);

            Global.Instance.CurrentGameData.investingData.highRiskInitialValue = initialValue;
            Global.Instance.CurrentGameData.investingData.highRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.highRiskFluctuationRangeMax = fluctuationRangeMax;
            Global.Instance.CurrentGameData.investingData.highRiskFluctuationRangeMin = fluctuationRangeMin;
            Global.Instance.CurrentGameData.investingData.highRiskMaxMultiplier = maxMultiplier;
            Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier = currentMultiplier;
        }

        public override void UpdateTrack()
        {
            base.UpdateTrack();

            Global.Instance.CurrentGameData.investingData.highRiskCurrentValue = currentValue;
            Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier = currentMultiplier;
        }

        public override void LoadData()
        {
            // The saved values below are assigned after the base load, so they take precedence for
            // these fields.
            base.LoadData();

            initialValue = Global.Instance.CurrentGameData.investingData.highRiskInitialValue;
            currentValue = Global.Instance.CurrentGameData.investingData.highRiskCurrentValue;
            fluctuationRangeMax = Global.Instance.CurrentGameData.investingData.highRiskFluctuationRangeMax;
            fluctuationRangeMin = Global.Instance.CurrentGameData.investingData.highRiskFluctuationRangeMin;
            maxMultiplier = Global.Instance.CurrentGameData.investingData.highRiskMaxMultiplier;
            currentMultiplier = Global.Instance.CurrentGameData.investingData.highRiskCurrentMultiplier;
        }
    }
}
