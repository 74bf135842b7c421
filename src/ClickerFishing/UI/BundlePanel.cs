/*
 * Shows a bundle offer for the product set in the inspector and buys it through the shop. Open
 * fills the texts from the shop configuration and the current fish income. It toggles the panel,
 * and any failure while building the texts logs the error and closes the panel again. The purchase
 * callback closes the panel only on success.
 */
using ClickerFishing.Audio;
using TMPro;
using UnityEngine;
using System;
using ClickerFishing.Shop;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class BundlePanel : MonoBehaviour, IPanel
    {
        public Shop.Shop.PurchaseType product;

        public TextMeshProUGUI title;
        public TextMeshProUGUI description;

        public TextMeshProUGUI rainDescription;

        public TextMeshProUGUI skipDescription;

        public TextMeshProUGUI goldFishDescription;

        public TextMeshProUGUI priceText;

        /// <summary>
        /// There is no active check here, so the close sound plays whenever this is called.
        /// </summary>
        public void Close()
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", AudioManager.AudioType.UI);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            if (UIManager.Instance.hud.ArePopupsOpen())
                UIManager.Instance.hud.ClosePopups();

            if (gameObject.activeInHierarchy)
            {
                Close();
                // Returning keeps the text setup from running on a panel that was just closed.
                return;
            }
            else if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);

                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            }

            try
            {
                BundleProduct bundle = Shop.Shop.shopConfig.GetBundleProduct(product);
                title.text = Language.Get("Starter_Bundle_Title");
                description.text = Language.Get("Starter_Bundle_Description");
                // Dividing by 60 twice turns the duration into hours; for example, 7200 gives 2.
                rainDescription.text = Language.GetWithParams("Starter_Bundle_Rain", new object[] { bundle.rainDuration / 60 / 60 });
                // The fish amount is the current fish per second times the bundle's boost
                // duration; for example, 50 per second for 600 gives 30000 before formatting.
                skipDescription.text = Language.GetWithParams("Starter_Bundle_Fish", new object[] { NumberFormatter.FormatNumber(Globals.Instance.GameManager.FishPerSecond * (decimal)bundle.boostDuration) });
                goldFishDescription.text = Language.GetWithParams("Starter_Bundle_Skip", new object[] { bundle.currencyAmount });
                priceText.text = Language.GetWithParams("Starter_Bundle_Button", new object[] { Globals.Instance.FrameworkBindings.InAppPurchase.GetProductPriceString(bundle.productId) });
			}
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Close();
                return;
            }
        }

        public void BuyButtonPressed()
        {
            // Callback runs when the shop finishes the purchase, and its flag reports success.
            Shop.Shop.PurchaseBundle(product, Callback);
        }

        public void Callback(bool value)
        {
            if (value)
                Close();
        }
    }
}
