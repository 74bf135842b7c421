/*
 * Shows the store price for one bowl purchase type and forwards presses to the owning BowlPanel.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using static ClickerFishing.Shop.Shop;

namespace ClickerFishing.UI
{
    public class BowlShopButton : MonoBehaviour
    {
        [SerializeField]
        private PurchaseType type;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private BowlPanel bowlPanel;

        private CurrencyProduct _product;

        /// <summary>
        /// Falls back to the nearest parent BowlPanel when none is assigned. The price string comes
        /// from the in-app purchase binding, using the product id configured for this type.
        /// </summary>
        private void Awake()
        {
            if (bowlPanel == null)
            {
                bowlPanel = GetComponentInParent<BowlPanel>();
            }

            _product = shopConfig.GetCurrencyProduct(type);
            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);
        }

        public void PurchasePressed()
        {
            bowlPanel.PurchasePressed(type);
        }
    }
}
