using Core.Ads;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The start screen's no-ads panel: buys the no-ads product; ads go off only once it is paid.
/// </summary>
public class NoAdsPopup : MonoBehaviour
{
    public void OnBuyPressed()
    {
        MonoSingleton<Evrario.Market.ProductManager>.Instance.PurchaseNoAds(OnPurchased);
    }

    public void OnClosePressed()
    {
        gameObject.SetActive(false);
    }

    private void OnPurchased(Evrario.Market.ProductManager.PurchaseResult result)
    {
        Debug.Log("[NoAds] purchase " + result);
        if (result == Evrario.Market.ProductManager.PurchaseResult.Success)
        {
            MonoSingleton<AdsManager>.Instance.OnPurchasedNoAds();
            OnClosePressed();
        }
    }
}
