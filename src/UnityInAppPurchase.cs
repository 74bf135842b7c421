/*
 * Sells the shop's currency and bundle products through the engine's store. The constructor
 * collects the product ids from ShopConfig and starts Store.Initialize, whose callback sets the
 * initialized flag later. Until then, or for an id the store doesn't price, BuyProductID answers
 * false at once. Otherwise it counts an open purchase, and StoreAnswered closes it when the store
 * replies.
 */
using System;
using System.Collections.Generic;
using ClickerFishing.Shop;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the engine's store. It sells the ShopConfig's currency and bundle
/// products; the store answers later, so Initialized and a purchase's result come a frame on.
/// </summary>
public class UnityInAppPurchase : InAppPurchase
{
    private bool _initialized;
    /// <summary>
    /// Purchases sent to the store and not yet answered; PurchaseInProgress is true while this is
    /// above zero.
    /// </summary>
    private int _openPurchases;

    public UnityInAppPurchase()
    {
        var productIds = new List<string>();
        var shopConfig = Resources.Load("ShopConfig") as ShopConfig;
        if (shopConfig == null)
        {
            Debug.LogError("UnityInAppPurchase: no ShopConfig to take the products from");
        }
        else
        {
            // Each PurchaseType adds up to two ids. AddProduct skips null, empty and repeated ids,
            // so each id reaches the store once.
            foreach (ClickerFishing.Shop.Shop.PurchaseType type in Enum.GetValues(typeof(ClickerFishing.Shop.Shop.PurchaseType)))
            {
                AddProduct(productIds, shopConfig.GetCurrencyProduct(type));
                AddProduct(productIds, shopConfig.GetBundleProduct(type));
            }
        }
        Store.Initialize(productIds, () => _initialized = true);
    }

    public override bool Initialized
    {
        get { return _initialized; }
    }

    public override bool PurchaseInProgress
    {
        get { return _openPurchases > 0; }
    }

    public override void BuyProductID(string productId)
    {
        // A null price means the store does not list this id.
        if (!_initialized || Store.GetPriceString(productId) == null)
        {
            Debug.LogWarning("BuyProductID: " + productId + " cannot be bought now");
            RaisePurchaseFinished(false);
            return;
        }
        _openPurchases++;
        Store.Purchase(productId, StoreAnswered);
    }

    public override string GetProductPriceString(string productId)
    {
        return Store.GetPriceString(productId) ?? string.Empty;
    }

    private void StoreAnswered(string productId, bool paid)
    {
        // Decremented before raising the event, so listeners see PurchaseInProgress false once the
        // last answer arrives.
        _openPurchases--;
        RaisePurchaseFinished(paid);
    }

    private static void AddProduct(List<string> productIds, IAPShopProduct product)
    {
        if (product != null && !string.IsNullOrEmpty(product.productId) && !productIds.Contains(product.productId))
        {
            productIds.Add(product.productId);
        }
    }
}
