using Core.Utils;

namespace Kanga.Market
{
    /// <summary>
    /// The Kanga name of the product manager: hands every call to Evrario.Market.ProductManager.
    /// </summary>
    public class ProductManager : MonoSingleton<ProductManager>
    {
        public void RegisterProducts(Products products)
        {
            Evrario.Market.ProductManager.Instance.RegisterProducts(products);
        }

        public bool HasPurchasedNoAds()
        {
            return Evrario.Market.ProductManager.Instance.HasPurchasedNoAds();
        }
    }
}
