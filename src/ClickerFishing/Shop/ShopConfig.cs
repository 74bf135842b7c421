/*
 * Asset that lists the shop's currency, boost and bundle products, edited in the inspector and
 * created from the Create/ShopConfig menu. Each lookup scans its list in order and returns the
 * first entry whose type matches, or null if none does, so with duplicate types the earlier entry
 * wins. Currency and bundle products carry a store productId for Shop's purchase flow. Boost
 * products carry a gold fish price and a duration in seconds instead.
 */
using System.Collections.Generic;
using UnityEngine;


namespace ClickerFishing.Shop
{
    [CreateAssetMenu(fileName = "ShopConfig", menuName = "Create/ShopConfig", order = 4)]
    public class ShopConfig : ScriptableObject
    {
        [SerializeField] private List<CurrencyProduct> currencyProducts;
        [SerializeField] private List<BoostProduct> boostProducts;
        [SerializeField] private List<BundleProduct> bundleProducts;

        public CurrencyProduct GetCurrencyProduct(Shop.PurchaseType type)
        {
            for (int i = 0; i < currencyProducts.Count; i++)
            {
                if (currencyProducts[i].type == type) return currencyProducts[i];
            }

            return null;
        }

        public BoostProduct GetBoostProduct(Shop.BoostType type)
        {
            for (int i = 0; i < boostProducts.Count; i++)
            {
                if (boostProducts[i].type == type) return boostProducts[i];
            }

            return null;
        }

        public BundleProduct GetBundleProduct(Shop.PurchaseType type)
        {
            for (int i = 0; i < bundleProducts.Count; i++)
            {
                if (bundleProducts[i].type == type) return bundleProducts[i];
            }

            return null;
        }
    }

    public abstract class ShopProduct
    {
    }

    public abstract class IAPShopProduct : ShopProduct
    {
        /// <summary>
        /// Store identifier passed to the purchase binding and used to fetch the price string.
        /// </summary>
        public string productId;
        public ClickerFishing.Shop.Shop.PurchaseType type;
    }

    [System.Serializable]
    public class CurrencyProduct : IAPShopProduct
    {
        public int currencyAmount;
    }

    [System.Serializable]
    public class BoostProduct : ShopProduct
    {
        public string name;
        public ClickerFishing.Shop.Shop.BoostType type;
        public int duration;
        public int price;

        /// <summary>
        /// Builds the time skip granted by a starter bundle; only duration is copied, so type stays
        /// Null and price stays 0.
        /// </summary>
        public BoostProduct(BundleProduct bundle)
        {
            this.duration = bundle.boostDuration;
        }

        public BoostProduct()
        {

        }
    }

    [System.Serializable]
    public class BundleProduct : IAPShopProduct
    {
        public string name;
        public int boostDuration;
        public int rainDuration;
        public int currencyAmount;
    }
}
