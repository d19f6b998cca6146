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
            System.Console.WriteLine("[Store] restore purchases: " + s_purchased.Count + " restored");
            return s_purchased.ToArray();
        }

        /// <summary>The store's purchase dialog: the stand-in takes no payment, so it answers unpaid.</summary>
        public static bool Purchase(string productId)
        {
            System.Console.WriteLine("[Store] purchase " + productId + ": " + (IsPurchased(productId) ? "owned" : "not paid"));
            return IsPurchased(productId);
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
