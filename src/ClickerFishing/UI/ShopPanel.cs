/*
 * Shows the goldfish shop, but only once the in-app purchase framework is initialized. Opening
 * also asks the ad system for a rewarded video if none is ready, and closing clears the static
 * Shop.isShopOpen flag. Purchases go straight to Shop.PurchaseGoldFish.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using ClickerFishing.Shop;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ShopPanel : MonoBehaviour, IPanel
    {
        public TextMeshProUGUI amountText;

        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            Shop.Shop.isShopOpen = false;
            gameObject.SetActive(false);
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose",
                AudioManager.AudioType.UI);
        }

        public void OnEnable()
        {
            // Plays this panel's own AudioSource each time it is enabled.
            Globals.Instance.AudioManager.PlayAudio(GetComponent<AudioSource>(), false);
        }

        public void Open()
        {
            // Without an initialized purchase framework the call does nothing, so Open can neither
            // open nor close the panel.
            if (Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                // Requests a video only when none is ready to show.
                if (!Systems.Global.Instance.AdManager.Ads.CanShowRewarded) Systems.Global.Instance.AdManager.Ads.RequestVideo();

                if (UIManager.Instance.hud.ArePopupsOpen())
                    UIManager.Instance.hud.ClosePopups();

                if (gameObject.activeInHierarchy)
                {
                    Close();
                }
                else if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }

                Shop.Shop.isShopOpen = true;
                amountText.text = Language.Get("Goldfish_Title");
            }
        }

        public void OnClosePressed()
        {
            Close();
        }

        public void PurchasePressed(Shop.Shop.PurchaseType typeToPurchase)
        {
            Shop.Shop.PurchaseGoldFish(typeToPurchase);
        }
    }
}
