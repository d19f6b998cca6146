using System;
using AppStore;
using Core.Events;
using Core.Utils;
using Kanga.Market;

namespace Evrario.Market
{
    /// <summary>
    /// The game's products and what the app store says the player owns.
    /// </summary>
    public class ProductManager : MonoSingleton<ProductManager>
    {
        public enum PurchaseResult
        {
            Success,
            Succeeded = Success,
            Failed,
            Cancelled
        }

        private Products m_products;

        public void RegisterProducts(Products products)
        {
            m_products = products;
            MarketEvents.SendProductsFetchedEvent();
        }

        public bool HasPurchasedNoAds()
        {
            return m_products != null && Store.IsPurchased(m_products.GetNoAdsProduct());
        }

        public void PurchaseNoAds(Action<PurchaseResult> callback)
        {
            bool paid = m_products != null && Store.Purchase(m_products.GetNoAdsProduct());
            callback(paid ? PurchaseResult.Success : PurchaseResult.Failed);
        }

        /// <summary>
        /// Calls back once per product the store gives back, or once with Failed when it gives none.
        /// </summary>
        public void RestorePurchases(Action<EvrarioObjects.Product, PurchaseResult> callback)
        {
            string[] restored = Store.RestorePurchases();
            if (restored.Length == 0)
            {
                callback(null, PurchaseResult.Failed);
                return;
            }
            foreach (string productId in restored)
            {
                callback(new EvrarioObjects.Product { clientID = productId }, PurchaseResult.Success);
            }
        }
    }
}
