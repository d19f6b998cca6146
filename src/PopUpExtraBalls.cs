/*
 * Decides after repeated plays of a level whether to offer a rewarded video, and picks either an
 * extra-balls offer or a helper-cup offer from the settings, choosing at random when both are
 * enabled. TryShowPopUp must run first, since it stores the two reward callbacks and sets the
 * offer state. The popup hides itself when there is no network or no ad is available for the
 * chosen offer. A button asks the Android activity to show a video, and a finished video invokes
 * the matching callback. Every close sends an analytics choice, re-enables shape interaction and
 * hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Ads;
using Core.Utils;
using Core.Localisation;
using Core.Analytics;
using SpillzServerObjects;
using System.Collections.Generic;
using Application = UnityEngine.Application;

public class PopUpExtraBalls : SpillzBaseBehaviour {

    private const string EXTRA_BALLS_REWARD = "extra_balls";
    private const string HELPER_CUP_REWARD = "helper_cup";
    private const string SELECTED_AUDIO = "buttonClick";
    /// <summary>
    /// OFF, RANDOM and NUM are never displayed; SetVisualState hides the popup for any state other
    /// than EXTRA_BALLS or HELPER_CUP.
    /// </summary>
    private enum PopUpState
    {
        OFF,
        EXTRA_BALLS,
        HELPER_CUP,
        RANDOM,
        NUM
    }

    [SerializeField]
    List<GameObject> m_extraBallsVisuals;
    [SerializeField]
    List<GameObject> m_helperCupVisuals;

    [SerializeField]
    Text m_helperCupButtonText;
    [SerializeField]
    Text m_extraBallsButtonText;
    [SerializeField]
    Text m_extraBallsTitle;
    [SerializeField]
    Text m_helperCupTitle;

    PopUpState m_popUpState = PopUpState.OFF;

    System.Action m_onHelperCupPressedCallback;
    System.Action m_onExtraBallsPressedCallback;

    /// <summary>
    /// Set when a video finishes; Close reports it and then clears it.
    /// </summary>
    bool m_watchedVideo;

    protected override void Start()
    {
        base.Start();
        Debug.LogError(this.transform.name + "      ExtraBalls");
    }

    private bool TryShowBasedOnLevelPlays(int levelIndex)
    {
        int levelPlays = SaveDataManager.GetInt("extra_balls_level_played_", levelIndex.ToString(), 0);
        SpillzGameSettings.PopUpExtraBallsSettings extraBallsSettings = SpillzGameSettingsManager.Instance.GetGameSettings().popUpExtraBallsSettings;
        // With attemptsBeforePopUpShows 3 and showAfterEveryXAttempts 2, the popup shows at 3
        // plays, then only where plays minus 3 exceeds 3 and is even: 7, 9, 11 and so on; 5 plays
        // gives 2, which is not above 3, so it does not show.
        return (levelPlays == extraBallsSettings.attemptsBeforePopUpShows || ((levelPlays - extraBallsSettings.attemptsBeforePopUpShows > extraBallsSettings.attemptsBeforePopUpShows)
                && ((levelPlays - extraBallsSettings.attemptsBeforePopUpShows) % extraBallsSettings.showAfterEveryXAttempts == 0)));
    }
    public bool TryShowPopUp(int levelIndex, System.Action onHelperCupPressed,  System.Action onExtraBallsPressed)
    {
        bool show = TryShowBasedOnLevelPlays(levelIndex);

        if( show == false )
        {
            return false;
        }

        m_onHelperCupPressedCallback = onHelperCupPressed;
        m_onExtraBallsPressedCallback = onExtraBallsPressed;
        SpillzGameSettings.PopUpExtraBallsSettings extraBallsSettings = SpillzGameSettingsManager.Instance.GetGameSettings().popUpExtraBallsSettings;

        bool extraBallsAllowed = extraBallsSettings.extraBalls;
        bool helperCupAllowed = extraBallsSettings.helperCup;

        // Both offers disabled in settings: nothing shown.
        if (!( helperCupAllowed || extraBallsAllowed ) )
        {
            m_popUpState = PopUpState.OFF;
            return false;
        }
        else if (helperCupAllowed && !extraBallsAllowed)
        {
            m_popUpState = PopUpState.HELPER_CUP;
        }
        else if (!helperCupAllowed && extraBallsAllowed)
        {
            m_popUpState = PopUpState.EXTRA_BALLS;
        }
        else
        {
            m_popUpState = PopUpState.RANDOM;
        }

        // When both are allowed, a coin flip picks one, so each offer shows about half the time.
        if( m_popUpState == PopUpState.RANDOM)
        {
            if ( Random.value < 0.5f)
            {
                m_popUpState = PopUpState.EXTRA_BALLS;
            }
            else
            {
                m_popUpState = PopUpState.HELPER_CUP;
            }
        }

        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        bool canShowAd;
        if (m_popUpState == PopUpState.HELPER_CUP)
        {
            canShowAd = AdsManager.Instance.CanShowUserRequestedAd(HELPER_CUP_REWARD);
        }
        else
        {
            canShowAd = AdsManager.Instance.CanShowUserRequestedAd(EXTRA_BALLS_REWARD);
        }

        // Without a network or an available rewarded ad for the chosen offer, the popup hides and
        // the caller gets false; the callbacks stored above stay set.
        if ( !hasConnection || !canShowAd)
        {
            this.gameObject.SetActive(false);
            return false;
        }

        SetVisualState();

        return true;
    }

    void SetVisualState()
    {
        switch (m_popUpState )
        {
            case PopUpState.EXTRA_BALLS:
                ExtraBallsSetUp();
                break;
            case PopUpState.HELPER_CUP:
                HelperCupSetUp();
                break;
            default:
                this.gameObject.SetActive(false);
                break;
        }
    }

    private void ExtraBallsSetUp()
    {
        foreach( var go in m_extraBallsVisuals)
        {
            go.SetActive(true);
        }
        foreach (var go in m_helperCupVisuals)
        {
            go.SetActive(false);
        }
        this.gameObject.SetActive(true);

        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // The localized format string gets the challenge spout ball count as its first argument.
        m_extraBallsButtonText.text = string.Format(TextManager.Get("Powerup.StartWithMoreBalls"), gameSettings.numBallsInChallengeSpout);
        m_extraBallsTitle.text = TextManager.Get("ExtraBallsPopUp.ExtraBalls");
    }

    private void HelperCupSetUp()
    {
        foreach (var go in m_extraBallsVisuals)
        {
            go.SetActive(false);
        }
        foreach (var go in m_helperCupVisuals)
        {
            go.SetActive(true);
        }
        this.gameObject.SetActive(true);

        m_helperCupButtonText.text = TextManager.Get("ExtraBallsPopUp.BumperCupButton");
        m_helperCupTitle.text = TextManager.Get("ExtraBallsPopUp.BumperCup");
    }

    public void OnHelperCupPressed()
    {
        // The state is set again from the pressed button so HandleAdFinished invokes the matching
        // callback; the Android activity's showVideo is called with this object's name.
        m_popUpState = PopUpState.HELPER_CUP;
        AndroidJavaObject mainActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        mainActivity.Call("showVideo", new object[] { this.gameObject.name });
    }

    public void OnExtraBallPressed()
    {
        m_popUpState = PopUpState.EXTRA_BALLS;
        AndroidJavaObject mainActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        mainActivity.Call("showVideo", new object[] { this.gameObject.name });
    }

    void ShowNoConnection()
    {
        GameplayEvents.SendShowNoConnection(true);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        // Only a fully watched video grants the reward; any other result leaves the popup open.
        if (result == AdsManager.VideoResult.Finished)
        {
            HandleAdFinished();
        }
    }

    /// <summary>
    /// m_watchedVideo holds until the popup closes, so that close reports "watch_vid".
    /// </summary>
    private void HandleAdFinished()
    {
        m_watchedVideo = true;
        switch (m_popUpState)
        {
            case PopUpState.EXTRA_BALLS:
                if (m_onExtraBallsPressedCallback != null)
                {
                    m_onExtraBallsPressedCallback.Invoke();
                }
                break;
            case PopUpState.HELPER_CUP:
                if (m_onHelperCupPressedCallback != null)
                {
                    m_onHelperCupPressedCallback.Invoke();
                }
                break;
        }

        // The callback runs before Close, so the reward is granted before analytics are sent and
        // the popup hides.
        Close();
    }


    public void NoThanks()
    {
        Close();
    }

    private void SendAnalytics()
    {
        // States other than EXTRA_BALLS and HELPER_CUP send no event.
        switch( m_popUpState)
        {
            case PopUpState.EXTRA_BALLS:
                SendExtraBallsAnalytic();
                break;
            case PopUpState.HELPER_CUP:
                SendHelperCupAnalytic();
                break;
        }
    }

    private void SendHelperCupAnalytic()
    {
        Dispatcher.SendEvent("helper_cup_popup", new Dispatcher.Param
        {
            name = "choice",
            value = m_watchedVideo ? "watch_vid" : "no_thanks"
        });
    }

    private void SendExtraBallsAnalytic()
    {
        Dispatcher.SendEvent("extra_balls_offered_popup", new Dispatcher.Param
        {
            name = "choice",
            value = m_watchedVideo ? "watch_vid" : "no_thanks"
        });
    }

    void Close()
    {
        // Analytics go out before the flag reset, so the event still sees whether the video was
        // watched; shape interaction is then turned back on.
        SendAnalytics();
        m_watchedVideo = false;
        GameplayEvents.SendShapeInteractionEvent(true);
        this.gameObject.SetActive(false);
    }
}
