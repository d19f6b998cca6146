/*
 * Drives the settings popup, which plays a sound on each button and opens external pages or a mail
 * composer only when the device reports network reachability, otherwise showing a no-connection
 * popup instead. Each enable and disable is paired: enabling subscribes the system back button to
 * close, picks the social-login or invite button from the current login state, and spawns one
 * cross-promotion instance, while disabling unsubscribes and destroys that instance. Closing works
 * by deactivating the object, so the disable cleanup follows automatically. Login, invite and
 * restore-purchase flows hand callbacks to other managers and update the buttons when those
 * callbacks run.
 */
using Assets.ProFlares;
using Core;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Backend;
using Core.Events;
using Core.Facebook;
using Core.Localisation;
using Core.Utils;
using DigitalOpus.MB.Core;
using DigitalOpus.MB.Core.SceneStitcher;
using System;
using UI.InGameUI;
using UI.InGameUIMapPath;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Application = UnityEngine.Application;

public class SettingsPopup : SpillzBaseBehaviour
{
    [SerializeField] private PopupNoConnection m_noConnectionPopup;
    [SerializeField] private GameObject m_settingsButtonInviteFriends;
    [SerializeField] private GameObject m_settingsButtonConnectFb;

    private const string SPILLZ_FACEBOOK = "https://www.facebook.com/ExampleGamePage/";
    private const string SPILLZ_TWITTER = "https://twitter.com/ExampleGamePage";
    public const string FACEBOOK_APP_LINK = "https://fb.me/YOUR_APP_LINK_ID";
    private const string TRIVIA_CLASH_LINK = "https://links.example/game-one";
    private const string TENS_LINK = "https://links.example/game-two";

    private const string SFX_PRESSED_CLOSE = "back";
    private const string SFX_EMAIL = "buttonClick";
    private const string SFX_TWITTER = "buttonClick";
    private const string SFX_FACEBOOK = "buttonClick";
    private const string SFX_GAME1 = "buttonClick";
    private const string SFX_GAME2 = "buttonClick";
    private const string SFX_RESTORE_PURCHASES = "buttonClick";

    [SerializeField] private GameObject m_crossPromotionAmbientContainer;
    [SerializeField] private GameObject m_crossPromotionAmbientModel;
    [SerializeField] private GameObject m_restorePurchasesButtonObject;

    private GameObject m_crossPromotionObject;

    protected override void Awake()
    {
        base.Awake();
        // The restore button starts hidden, and this class only ever hides it again after a
        // successful restore.
        m_restorePurchasesButtonObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed here and removed in OnDisable, so the handler is attached only while the
        // popup is visible and is never added twice.
        GeneralEvents.SystemBackPressed += OnClosePressed;

        // Exactly one of these two buttons is active: connect while logged out, invite while
        // logged in.
        m_settingsButtonConnectFb.SetActive(!FacebookHelper.IsLoggedIn());
        m_settingsButtonInviteFriends.SetActive(FacebookHelper.IsLoggedIn());

        // Creates a fresh instance on every enable; OnDisable destroys it, so reopening the popup
        // does not stack copies.
        GenerateCrossPromotion();

        foreach (var button in transform.GetComponentsInChildren<Button>())
        {
            print("   *Revive*   "+ button.name + "    " +button.transform.parent.name + "     "+button.transform.parent.parent.name);
        }
        
        // GameObject.Find looks through active objects in the whole scene by name, so these three
        // buttons are hidden on every enable after the toggles above, whichever object holds them.
        GameObject facebookButton = GameObject.Find("ButtonFacebook");
        if (facebookButton != null) facebookButton.SetActive(false);
        GameObject twitterButton = GameObject.Find("ButtonTwitter");
        if (twitterButton != null) twitterButton.gameObject.SetActive(false);
        GameObject emailButton = GameObject.Find("ButtonEmail");
        if (emailButton != null) emailButton.gameObject.SetActive(false);
        

    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GeneralEvents.SystemBackPressed -= OnClosePressed;

        DeleteCrossPromotion();
    }

    public void OnClosePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_CLOSE);
        gameObject.SetActive(false);
    }

    public void OnEmailPressed()
    {
        // All five link handlers follow this pattern: with no network, show the no-connection
        // popup and return before any sound, URL or analytics event.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
            return;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_EMAIL);
            CreateEmail();
        }
    }

    public void OnTwitterPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
            return;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_TWITTER);
            Application.OpenURL(SPILLZ_TWITTER);
            Core.Analytics.Dispatcher.SendEvent("twitter_clicked");
        }
    }

    public void OnFacebookPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
            return;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_FACEBOOK);
            Application.OpenURL(SPILLZ_FACEBOOK);
            Core.Analytics.Dispatcher.SendEvent("facebook_clicked");
        }
    }

    public void OnGameTwoPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
            return;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_GAME2);
            Application.OpenURL(TENS_LINK);
        }
    }

    public void OnGameOnePressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
            return;
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_GAME1);
            Application.OpenURL(TRIVIA_CLASH_LINK);
        }
    }

    private void CreateEmail()
    {
        // Assembles a mailto URL from localized strings; the body template gets the player ID
        // inserted at its format placeholder so support can identify the sender.
        string recipient = TextManager.Get("SettingsScreen.EmailRecipient");
        // Note: We have to hard-code '%20' for spaces for email subject and body. The '+' encoding doesn't work for these fields on some clients.
        string subject = MyEscapeURL(TextManager.Get("SettingsScreen.EmailSubject"));
        string playerID = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        string body = MyEscapeURL(string.Format(TextManager.Get("SettingsScreen.EmailBody"), playerID));
        string build = SpillzServer.Instance.AuthDetails.authGameEditionVersion;
        string url = "mailto:"+ recipient + "?subject=" + subject + "&body=" + body;

        Application.OpenURL(url);
        Dispatcher.SendEvent("email_feedback_clicked");
    }

    /// <summary>
    /// Escapes the URL using WWW.EscapeURL. The .NET code uses '+' for spaces whereas Apple's NSMutableCharacterSet uses '%20'. This function replaces '+' with '%20'.
    /// </summary>
    private string MyEscapeURL(string url)
    {
        // For example "Hello world" becomes "Hello+world" after escaping and then "Hello%20world"
        // after the replace.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Setup for when player taps connect to Facebook.
    /// </summary>
    public void OnConnectToFacebook()
    {
        // The button is disabled before the login call so repeated taps cannot start a second
        // login while one is in progress.
        Button fbConnectButton = m_settingsButtonConnectFb.GetComponentInChildren<Button>();
        fbConnectButton.interactable = false;

        // The first callback and OnConnectToFacebookCallBack both re-enable the button; the
        // callback that takes a type argument swaps the connect button for the invite button.
        FacebookAuth.Login(
            () =>
            {
                fbConnectButton.interactable = true;
            },
            (type) =>
            {
                m_settingsButtonConnectFb.SetActive(false);
                m_settingsButtonInviteFriends.SetActive(true);
            },
            OnConnectToFacebookCallBack, false);
    }

    /// <summary>
    /// Setup for when players taps invite friends.
    /// </summary>
    public void OnInviteFriends()
    {
        FacebookAuth.CheckReadPermissionsOrLogin(() => {

            },
            (result) =>
            {
                // Only the callback that receives a result sends the invite, using the app link
                // and a localized image URL; its completion handler, OnFinishInvitedFriends, does
                // nothing.
                FacebookHelper.SendAppInvite(FACEBOOK_APP_LINK, TextManager.Get("SettingsScreen.FacebookInviteImageURL"), OnFinishInvitedFriends);
            },
            null);
    }

    /// <summary>
    /// Player invited friends.
    /// </summary>
    /// <param name="invited"></param>
    private void OnFinishInvitedFriends(bool invited)
    {
    }

    private void OnConnectToFacebookCallBack()
    {
        Button fbConnectButton = m_settingsButtonConnectFb.GetComponentInChildren<Button>();
        fbConnectButton.interactable = true;
    }

    private void GenerateCrossPromotion()
    {
        // The model is cloned under the container, and the clone is kept in the field so
        // DeleteCrossPromotion can find it.
        m_crossPromotionObject = Instantiate(m_crossPromotionAmbientModel, m_crossPromotionAmbientContainer.transform);
        m_crossPromotionObject.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.SETTINGS, "settings");
    }

    private void DeleteCrossPromotion()
    {
        if (m_crossPromotionObject != null)
        {
            Destroy(m_crossPromotionObject);
        }
    }

    /// <summary>
    /// Button callback for hitting restore purchases.
    /// </summary>
    public void OnRestorePurchases()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_RESTORE_PURCHASES);
        MonoSingleton<Evrario.Market.ProductManager>.Instance.RestorePurchases(PurchasesRestored);
    }

    private void PurchasesRestored(EvrarioObjects.Product product, Evrario.Market.ProductManager.PurchaseResult result)
    {
        // Any result other than Success leaves the restore button and ad state unchanged.
        if (result == Evrario.Market.ProductManager.PurchaseResult.Success)
        {
            m_restorePurchasesButtonObject.SetActive(false);

            // Do we need to remove ads?
            if (MonoSingleton<Evrario.Market.ProductManager>.Instance.HasPurchasedNoAds())
            {
                // Ads are switched off only when the product manager reports the no-ads purchase
                // after the restore.
                MonoSingleton<AdsManager>.Instance.OnPurchasedNoAds();
            }
        }
    }
}
