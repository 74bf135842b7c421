/*
 * Fills one goldfish-pack entry of the shop with its localized title, store price and currency
 * amount, and hands presses to the ShopPanel. Price and amount are set once in Awake. The title is
 * set in Awake and again whenever the button is re-enabled.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ShopButton : MonoBehaviour
    {
        public Shop.Shop.PurchaseType type;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI amountText;
        public ShopPanel shopPanel;

        private CurrencyProduct _product;

        /// <summary>
        /// Falls back to the nearest parent ShopPanel when none is assigned. The amount gets an x
        /// prefix, so a product of 500 shows "x500".
        /// </summary>
        private void Awake()
        {
            if(shopPanel == null)
            {
                shopPanel = GetComponentInParent<ShopPanel>();
            }

            _product = Shop.Shop.shopConfig.GetCurrencyProduct(type); 
            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);
            amountText.text ="x" + _product.currencyAmount.ToString();

            // Set the title text to "Goldfish Pack"
            switch (type)
            {
                case Shop.Shop.PurchaseType.Tier1:
                    titleText.text = Language.Get("Goldfish_Pack_01");
                    break;
                case Shop.Shop.PurchaseType.Tier2:
                    titleText.text = Language.Get("Goldfish_Pack_02");
                    break;
                case Shop.Shop.PurchaseType.Tier3:
                    titleText.text = Language.Get("Goldfish_Pack_03");
                    break;
                case Shop.Shop.PurchaseType.Tier4:
                    titleText.text = Language.Get("Goldfish_Pack_04");
                    break;
            }
        }

        /// <summary>
        /// Repeating the lookup here lets a language change take effect the next time the button is
        /// shown. On first activation Unity runs Awake and then OnEnable, so the title is set
        /// twice. Types other than Tier1 to Tier4 leave the title untouched.
        /// </summary>
        private void OnEnable()
        {
            // Set the title text to "Goldfish Pack"
            switch (type)
            {
                case Shop.Shop.PurchaseType.Tier1:
                    titleText.text = Language.Get("Goldfish_Pack_01");
                    break;
                case Shop.Shop.PurchaseType.Tier2:
                    titleText.text = Language.Get("Goldfish_Pack_02");
                    break;
                case Shop.Shop.PurchaseType.Tier3:
                    titleText.text = Language.Get("Goldfish_Pack_03");
                    break;
                case Shop.Shop.PurchaseType.Tier4:
                    titleText.text = Language.Get("Goldfish_Pack_04");
                    break;
            }
        }

        public void PurchasePressed()
        {
            shopPanel.PurchasePressed(type);
        }
    }
}
