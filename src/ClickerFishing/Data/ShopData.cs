/*
 * Serializable shop state: gold fish in the bowl, the bowl multiplier, and counts for three kinds
 * of purchase.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class ShopData
    {
        public int goldFishInBowl;
        public float bowlMultiplier;
        public int inAppPurchases;
        public int fishBowlPurchases;
        public int bypassTimerPurchases;
    }
}
