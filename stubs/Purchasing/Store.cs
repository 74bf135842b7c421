// Stand-in for the engine's in-app purchasing store (UnityEngine.Purchasing; not the service): prices its products and refuses every purchase as unpaid, unless a test called StoreStandIn.PayNextPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store: Initialize and Purchase answer on the next frame, as a real store answers later.
    /// </summary>
    public static class Store
    {
        private static readonly string[] PricePoints = { "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$49.99", "$99.99" };
        private static readonly Dictionary<string, string> _prices = new Dictionary<string, string>();
        private static readonly Queue<KeyValuePair<float, Action>> _answers = new Queue<KeyValuePair<float, Action>>();
        private static bool _purchasePending;
        internal static bool payNext;

        /// <summary>Registers the products (each priced by its place in the list); onInitialized runs on the next frame.</summary>
        public static void Initialize(IList<string> productIds, Action onInitialized)
        {
            _prices.Clear();
            for (int i = 0; i < productIds.Count; i++)
            {
                _prices[productIds[i]] = PricePoints[Math.Min(i, PricePoints.Length - 1)];
            }
            Answer(() =>
            {
                Engine.Report("Store: initialized with " + _prices.Count + " products");
                onInitialized();
            });
        }

        /// <summary>The price string of a product, or null when the store does not sell it.</summary>
        public static string GetPriceString(string productId)
        {
            string price;
            return productId != null && _prices.TryGetValue(productId, out price) ? price : null;
        }

        /// <summary>Buys a product; onFinished(productId, paid) runs on the next frame.</summary>
        public static void Purchase(string productId, Action<string, bool> onFinished)
        {
            string refusal = GetPriceString(productId) == null ? "unknown product"
                : _purchasePending ? "another purchase is pending" : null;
            bool accepted = refusal == null;
            bool paid = accepted && payNext;
            if (accepted)
            {
                payNext = false;
                _purchasePending = true;
            }
            Answer(() =>
            {
                if (accepted)
                {
                    _purchasePending = false;
                }
                Engine.Report("Store: purchase of " + productId + (paid ? " paid" : " refused (" + (refusal ?? "unpaid") + ")"));
                onFinished(productId, paid);
            });
        }

        private static void Answer(Action answer)
        {
            _answers.Enqueue(new KeyValuePair<float, Action>(Time.time, answer));
        }

        /// <summary>Runs the answers due: those asked for before this frame.</summary>
        // Called by the engine stand-in once a frame, before Update.
        private static void Step()
        {
            while (_answers.Count > 0 && _answers.Peek().Key < Time.time)
            {
                _answers.Dequeue().Value();
            }
        }

        // Called by Engine.Reset.
        private static void Reset()
        {
            _prices.Clear();
            _answers.Clear();
            _purchasePending = false;
            payNext = false;
        }
    }

    /// <summary>Stand-in only, for tests: nothing else makes the store pay.</summary>
    public static class StoreStandIn
    {
        /// <summary>The next purchase the store accepts is paid.</summary>
        public static void PayNextPurchase()
        {
            Store.payNext = true;
        }
    }
}
