/*
 * Holds the shop's shared state and runs every purchase path. A store purchase looks its product
 * up in the ShopConfig asset, parks it in pendingPurchase and asks the platform purchase binding
 * to buy its productId. The static constructor subscribes to InAppPurchase.PurchaseFinished, and
 * that handler grants the parked product only on success, then clears the slot either way.
 * Granting sends analytics and then adds gold fish, empties and upgrades the bowl, or applies the
 * starter bundle. Boosts are bought with in-game gold fish instead and may trigger a time skip
 * through BoostActivation. Every write to the bowl count or multiplier is mirrored into the
 * current save data.
 */
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.Audio;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing.Shop
{
    public static class Shop
    {
        public enum PurchaseType
        {
            Null = 0,
            Tier1 = 1,
            Tier2 = 2,
            Tier3 = 3,
            Tier4 = 4,
            FishBowl = 5,
            StarterBundle = 6,
        }

        public enum BoostType
        {
            Null = 0,
            RainBuff1 = 1,
            RainBuff2 = 2,
            RainBuff3 = 3,
            RainBuff4 = 4,
            TimeSkip1 = 5,
            TimeSkip2 = 6,
            TimeSkip3 = 7,
            TimeSkip4 = 8,
            TimeSkipAd = 9,
        }

        /// <summary>
        /// Loaded once in the static constructor from a Resources asset named ShopConfig.
        /// </summary>
        public static ShopConfig shopConfig;

        public static bool isShopOpen = false;
        public static bool timeSkipActive = false;

        /// <summary>
        /// Starting bowl values, the same 20 and 1.1 that GoldFishBowl.LoadData uses as its
        /// defaults and floor.
        /// </summary>
        private static int _goldFishInBowl = 20;
        private static float _goldFishBowlMultiplier = 1.1f;

        /// <summary>
        /// Single slot for the store product being bought; a new purchase call replaces it, so the
        /// finished event is matched to the most recent request.
        /// </summary>
        private static IAPShopProduct pendingPurchase;

        public static int GoldFishInBowl
        {
            get => _goldFishInBowl;
            // Each write updates the save data and pushes the multiplied total to the HUD; for
            // example, 20 at 1.1 shows 22.
            set
            {
                _goldFishInBowl = value;
                Global.Instance.CurrentGameData.shopData.goldFishInBowl = _goldFishInBowl;
                UIManager.Instance.hud.UpdateGoldFishInBowl(Mathf.RoundToInt(_goldFishInBowl * _goldFishBowlMultiplier));
            }
        }

        public static float GoldFishBowlMultiplier
        {
            get => _goldFishBowlMultiplier;
            set
            {
                // A clamp that uses the value as its own upper bound only lifts values below 1 up
                // to 1; larger values pass through unchanged.
                _goldFishBowlMultiplier = Mathf.Clamp(value, 1f, value);
                Global.Instance.CurrentGameData.shopData.bowlMultiplier = _goldFishBowlMultiplier;
            }
        }

        /// <summary>
        /// Set by PurchaseBundle and called with true once a starter bundle is granted.
        /// </summary>
        private static System.Action<bool> bundlePurchaseCallback;


        /// <summary>
        /// Runs on first use of the class, so the purchase handler is subscribed and the config
        /// loaded before any purchase method reads them.
        /// </summary>
        static Shop()
        {
            InAppPurchase.PurchaseFinished += InAppPurchase_PurchaseFinished;

            shopConfig = Resources.Load("ShopConfig") as ShopConfig;
        }

        /// <summary>
        /// Events that arrive with no parked product are ignored; a failed purchase just drops the
        /// parked product.
        /// </summary>
        private static void InAppPurchase_PurchaseFinished(bool success)
        {
            if (pendingPurchase != null)
            {
                if (success)
                {
                    InAppPurchaseFinished(pendingPurchase);
                }
                pendingPurchase = null;
            }
        }

        /// <summary>
        /// Starts a store purchase for a currency tier; an undefined type only logs an error and
        /// leaves pendingPurchase null.
        /// </summary>
        public static void PurchaseGoldFish(PurchaseType typeToPurchase)
        {
            pendingPurchase = shopConfig.GetCurrencyProduct(typeToPurchase);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product with type " + typeToPurchase + " defined");
            }
            else
            {
                Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
            }
        }

        public static void PurchaseGoldFishBowl()
        {
            pendingPurchase = shopConfig.GetCurrencyProduct(PurchaseType.FishBowl);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product with type " + PurchaseType.FishBowl + " defined");
            }
            else
            {
                Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
            }
        }

        /// <summary>
        /// Bundle version of the store purchase: a missing bundle reports false to the callback at
        /// once, otherwise the callback is kept for the grant.
        /// </summary>
        public static void PurchaseBundle(PurchaseType typeToPurchase, System.Action<bool> callback)
        {
            pendingPurchase = shopConfig.GetBundleProduct(typeToPurchase);
            if (pendingPurchase == null)
            {
                Debug.LogError("No product bundle with type " + typeToPurchase + " defined");
                callback(false);
            }
            else
            {
                bundlePurchaseCallback = callback;
                Globals.Instance.FrameworkBindings.InAppPurchase.BuyProductID(pendingPurchase.productId);
            }
        }

        /// <summary>
        /// Grants a purchase the store has confirmed, after playing the purchase sound and sending
        /// analytics.
        /// </summary>
        private static void InAppPurchaseFinished(IAPShopProduct product)
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ShopPurchase", AudioManager.AudioType.UI);

            // The saved purchase count is incremented first and the new value picks the event:
            // counts 1, 2 and 3 get their own first, second and third purchase events, and later
            // counts get none.
            switch (++Global.Instance.CurrentGameData.shopData.inAppPurchases)
            {
                case 1: Globals.Instance.FrameworkBindings.Analytics.FirstIAP(product.productId, Global.Instance.CurrentGameData.landsTransformed); break;
                case 2: Globals.Instance.FrameworkBindings.Analytics.SecondIAP(product.productId, Global.Instance.CurrentGameData.landsTransformed); break;
                case 3: Globals.Instance.FrameworkBindings.Analytics.ThirdIAP(product.productId, Global.Instance.CurrentGameData.landsTransformed); break;
            }
            // Sent for every confirmed purchase, alongside any ordinal event above.
            Globals.Instance.FrameworkBindings.Analytics.InAppPurchase(product.productId, Global.Instance.CurrentGameData.landsTransformed);

            // Tier1 to Tier4 each send their tier analytics event, then add the product's
            // currencyAmount to the player's gold fish.
            switch (product.type)
            {
                case PurchaseType.Tier1: Globals.Instance.FrameworkBindings.Analytics.Tier1IAP(Global.Instance.CurrentGameData.landsTransformed);
                    Globals.Instance.GameManager.GoldFish += ((CurrencyProduct)product).currencyAmount;
                    break;
                case PurchaseType.Tier2: Globals.Instance.FrameworkBindings.Analytics.Tier2IAP(Global.Instance.CurrentGameData.landsTransformed);
                    Globals.Instance.GameManager.GoldFish += ((CurrencyProduct)product).currencyAmount;
                    break;
                case PurchaseType.Tier3: Globals.Instance.FrameworkBindings.Analytics.Tier3IAP(Global.Instance.CurrentGameData.landsTransformed);
                    Globals.Instance.GameManager.GoldFish += ((CurrencyProduct)product).currencyAmount;
                    break;
                case PurchaseType.Tier4: Globals.Instance.FrameworkBindings.Analytics.Tier4IAP(Global.Instance.CurrentGameData.landsTransformed);
                    Globals.Instance.GameManager.GoldFish += ((CurrencyProduct)product).currencyAmount;
                    break;
                case PurchaseType.FishBowl:
                    // The payout uses the multiplier before it is raised: 20 fish at 1.1 pays 22,
                    // then the multiplier becomes 1.2 and the bowl refills to 20, so the next
                    // purchase would pay 24.
                    int extra = Mathf.RoundToInt(GoldFishInBowl * _goldFishBowlMultiplier);

                    Globals.Instance.FrameworkBindings.Analytics.Fishbowl(++Global.Instance.CurrentGameData.shopData.fishBowlPurchases, extra, Global.Instance.CurrentGameData.landsTransformed);
                    Globals.Instance.GameManager.GoldFish += extra;
                    // The multiplier is raised before the count is reset so the HUD total from the
                    // count setter already uses the new multiplier.
                    GoldFishBowlMultiplier += 0.1f;
                    GoldFishInBowl = 20;
                    break;
                case PurchaseType.StarterBundle:
                    Globals.Instance.FrameworkBindings.Analytics.StarterBundleIAP(Global.Instance.CurrentGameData.landsTransformed);
                    // Grants the bundle's gold fish, a rain buff for rainDuration, and a time skip
                    // of boostDuration through a BoostProduct that carries only that duration.
                    var bundle = (BundleProduct)product;
                    Globals.Instance.GameManager.GoldFish += bundle.currencyAmount;
                    Globals.Instance.EventManager.rainEvent.ActivateBuff(bundle.rainDuration);
                    BoostActivation(new BoostProduct(bundle));
                    Global.Instance.CurrentGameData.starterBundleBought = true;
                    if(bundlePurchaseCallback != null)
                    {
                        bundlePurchaseCallback(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Buys a boost with in-game gold fish. With enough fish, the price is deducted before the
        /// effect is applied. With too few, the bowl panel opens when the raw bowl count, not its
        /// multiplied total, covers the price, and the shop panel opens otherwise.
        /// </summary>
        public static void PurchaseBoost(BoostType type, System.Action callback = null)
        {
            BoostProduct boostProduct = shopConfig.GetBoostProduct(type);

            if (Globals.Instance.GameManager.GoldFish >= boostProduct.price)
            {
                UIManager.Instance.hud.timeSkip.Close();
                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ShopPurchase", AudioManager.AudioType.UI);

                Globals.Instance.GameManager.GoldFish -= boostProduct.price;
                switch (boostProduct.type)
                {
                    case BoostType.RainBuff1:
                    case BoostType.RainBuff2:
                    case BoostType.RainBuff3:
                    case BoostType.RainBuff4: 
                        Globals.Instance.FrameworkBindings.Analytics.Rain(boostProduct.duration, Global.Instance.CurrentGameData.landsTransformed);
                        Globals.Instance.EventManager.rainEvent.ActivateBuff(boostProduct.duration); break;
                    case BoostType.TimeSkipAd:
                        // The ad-rewarded time skip only runs when a rewarded ad can be shown.
                        // With an ad callback object, the grant waits for AdFinished; without one,
                        // the skip is granted at once, before the video is shown.
                        if (Global.Instance.AdManager.Ads.CanShowRewarded)
                        {
                            if (Global.Instance.AdManager.Ads.AdCallback != null)
                            {
                                Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent += AdFinished;
                            }
                            else
                            {
                                Global.Instance.CurrentGameData.timeSkipAdsWatched++;
                                BoostActivation(shopConfig.GetBoostProduct(BoostType.TimeSkipAd));
                            }
                            Global.Instance.AdManager.Ads.ShowVideo();
                        }
                        break;
                    case BoostType.TimeSkip1:
                    case BoostType.TimeSkip2:
                    case BoostType.TimeSkip3:
                    case BoostType.TimeSkip4: 
                        BoostActivation(boostProduct); break;
                }
            }
            else
            {
                if(GoldFishInBowl >= boostProduct.price)
                {
                    UIManager.Instance.hud.bowl.Open();
                }
                else
                {
                    UIManager.Instance.hud.shop.Open();
                }  
            }
        }

        /// <summary>
        /// Grants the ad time skip only when the result message is CLOSE_FINISHED, and unsubscribes
        /// itself on every result, so one showing grants at most once.
        /// </summary>
        private static void AdFinished(FyberPlugin.AdResult result)
        {
            if (result.Message == "CLOSE_FINISHED")
            {
                Global.Instance.CurrentGameData.timeSkipAdsWatched++;
                BoostActivation(shopConfig.GetBoostProduct(BoostType.TimeSkipAd));
            }
            Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent -= AdFinished;
        }

        /// <summary>
        /// Applies a time skip of product.duration seconds: it credits FishPerSecond times the
        /// duration as fish, advances the event timers and cuts the gold slot timer by the same
        /// amount. It then skips a fixed 10 investing cycles whatever the duration and plays the
        /// HUD effect.
        /// </summary>
        private static void BoostActivation(BoostProduct product)
        {
            timeSkipActive = true;
            Globals.Instance.FrameworkBindings.Analytics.TimeSkip(product.duration, Global.Instance.CurrentGameData.landsTransformed);
            Globals.Instance.GameManager.AddFish(Globals.Instance.GameManager.FishPerSecond * product.duration, 2f);
            Globals.Instance.EventManager.SkipTime(product.duration);
            Globals.Instance.GridManager.GoldSlotTimer -= product.duration;
            Globals.Instance.Player.Investing.SkipCycles(10);
            UIManager.Instance.hud.timeSkip.PlayEffect(2f);

            // Cancels the scheduled local notifications with ids 1, 2 and 3.
            LocalNotifications.CanceNotification(1);
            LocalNotifications.CanceNotification(2);
            LocalNotifications.CanceNotification(3);
        }
    }
}
