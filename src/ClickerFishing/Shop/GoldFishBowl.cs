/*
 * Shows the gold fish bowl offer: how many gold fish sit in the bowl, the tier art and glow that
 * count reaches, the bonus percent, the multiplied total and the store price. Awake looks up the
 * bowl product in the shop config and loads the bowl count and multiplier into the static Shop
 * properties, either from the save or as starting values. OnEnable then redraws everything through
 * UpdateInfo. The buy button hands the purchase to Shop, which credits the bowl when the store
 * reports success, and the panel redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Systems;
using ClickerFishing.UI;


namespace ClickerFishing.Shop
{
    public class GoldFishBowl : MonoBehaviour
    {
        /// <summary>
        /// Minimum bowl counts for Tier2, Tier3 and Tier4; UpdateInfo tests them from
        /// tier3threshold down and takes the first one met.
        /// </summary>
        public int tier1threshold;
        public int tier2threshold;
        public int tier3threshold;

        /// <summary>
        /// Colour values written into TextMeshPro colour tags around the count and the bonus
        /// percent.
        /// </summary>
        public string whiteColor;
        public string greenColor;

        public TextMeshProUGUI titleText;
        public TextMeshProUGUI subTitleText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI goldFishMultiplierText;
        public TextMeshProUGUI totalGoldFishText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI buyButtonText;
        public Button purchaseButton;
        public GameObject tier1sprite;
        public GameObject tier2sprite;
        public GameObject tier3sprite;
        public GameObject tier4sprite;

        public GameObject tier0Glow;
        public GameObject tier1Glow;
        public GameObject tier2Glow;
        public GameObject tier3Glow;

        /// <summary>
        /// Tier picked by the most recent UpdateInfo call.
        /// </summary>
        private GoldBowlTier _tier;
        private CurrencyProduct _product;
        
        public enum GoldBowlTier
        {
            Null = -1,
            Tier0 = 0,
            Tier1 = 1,
            Tier2 = 2,
            Tier3 = 3,
            Tier4 = 4
        }
        
        /// <summary>
        /// Unity calls Awake before OnEnable, so the product and bowl values are in place before
        /// the first UpdateInfo reads them.
        /// </summary>
        private void Awake()
        {
            _product = Shop.shopConfig.GetCurrencyProduct(Shop.PurchaseType.FishBowl);
            LoadData();
        }

        private void OnEnable()
        {
            UpdateInfo();
        }

        /// <summary>
        /// Picks the tier from the count, highest first: Tier N turns on sprites 1 to N and only
        /// glow N-1, and Tier0 turns everything off. For example, a count at or above
        /// tier2threshold but below tier3threshold gives Tier3, sprites 1 to 3 and tier2Glow. Every
        /// object is set on or off in each branch, so nothing is left over from an earlier tier.
        /// </summary>
        private void UpdateInfo()
        {
            if (Shop.GoldFishInBowl >= tier3threshold)
            {
                _tier = GoldBowlTier.Tier4;

                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(true);
                tier4sprite.SetActive(true);

                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(true);
            }
            else if (Shop.GoldFishInBowl >= tier2threshold)
            {
                _tier = GoldBowlTier.Tier3;

                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(true);
                tier4sprite.SetActive(false);

                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(true);
                tier3Glow.SetActive(false);
            }
            else if (Shop.GoldFishInBowl >= tier1threshold)
            {
                _tier = GoldBowlTier.Tier2;

                tier1sprite.SetActive(true);
                tier2sprite.SetActive(true);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);

                tier0Glow.SetActive(false);
                tier1Glow.SetActive(true);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }
            else if (Shop.GoldFishInBowl > 0)
            {
                _tier = GoldBowlTier.Tier1;

                tier1sprite.SetActive(true);
                tier2sprite.SetActive(false);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);

                tier0Glow.SetActive(true);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }
            else
            {
                _tier = GoldBowlTier.Tier0;

                tier1sprite.SetActive(false);
                tier2sprite.SetActive(false);
                tier3sprite.SetActive(false);
                tier4sprite.SetActive(false);

                tier0Glow.SetActive(false);
                tier1Glow.SetActive(false);
                tier2Glow.SetActive(false);
                tier3Glow.SetActive(false);
            }

            UpdateButtonInteractable();

            goldFishMultiplierText.text = "+" + ((Shop.GoldFishBowlMultiplier - 1) * 100).ToString("N0") + "%";
            // Shows the raw count, then the bonus percent: a multiplier of 1.3 gives (1.3 - 1) *
            // 100 = 30, and N0 formats it as 30 with no decimals.
            goldFishMultiplierText.text = $"<color={whiteColor}>{Shop.GoldFishInBowl.ToString()} + <color={greenColor}>{((Shop.GoldFishBowlMultiplier - 1) * 100).ToString("N0")}%";
            // Multiplied total, rounded to the nearest whole fish: 20 at 1.3 gives 26.
            totalGoldFishText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + Mathf.RoundToInt(Shop.GoldFishInBowl * Shop.GoldFishBowlMultiplier);
            // Store price string for the bowl product found in Awake.
            priceText.text = Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(_product.productId);
            
            titleText.text = Language.Get("Fishbowl_Title");
            subTitleText.text = Language.Get("Fishbowl_Sub_Title");
            descriptionText.text = Language.Get("Fishbowl_Extra_Description");
            buyButtonText.text = Language.Get("Fishbowl_Button");
        }

        /// <summary>
        /// Only starts the store purchase; Shop credits the bowl when the purchase-finished event
        /// reports success, so this redraw can still show the values from before the purchase.
        /// </summary>
        public void OnPurchasePressed()
        {
            Shop.PurchaseGoldFishBowl();
            UpdateInfo();
        }


        public void LoadData() //Arbitrary data that is either stored in the save file or the initial value.
        {
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
            {
                // The multiplier is set before the count so the HUD total computed in the count
                // setter uses the loaded multiplier.
                Shop.GoldFishBowlMultiplier = Global.Instance.CurrentGameData.shopData.bowlMultiplier;
                Shop.GoldFishInBowl = Global.Instance.CurrentGameData.shopData.goldFishInBowl;
            }
            else //No save file
            {
                Shop.GoldFishInBowl = 20;
                Shop.GoldFishBowlMultiplier = 1.1f;
            }

            // Applies after either branch: a saved count below 20 or a multiplier below 1.1 resets
            // both to the starting 20 and 1.1.
            if (Shop.GoldFishInBowl < 20 || Shop.GoldFishBowlMultiplier < 1.1f)
            {
                Shop.GoldFishInBowl = 20;
                Shop.GoldFishBowlMultiplier = 1.1f;
            }
        }

        /// <summary>
        /// Enables the button for a positive count and disables it otherwise, writing only when the
        /// state would change.
        /// </summary>
        private void UpdateButtonInteractable()
        {
            if (Shop.GoldFishInBowl < 1 && purchaseButton.interactable == true)
            {
                purchaseButton.interactable = false;
            }
            else if (Shop.GoldFishInBowl > 0 && purchaseButton.interactable == false)
            {
                purchaseButton.interactable = true;
            }
        }
    }
}
