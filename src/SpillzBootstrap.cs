using Core.Analytics;
using Core.Debugging;
using Core.Utils;
using Kanga.Facebook;
using Kanga.Market;
using UI;
using Core.Events;
using Core.Diagnostics;
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.Ads;
using Core.GDPR;
using Core.Localisation;
using Kanga;
using Prefabs.Video;
using Application = UnityEngine.Application;

public class SpillzBootstrap : MonoSingleton<SpillzBootstrap>
{
    [SerializeField]
    private Canvas m_rootCanvas;
    [SerializeField]
    private Canvas m_gameplayCanvas;
    [SerializeField]
    private UI.Screen m_firstScreen;

    [SerializeField] private GameObject m_audioManager;
    [SerializeField] private GameObject m_accelControls;
    [SerializeField] private GameObject m_themeManager;

    [SerializeField] private GDPRData m_gdprData;

    private List<string> m_fbPermissions;
    long m_sessionLaunchedTime;

    private bool m_slowDevice = false;

    public bool slowDevice {
        get {
            return m_slowDevice;
        }
        set {
            m_slowDevice = value;
        }
    }


    public SpillzBootstrap ()
    {
        m_fbPermissions = new List<string> ();
        m_fbPermissions.Add ("user_friends");
    }
    protected override void Init ()
    {
        // this is the app launch time... so we can work out sessions durations
        m_sessionLaunchedTime += Date.GetEpochTimeMills ();

        AppDelegateLoudspeaker.ReceivedMemoryWarning += MemWarning;
    }

    void MemWarning ()
    {
        // clear server caches
        SpillzServer.Instance.ClearCache ();

        GC.Collect ();
    }

    protected override void Awake ()
    {
        base.Awake ();

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            Application.targetFrameRate = 60;
        }

        Core.Debugging.Debugger.Init (typeof(SharedSystems.Systems));

        var debugPluginTypeName = "UnversionedClass";
        var debugPluginType = Type.GetType (debugPluginTypeName);
        if (debugPluginType != null) {
            Activator.CreateInstance (debugPluginType);
        }

        SpillzServer.Instance.Touch ();
        var gameSettingsManager = SpillzGameSettingsManager.Instance;
        gameSettingsManager.Touch ();
        gameSettingsManager.GetGameSettings ();
#if KANGA
        // initialize facebook SDK
        if (!Facebook.Unity.FB.IsInitialized) {
            Facebook.Unity.FB.Init (FBInitCallback, FBOnHideUnity);
        } else {
            Facebook.Unity.FB.ActivateApp ();
            FacebookAuth.UpdateFacebookData ();
        }
#endif

        SpillzSaveManager.Instance.Touch ();

        #region Build and install AuthDetails
        if (String.IsNullOrEmpty (SpillzServer.Instance.AuthDetails.authPlayerId)) {
			Core.Analytics.Handler.Initialize (null);
		} else {
			Core.Analytics.Handler.Initialize (SpillzServer.Instance.AuthDetails.authPlayerId);
		}
		#endregion
		
		AssignEventsToAnalyticsHandler ();
		
        TextManager.Initialize ();

        PlayerHandler.Instance.Touch ();

        LevelManager.Instance.RequestAllLevels ();
        LevelManager.Instance.SetGameMode (LevelManager.GameMode.MENU);

        Accelerometer.Instance.Touch ();

        // Clear local push notifications
        LocalPushNotification.CancelAllLocalNotifications ();

        // create the audio manager
        if (!GameObject.Find ("AudioManager")) {
            Instantiate (m_audioManager);
        }
        Instantiate (m_themeManager);

        ScreenManager.Instance.Touch ();

        ProductManager.Instance.Touch ();
        ProductManager.Instance.RegisterProducts (new SpillzProducts ());

        GameSettingsUtils.Instance.Touch ();
        DeviceSettingsManager.Instance.Touch ();
        InventoryItemManager.Instance.Touch ();
        Core.XP.XPManager.Instance.Touch ();

        RateAppManager.Instance.SetPopupScreen (ScreenID.CHALLENGES_MAP_SCREEN);

        // Add cross promotion initialisation here as bootstrap is only loaded once at the start of the program
        // and exists until killed.
        CrossPromotionManager.Instance.Touch ();
        CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds (CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS);
        CrossPromotionBanner.ConfigureCrossPromotionBannerAds (CrossPromotionLocations.BANNER);

        ScreenManager.Instance.SetRootCanvas (m_gameplayCanvas);
        ScreenManager.Instance.PushScreen (m_firstScreen, false);

        LegacySaveSystem.Instance.Touch ();

        ChallengesDataManager.Instance.Touch ();

        int sessionsPlayed = SaveDataManager.GetInt ("sessions_played", 0);
        SaveDataManager.SetInt ("sessions_played", sessionsPlayed + 1);

        int sessionsPlayedThisVersion = SaveDataManager.GetInt ("sessions_played_this_version", 0);
        SaveDataManager.SetInt ("sessions_played_this_version", sessionsPlayedThisVersion + 1);

        GDPRManager.Instance.SetGDPRData(m_gdprData);
        GDPRManager.Instance.CheckGPDR();

        AppsFlyerSetup.Instance.Touch();
    }
void AssignEventsToAnalyticsHandler(){
		
	}
	
	protected override void Update ()
	{
		base.Update ();
		// Poll and see if the Android Back Button is pressed:
	    if (UnityEngine.Input.GetKeyDown (KeyCode.Escape)) {
	        GeneralEvents.SendSystemBackPressedEvent ();
	    }		
	}
	

	#region FB Login/SDK
	public List<string> GetFacebookPermissions ()
	{
		return m_fbPermissions;
	}
	#endregion
	
	#region lifecycle
	public void OnApplicationPause (bool paused)
	{	
		if (paused) {
			// track the length of the session, including
            // up until the app has been paused.
            long sessionEndTime = Date.GetEpochTimeMills ();
            long sessionLength = sessionEndTime - m_sessionLaunchedTime;
            // if for some reason we've paused twice
            // we might record a silly session, so protect
            // against that.
            if (sessionLength > 1000) {
            	Dispatcher.SendEvent (Events.SESSION_LENGTH, new Dispatcher.Param[] {
					new Dispatcher.Param { name = "start_time", value = m_sessionLaunchedTime },
					new Dispatcher.Param { name = "end_time", value = sessionEndTime },
					new Dispatcher.Param { name = "session_length", value = sessionLength } });
            }
            AnalyticUAEvents.EndYTimeSpentInXHours();

           Handler.FlushSession ();
		} else {
			// the next session is timed from the resume
			m_sessionLaunchedTime = Date.GetEpochTimeMills ();
			if (Facebook.Unity.FB.IsInitialized){
				Facebook.Unity.FB.ActivateApp ();
			}
            AdsManager.Instance.LockScreen(); // At start of the game ads are locked so no ads shows at first launch, but this is first method called when you come back from background, not normal launch
            AnalyticUAEvents.TryToSendEventYSessionsInXHours();
            AnalyticUAEvents.BeginYTimeSpentInXHours();
		}
	}
	#endregion
    
    #region Respond to Facebook login changes
    private void FBInitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
			FacebookAuth.TryReLogin ();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void FBOnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }
    #endregion
    
	public Canvas GetRootCanvas ()
	{
		return m_rootCanvas;
	}
}

public class SpillzProducts : Products
{
    public enum Product
    {
        NO_ADS = 0,
        CUP_BEGINNER,
        CUP_CIRCULAR,
        CUP_DECAGON,
        CUP_DUODECAGON,
        CUP_HEXAGON,
        CUP_SLIMJIM,
        CUP_STAR,
        NUM
    }

    public const string NO_ADS_CLIENT_ID = "spillz_no_ads";

    private static string[] s_clientID = new string[] {
        "cup_beginner", // CUP_BEGINNER
        "cup_circular", // CUP_CIRCULAR
        "cup_decagon", // CUP_DECAGON
        "cup_duo_decagon", // CUP_DUODECAGON
        "cup_hexagon", // CUP_HEXAGON
        "cup_regular", // CUP_REGULAR
        "cup_slim_jim", // CUP_SLIM_JIM
		"cup_star", // CUP_STAR
    }; 

    public override string GetNoAdsProduct ()
    {
        return NO_ADS_CLIENT_ID;
    }

    public static string GetEnumName (int index)
    {
        return ((Product)index).ToString ();
    }

    public static string[] GetNonConsumableProductNames ()
    {
        string[] productNames = new string[(int)Product.NUM];
        for (int index = 0; index < (int)Product.NUM; index++) {
            productNames[index] = s_clientID[index];
        }
        return productNames;
    }

    public static string GetProductName (int index)
    {
        return s_clientID[index];
    }
}
