namespace Kanga.Market
{
    /// <summary>
    /// The game's product list, registered with the ProductManager.
    /// </summary>
    public abstract class Products
    {
        public abstract string GetNoAdsProduct();
    }
}
