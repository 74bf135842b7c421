/*
 * Shop button for one boost type. Awake finds the parent panel if none is assigned, looks up the
 * product and fills in the description and price. OnEnable refreshes the description, and a press
 * forwards the type to the panel.
 */
using UnityEngine;
using ClickerFishing.Shop;
using TMPro;

namespace ClickerFishing.UI
{
    public class BoostShopButton : MonoBehaviour
    {
        [SerializeField] private Shop.Shop.BoostType type;
        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private BoostShopPanel boostShopPanel;

        private BoostProduct _product;

        private void Awake()
        {
            if (boostShopPanel==null)
            {
                boostShopPanel = GetComponentInParent<BoostShopPanel>();
            }
            _product = Shop.Shop.shopConfig.GetBoostProduct(type);
            // Duration is in seconds. A week or more (604800) shows whole weeks, so 1209600 gives
            // 2. Shorter durations show whole hours by integer division: 7200 gives the plural key
            // with 2, 5400 the singular key with 1, and anything under 3600 the singular key with
            // 0.
            if ((float)_product.duration / 60 / 60 / 24 / 7 >= 1)
            {
                description.text = Language.GetWithParams("Rain_Time_Week", _product.duration / 60 / 60 / 24 / 7);
            }
            else
            {
                string languageID = _product.duration / 60 / 60 > 1 ? "Rain_Time_Hours" : "Rain_Time_Hour";
                description.text = Language.GetWithParams(languageID, _product.duration / 60 / 60);
            }
            priceText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _product.price;
        }

        private void OnEnable()
        {
            _product = Shop.Shop.shopConfig.GetBoostProduct(type);
            if ((float)_product.duration / 60 / 60 / 24 / 7 >= 1)
            {
                description.text = Language.GetWithParams("Rain_Time_Week", _product.duration / 60 / 60 / 24 / 7);
            }
            else
            {
                string languageID = _product.duration / 60 / 60 > 1 ? "Rain_Time_Hours" : "Rain_Time_Hour";
                description.text = Language.GetWithParams(languageID, _product.duration / 60 / 60);
            }
        }

        public void PurchasePressed()
        {
            boostShopPanel.BoostPurchasePressed(type);
        }
    }
}
