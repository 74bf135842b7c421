/*
 * Each test starts from its own empty data folder and a reset engine, then advances the engine by
 * hand with Engine.Frame or Engine.Run. Between steps it checks what the services report. Purchase
 * results are gathered through the static PurchaseFinished event, ad outcomes through the ads
 * object's request and finish events, and store refusals through Engine.LogLines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using FyberPlugin;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// D5-D8: the game's purchase and ad services over the store and ad-network stand-ins. The
    /// store refuses every purchase unless the test itself pays; a requested video becomes
    /// available a frame later and a shown one closes finished after its few seconds.
    /// </summary>
    public class AdsAndPurchaseTests
    {
        /// <summary>
        /// A new random folder per call keeps one test's saves out of the next; Engine.Reset then
        /// clears state held in statics.
        /// </summary>
        private static void FreshStart()
        {
            string dir = Path.Combine(Path.GetTempPath(), "clickerfishing-ads-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CLICKERFISHING_DATA", dir);
            Engine.Reset();
        }

        [Fact]
        public void PurchaseIsRefusedUnlessTheTestPays()
        {
            FreshStart();
            var results = new List<bool>();
            // The handler is kept in a variable so finally removes exactly this one; the event is
            // static, so a handler left behind would keep filling this list during later tests.
            Action<bool> record = results.Add;
            InAppPurchase.PurchaseFinished += record;
            try
            {
                var iap = new UnityInAppPurchase();
                // Initialization is only asserted after one frame, so the check does not rely on
                // the constructor finishing it at once.
                Engine.Frame();
                Assert.True(iap.Initialized);
                string productId = (Resources.Load("ShopConfig") as ShopConfig).GetCurrencyProduct(Shop.Shop.PurchaseType.Tier1).productId;
                Assert.StartsWith("$", iap.GetProductPriceString(productId));

                // The purchase stays in progress until a frame passes; its result comes in that
                // frame, not inside BuyProductID.
                iap.BuyProductID(productId);
                Assert.True(iap.PurchaseInProgress);
                Engine.Frame();
                Assert.Equal(new[] { false }, results);
                Assert.False(iap.PurchaseInProgress);
                Assert.Contains("Store: purchase of " + productId + " refused (unpaid)", Engine.LogLines);

                StoreStandIn.PayNextPurchase();
                iap.BuyProductID(productId);
                Engine.Frame();
                Assert.Equal(new[] { false, true }, results);

                // Paying covered that one purchase only.
                iap.BuyProductID(productId);
                Engine.Frame();
                Assert.Equal(new[] { false, true, false }, results);
            }
            finally
            {
                InAppPurchase.PurchaseFinished -= record;
            }
        }

        [Fact]
        public void RequestedVideoBecomesAvailableAndFinishesAfterShowing()
        {
            FreshStart();
            Ads ads = Global.Instance.AdManager.Ads;
            var formats = new List<AdFormat>();
            var messages = new List<string>();
            ads.AdRequestCallback.AdAvailableEvent += formats.Add;
            ads.AdCallback.AdFinishedEvent += result => messages.Add(result.Message);

            Assert.False(ads.CanShowRewarded);
            // Right after the request nothing can be shown yet; the first Engine.Frame makes the
            // rewarded video available.
            ads.RequestVideo();
            Assert.False(ads.CanShowRewarded);
            Engine.Frame();
            Assert.Equal(new[] { AdFormat.REWARDED_VIDEO }, formats);
            Assert.True(ads.CanShowRewarded);

            ads.ShowVideo();
            Assert.True(ads.ShowingRewardedAd);
            Assert.False(ads.CanShowRewarded);
            // After 1 s the video is still playing and no finish is reported; by 3.5 s in all it
            // has closed with CLOSE_FINISHED. Once shown, the video cannot be shown again without
            // a new request.
            Engine.Run(1f);
            Assert.Empty(messages);
            Engine.Run(2.5f);
            Assert.Equal(new[] { "CLOSE_FINISHED" }, messages);
            Assert.False(ads.ShowingRewardedAd);
            Assert.False(ads.CanShowRewarded);
        }
    }
}
