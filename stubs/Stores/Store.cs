// Stand-in for the store (billing) service: no real payments; a purchase answers unpaid unless a test says otherwise.
using System;
using System.Collections.Generic;

namespace Stores
{
    public static class Store
    {
        /// <summary>The answer purchases get. Set only by tests (false = unpaid, the default).</summary>
        public static bool paid;

        static readonly List<string> purchases = new List<string>();

        /// <summary>Product ids asked for, in order (read-only view for tests).</summary>
        public static IReadOnlyList<string> requestedPurchases { get { return purchases; } }

        /// <summary>Asks to buy productId; onResult gets at once whether it was paid.</summary>
        public static void Purchase(string productId, Action<bool> onResult)
        {
            purchases.Add(productId);
            if (onResult != null)
            {
                onResult(paid);
            }
        }

        /// <summary>Back to unpaid with no recorded purchases.</summary>
        public static void Reset()
        {
            paid = false;
            purchases.Clear();
        }
    }
}
