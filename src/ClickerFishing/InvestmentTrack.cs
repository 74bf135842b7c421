/*
 * Holds one investment's stake and current value. The value is the stake times a random multiplier
 * that compounds each cycle and is capped at a maximum; maxMultiplier must be set before
 * Initialize derives the range from it.
 */
using UnityEngine;

namespace ClickerFishing
{
    public class InvestmentTrack
    {
        protected decimal initialValue;
        protected decimal currentValue;
        public float valueTracker = 1;

        protected float maxMultiplier;
        protected float fluctuationRangeMin;
        protected float fluctuationRangeMax;
        protected float currentMultiplier;

        #region Getters/Setters
        public float MaxMultiplier { get => maxMultiplier; set => maxMultiplier = value; }
        public float MinMultiplier { get => fluctuationRangeMin; set => fluctuationRangeMin = value; }
        #endregion

        #region Investment Track Functions
        public virtual void Initialize(decimal initialValue)
        {
            // Set initial values for track
            this.initialValue = initialValue;

            currentValue = initialValue;
            currentMultiplier = 1f;

            // The loss side is half the gain side. Example: maxMultiplier 1.5 gives a range of
            // 0.75 to 1.5.
            fluctuationRangeMin = 1 - ((maxMultiplier - 1) / 2);
            fluctuationRangeMax = 1 + (maxMultiplier - 1);
        }

        public virtual void UpdateTrack()
        {
            // The new draw multiplies the previous multiplier and is capped at the range maximum,
            // but nothing stops it shrinking toward zero.
            currentMultiplier = Mathf.Min(fluctuationRangeMax, (Random.Range(fluctuationRangeMin, fluctuationRangeMax) * currentMultiplier));
            try
            {
                currentValue = initialValue * (decimal)currentMultiplier;
            }
            catch (System.OverflowException e)
            {
                Debug.Log("InvestmentTrack: " + e.Message);
                currentValue = decimal.MaxValue;
            }

        }

        public virtual void LoadData() { }
        #endregion

        #region Getters
        public decimal GetCurrentValue()
        {
            return currentValue;
        }

        /// <summary>
        /// Percent change against the stake. A zero stake throws DivideByZeroException, which is
        /// caught and gives 0.
        /// </summary>
        public float GetCurrentChange()
        {
            float t = 0;
            try
            {
                t = (float)((currentValue / initialValue - 1) * 100);
            }
            catch (System.DivideByZeroException e)
            {
                Debug.LogError(e.Message);
                t = 0;
            }
            return t;
        }
        #endregion
    }
}
