using System;

/// <summary>
/// Wraps an in-app purchase store as a generic service. A subclass talks to a store and answers
/// every BuyProductID with one PurchaseFinished, true only when the store says it was paid.
/// </summary>
public class InAppPurchase
{
    public static event Action<bool> PurchaseFinished;

    /// <summary>
    /// The base class has no store, so it is never initialized and sells nothing.
    /// </summary>
    public virtual bool Initialized
    {
        get { return false; }
    }

    /// <summary>
    /// True from BuyProductID until the store answers.
    /// </summary>
    public virtual bool PurchaseInProgress
    {
        get { return false; }
    }

    public virtual void BuyProductID(string productId)
    {
        RaisePurchaseFinished(false);
    }

    public virtual string GetProductPriceString(string productId)
    {
        return string.Empty;
    }

    protected static void RaisePurchaseFinished(bool success)
    {
        if (PurchaseFinished != null)
        {
            PurchaseFinished(success);
        }
    }
}
