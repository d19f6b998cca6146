// Stands in for the platform app store (billing): nothing is paid; only a test's own call sets a purchase.
using System.Collections.Generic;
using System.Linq;

namespace AppStore
{
    public static class Store
    {
        private static readonly HashSet<string> s_purchased = new HashSet<string>();

        public static bool IsPurchased(string productId)
        {
            return s_purchased.Contains(productId);
        }

        public static string[] RestorePurchases()
        {
            return s_purchased.ToArray();
        }

        /// <summary>
        /// For tests only: marks a product as bought (or not) on the store's side.
        /// </summary>
        public static void SetPurchasedForTest(string productId, bool purchased = true)
        {
            if (purchased)
            {
                s_purchased.Add(productId);
            }
            else
            {
                s_purchased.Remove(productId);
            }
        }
    }
}
