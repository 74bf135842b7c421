/*
 * Labels one time-skip shop button with its duration in hours, its gold fish price and the fish it
 * would earn, and passes presses on to the TimeSkipPanel. The product is looked up once in Awake
 * from the serialized boost type. OnEnable refreshes the duration and fish gain each time the
 * button is shown. Presses are ignored while a time skip is active. An ad-based skip goes ahead
 * only if a rewarded ad can be shown; otherwise the panel shows its loading icon.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class TimeSkipButton : MonoBehaviour
    {
        [SerializeField] private Shop.Shop.BoostType type;

        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private TextMeshProUGUI fishGainText;
        [SerializeField] private TextMeshProUGUI timeSkipText;
        [SerializeField] private TimeSkipPanel timeSkipPanel;

        private BoostProduct _product;

        private void Awake()
        {
            if (timeSkipPanel == null)
            {
                // Falls back to the panel found among the parents when none is assigned.
                timeSkipPanel = GetComponentInParent<TimeSkipPanel>();
            }

            _product = Shop.Shop.shopConfig.GetBoostProduct(type);
            // Duration is in seconds, as the fish-per-second product below shows. 7200 gives 2 and
            // the plural key; 3600 gives 1 and the singular key.
            string key = _product.duration / 60 / 60 > 1
                ? "Time_Skip_Time_Hours"
                : "Time_Skip_Time_Hour";
            timeSkipText.text = Language.GetWithParams(key, _product.duration / 60 / 60);
            // The price is set only here; duration and gain are set again in OnEnable.
            priceText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + _product.price;
        }

        private void OnEnable()
        {
            // Unity runs Awake before the first OnEnable, so _product is already loaded here.
            string key = _product.duration / 60 / 60 > 1
                ? "Time_Skip_Time_Hours"
                : "Time_Skip_Time_Hour";
            timeSkipText.text = Language.GetWithParams(key, _product.duration / 60 / 60);
            // Uses the fish-per-second rate at the moment the button is enabled: 50 per second
            // over 3600 s shows 180000, formatted.
            fishGainText.text = "<sprite=\"IconsUI\" name=\"fish02\">" +
                                NumberFormatter.FormatNumber(Globals.Instance.GameManager.FishPerSecond *
                                                             _product.duration);
        }

        public void PurchasePressed()
        {
            if (Shop.Shop.timeSkipActive) return;

            if (type == Shop.Shop.BoostType.TimeSkipAd)
            {
                if (Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    timeSkipPanel.BoostPurchasePressed(type);
                }
                else
                {
                    // No purchase is made in this case; the press only shows the panel's loading
                    // icon.
                    timeSkipPanel.ShowLoadingIcon(true);
                }
            }
            else
            {
                timeSkipPanel.BoostPurchasePressed(type);
            }
        }
    }
}
