/*
 * Main menu screen. Awake and Start call into the current Android activity, choose daily-challenge
 * or normal buttons from server settings and place a cross promotion. Each OnEnable refreshes the
 * best score and cup, starts the menu music and subscribes ad, account and back-button events,
 * which OnDisable removes. The challenges, endless and AR buttons share m_allowTap so that only
 * the first tap acts; it is reset on each enable and when camera access is refused. AR play may
 * wait for the camera permission result, which arrives through the CameraAuthorised event
 * subscribed in Awake.
 */
using System.Collections.Generic;
using Core.Analytics;
using Entry.Gameplay;
using Entry.Objects;
using Kanga.Market;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UI;
using Core.Utils;
using Core.Audio;
using Entry.Pickups;
using Core.Events;
using Core.Localisation;
using SpillzServerObjects;
using Kanga;
using UnityEngine.TextCore;
using TMPro;
using Application = UnityEngine.Application;

public class StartScreen : XPBarScreen
{
    private const string CUP_THEME_CATEGORY = "cup";
    private const string SFX_START_CHALLENGES = "start";
    private const string SFX_START_ENDLESS = "start";
    private const string SFX_PRESSED_AR = "buttonClick";
    private const string SFX_PRESSED_SETTINGS = "buttonClick";
    private const string SFX_PRESSED_NO_ADS = "buttonClick";
    private const string SFX_PRESSED_RATE_US = "buttonClick";
    private const string SFX_SHOW_RANKINGS = "buttonClick";
    public const string SFX_FRONT_END_MUSIC = "frontEndMusic";

    public const string FB_LOGGED_IN_KEY = "fb_logged_in";
    public const string FB_BANNED_KEY = "fb_banned";

    private const string CROSS_PROMOLOCATION_FEATURE = "StartScreenFeature";
    private const string CROSS_PROMOLOCATION_AMBIENT = "StartScreenAmbient";

    [SerializeField] private GameObject m_overlayParticles;
    [SerializeField] private GameObject m_settingsObject;
    [SerializeField] private GameObject m_noAdsObject;
    [SerializeField] private GameObject m_noAdsButton;
    [SerializeField] private GameObject m_rankingObject;
    [SerializeField] private GameObject m_rankingButton;
    [SerializeField] private GameObject m_currentCup;
    [SerializeField] private Image m_currentCupIcon;
    [SerializeField] private Text m_currentCupText;
    [SerializeField] private TextMeshProUGUI m_highScore;
    [SerializeField] private RankingWidget m_rankingWidget;
    [SerializeField] private Button m_arButton;
    [SerializeField] private GameObject m_ratePopUpPrefab;
    [SerializeField] private GameObject m_challengeButton;
    [SerializeField] private GameObject m_arCameraAccessRequired;
    [SerializeField] private Text m_challengeText;
    [SerializeField] private Text m_endlessText;
    [SerializeField] private PopupNoConnection m_noConnectionPopup;

    [SerializeField] private GameObject m_crossPromotionAmbientContainer;
    [SerializeField] private GameObject m_crossPromotionAmbientModel;
    [SerializeField] private GameObject m_crossPromotionFeaturedContainer;
    [SerializeField] private GameObject m_crossPromotionFeaturedModel;

    [SerializeField] private GameObject m_logo;

    [SerializeField] GameObject m_dailyChallengeButtons;
    [SerializeField] GameObject m_normalButtons;

    private PopUpDailyChallenge m_popupDailyChallenge;

    /// <summary>
    /// Cleared by the first navigation tap to prevent a double screen change; set again in OnEnable
    /// and after a camera refusal.
    /// </summary>
    private bool m_allowTap = true;

    protected override void Awake()
    {
        // Gets the current Unity player activity through JNI and calls its GameADprestrain method;
        // Start and the back handler use the same route.
        var jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("GameADprestrain");
        m_arButton.gameObject.SetActive(MonoSingleton<SpillzAR>.Instance.IsArSupportedForDevice());
        // Subscribed here and removed in OnDestroy; the back handler follows OnEnable and OnDisable.
        DeviceCamera.CameraAuthorised += HandleCameraAuthorised;
    }

    protected override void Start()
    {
        base.Start();
        var jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("BannerAdShow");
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // The two button groups are exclusive: exactly one is active, chosen by the daily
        // challenge active flag.
        m_dailyChallengeButtons.SetActive(gameSettings.dailyChallengeSettings.active);
        m_normalButtons.SetActive(!gameSettings.dailyChallengeSettings.active);
        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();
        GenerateCrossPromotion();
        // Start runs after the first OnEnable, so these hides come after CheckNoAds has first set
        // m_noAdsButton; later enables and AdsAvailability events set m_noAdsButton again.
        transform.Find("ButtonNoAds").gameObject.SetActive(false);
        transform.Find("ButtonBlock/ButtonRating").gameObject.SetActive(false);


        // GameObject.Find searches the whole scene for an active object named TextCount; if none
        // exists, GetComponent is called on null and throws. The text and font size set here are
        // fixed, not localised.
        var textEntry =GameObject.Find("TextCount").GetComponent<Text>();
		textEntry.text="下落小球";
        textEntry.fontSize = 110;
    }

    protected override void OnEnable()
    {
        m_rankingButton.SetActive(false);
        base.OnEnable();

        // The flag comes from the splash screen's frame-rate check; here the particles are only
        // ever switched on, never off.
        if(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice)
        {
            m_overlayParticles.SetActive(true);
        }

        SetScoreAndCup();
        MonoSingleton<AudioManager>.Instance.Play(SFX_FRONT_END_MUSIC, AudioChannels.music, 0, true, true);
        // Pauses the gameplay channel while the menu music plays.
        MonoSingleton<AudioManager>.Instance.PauseChannel(AudioChannels.gameplay);

        CheckNoAds(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());

        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        if(gameSettings.gamePlaySettings.endlessDisabled)
        {
            m_challengeButton.SetActive(false);
        }

        // The flag swaps which localisation keys fill the two mode buttons, while each button
        // keeps its own handler.
        if(gameSettings.gamePlaySettings.switchEndlessChallengeName)
        {
            m_endlessText.text = TextManager.Get("StartScreen.ChallengesButton");
            m_challengeText.text = TextManager.Get("StartScreen.PlayButton");
        }else{
            m_endlessText.text = TextManager.Get("StartScreen.PlayButton");
            m_challengeText.text = TextManager.Get("StartScreen.PlayEndless");
        }

        // Subscribed on each enable and removed on disable, so they are never added twice.
        AdEvents.AdsAvailability += CheckNoAds;
        GeneralEvents.FacebookAccountSwapped += HandleFacebookAccountSwapped;
        GeneralEvents.SystemBackPressed += OnSystemBackButtonPressed;
        m_allowTap = true;
    }

    void HandleFacebookAccountSwapped()
    {
        // After an account swap, the settings panel closes and the ranking widget is cleared and
        // hidden, so rankings must be opened again.
        m_settingsObject.SetActive(false);
        m_rankingWidget.CleanUp();
        m_rankingObject.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GeneralEvents.FacebookAccountSwapped -= HandleFacebookAccountSwapped;
        GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
        AdEvents.AdsAvailability -= CheckNoAds;
    }

    private void CheckNoAds(bool avaliable)
    {
        // The availability argument is ignored; the button follows only the purchase state, shown
        // until No Ads is bought and hidden after.
        m_noAdsButton.SetActive(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_popupDailyChallenge != null)
        {
            m_popupDailyChallenge.ClosePopup();
        }

        DeviceCamera.CameraAuthorised -= HandleCameraAuthorised;
    }

    private void HandleShowRateApp()
    {
        GameObject popup = Instantiate(m_ratePopUpPrefab);
        // Passing false keeps the prefab's local layout under this screen instead of its world
        // position.
        popup.transform.SetParent(gameObject.transform, false);
    }

    public void SetScoreAndCup()
    {
        string cupID = SpillzSaveManager.Instance.GetActiveCup();
        int bestScore = SpillzSaveManager.Instance.GetEndlessScore(cupID);
        // A score of zero or below counts as no score and shows " -".
        if(bestScore <= 0)
        {
            m_highScore.text = " -";
        }else{
            m_highScore.text = bestScore.ToString();
        }

        // An equipped item of another accessor type makes the cast throw; a null result leaves the
        // icon and text as they were.
        SpillzInventoryItemAccessor cupAccessor = (SpillzInventoryItemAccessor) MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_THEME_CATEGORY);
        if(cupAccessor != null)
        {
            m_currentCupIcon.sprite = cupAccessor.displayImage;
            m_currentCupText.text = TextManager.Get(cupAccessor.localisationKey);
        }
    }

    public void OnChallengesPressed()
    {
        if (m_allowTap)
        {
            m_allowTap = false;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_START_CHALLENGES);
            // This replaces the screen rather than pushing over it; m_allowTap stays false until
            // OnEnable runs again.
            SpillzScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN);
            Dispatcher.SendEvent("adventure_pressed");
        }
    }

    public void OnEndlessModePressed()
    {
        if (m_allowTap)
        {
            m_allowTap = false;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_START_ENDLESS);
            SpillzScreenManager.ReplaceScreen(ScreenID.ENDLESS_CUP_SELECTION_SCREEN);
            Dispatcher.SendEvent("play_pressed");
        }
    }

    public void OnARPressed()
    {
        if (!m_allowTap)
        {
            return;
        }
        m_allowTap = false;
        Dispatcher.SendEvent("ar_pressed");

        // NOT_DETERMINED only asks for permission; the answer comes back through CameraAuthorised
        // to HandleCameraAuthorised. A status outside these cases returns with taps still blocked
        // until the next OnEnable.
        switch (DeviceCamera.GetCameraAuthorised())
        {
            case DeviceCamera.AccessStatus.NOT_DETERMINED:
                DeviceCamera.RequestCameraAuthorisation();
                break;

            case DeviceCamera.AccessStatus.RESTRICTED:
            case DeviceCamera.AccessStatus.DENIED:
                HandleCameraAuthorised(false);
                break;

            case DeviceCamera.AccessStatus.AUTHORISED:
                HandleCameraAuthorised(true);
                break;
            default:
                return;
        }
    }

    private void HandleCameraAuthorised(bool granted)
    {
        if (granted)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_AR);
            // The challenge screen is pushed on top, leaving this screen beneath it; the as-cast
            // gives null if the pushed screen is not a ChallengeScreen.
            ChallengeScreen screen = SpillzScreenManager.PushScreen(ScreenID.CHALLENGES_SCREEN) as ChallengeScreen;
            screen.SetARChallenges(true);
        } else {
            // On refusal, the camera notice is shown and taps are allowed again so the player can
            // pick another mode.
            m_arCameraAccessRequired.SetActive(true);
            m_allowTap = true;
        }
    }

    public void OnSettingsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_SETTINGS);
        Dispatcher.SendEvent("settings_opened");
        m_settingsObject.SetActive(true);
    }

    public void OnNoAdsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_NO_ADS);

        // When online, the No Ads panel opens and the event is sent; when offline, a no-connection
        // popup is loaded from its prefab path and no event is sent.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            Dispatcher.SendEvent("no_ads_pressed");
            m_noAdsObject.SetActive(true);
        }else{
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
    }

    public void OnRateUsPressed()
    {
        // Unlike OnNoAdsPressed, this uses the serialized popup, and the event at the end is sent
        // in both cases.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_noConnectionPopup.gameObject.SetActive(true);
        }else{
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_RATE_US);
            MonoSingleton<RateAppManager>.Instance.GoToRateUsPage();
        }
        Dispatcher.SendEvent("rate_us_home_pressed");
    }

    public void OnRankingPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_SHOW_RANKINGS);

        Dispatcher.SendEvent("ranking_pressed");
        m_rankingObject.SetActive(true);
        // The first callback tells FullScreenLoading a request was received and hides the widget;
        // the second, given a login type, shows the widget. The ranking panel is opened before
        // either callback runs.
        FacebookAuth.CheckReadPermissionsOrLogin(
            () =>
            {
                MonoSingleton<FullScreenLoading>.Instance.RequestReceived();
                m_rankingWidget.gameObject.SetActive(false);
            },
            (FacebookAuth.LoginType readConnectType) => 
            {
                m_rankingWidget.gameObject.SetActive(true);
            }
        );
    }

    private void GenerateCrossPromotion() {
        bool canShowFeaturedCrossPromotion = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURED);
        // Featured takes priority when its model is assigned and the manager allows that location,
        // with the logo passed as a visual dependency. Otherwise the ambient model is used if
        // assigned, and with neither, nothing is created.
        if (m_crossPromotionFeaturedModel != null && canShowFeaturedCrossPromotion)
        {
            var visualDependencyList = new List<CrossPromotion.VisualDependency>();
            visualDependencyList.Add(new CrossPromotion.VisualDependency(false, m_logo));
            Instantiate(m_crossPromotionFeaturedModel, m_crossPromotionFeaturedContainer.transform).GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.FEATURED, CROSS_PROMOLOCATION_FEATURE, visualDependencyList);
        } else if (m_crossPromotionAmbientModel != null)
        {
            Instantiate(m_crossPromotionAmbientModel, m_crossPromotionAmbientContainer.transform).GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION_AMBIENT, null);
        }
    }

    private void OnSystemBackButtonPressed()
    {
        var jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls the static QuiteGame on the activity object; this runs only while the screen is
        // enabled, since OnDisable unsubscribes the handler.
        activity.CallStatic("QuiteGame");
    }
}
