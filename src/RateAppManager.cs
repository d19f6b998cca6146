using Core.Utils;
using UnityEngine;

/// <summary>
/// Remembers how the player answered the rating popup and opens the store page.
/// </summary>
public class RateAppManager : MonoSingleton<RateAppManager>
{
    private const string STORE_URL = "https://store.example/app-page";
    private const string KEY_RATED_POSITIVE_NOT_NOW = "rate_app_rated_positive_not_now";
    private const string KEY_REVIEWED = "rate_app_reviewed";

    private ScreenID m_popupScreen;

    /// <summary>
    /// The screen on which the rating popup belongs.
    /// </summary>
    public void SetPopupScreen(ScreenID screen)
    {
        m_popupScreen = screen;
    }

    public void SetAppRatedPositiveNotNow()
    {
        PlayerPrefs.SetInt(KEY_RATED_POSITIVE_NOT_NOW, 1);
    }

    public void SetAppReviewed()
    {
        PlayerPrefs.SetInt(KEY_REVIEWED, 1);
    }

    public void GoToRateUsPage()
    {
        SetAppReviewed();
        UnityEngine.Application.OpenURL(STORE_URL);
    }
}

