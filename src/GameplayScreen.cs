/*
 * Runs the in-game HUD for one play session in endless, challenge (timed or untimed), AR,
 * daily-challenge and first-play tutorial modes. Configure sets the mode flags, camera behaviour
 * and widgets for a freshly loaded arena. Update then reads the cup's ball count each frame,
 * advances either the endless distance tracking or the challenge countdown, and takes screenshots.
 * Runs end through event handlers and coroutines: LevelFinished leads to StopCountBallsTimer for
 * challenges, and EndlessCountdown ends an endless run once the cup holds too few balls. Retry,
 * quit and continue buttons destroy the arena, try interstitial ads, send analytics, and then
 * either call Configure again or replace screens. Shared flags such as m_stopCounting,
 * m_shouldDecreaseTimer and m_pauseTime decide what Update does on each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Kanga;
using Core.Audio;
using Kanga.Utils;
using Core.Analytics;
using Core.Utils;
using Core.Localisation;
using Core.Events;
using Date = Core.Utils.Date;
using Param = Core.Analytics.Dispatcher.Param;
using Core.Ads;
using Core.Facebook;
using KangaObjects;
using KangaServer;
using Application = UnityEngine.Application;

public class GameplayScreen : UI.XPBarScreen, LeaderboardServer.IDelegate
{
    /// <summary>
    /// Starting second for the countdown beeps. It is the default for m_warningTimer and the first
    /// value of m_warningIndex, which DecreaseTimer counts down by one per beep.
    /// </summary>
    private const int WARNING_START = 10;
    private const string ANIM_SCALE_TIMER = "TUILargeToSmall";
    private const string ANIM_PULSE_TIMER = "Pulse";
    private const string ANIM_WARNING = "TUITimeWarning";
    private const string ANIM_WARNING_END = "TUITimeWarningEnd";
    private const string ANIM_GAME_OVER = "TUITimeOut";
    /// <summary>
    /// Egg timer state. Its animator speed is set to the reciprocal of the level's required time,
    /// so a 60-second level plays it at speed 1/60.
    /// </summary>
    private const string EGG_TIMER = "EggTimerSequence";
    private const string ANIM_TIMER_ENTRY = "TUITransEntry";
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_CHALLENGE_REACHED_LEVEL_END = "ChallengeCountdown";
    private const string ANIM_CHALLENGE_TIME_LOST = "ChallengeTimeLost";
    private const string ANIM_POWERUP_INTRO = "PowerUpIntro";
    private const string ANIM_POWERUP_OUTRO = "PowerUpOutro";
    private const string ANIM_POWERUP_EXPIRING = "PowerUpExpiring";
    private const string ANIM_FLICKER = "Flicker";
    /// <summary>
    /// PlayerPrefs counter, raised each time a non-tutorial challenge ends with at least one star.
    /// The running total is passed to the menu observer trigger.
    /// </summary>
    public const string CHALLENGES_BEATEN_KEY = "challenges_beaten";
    private const string USED_CONTINUE = "usedContinue";
    private const string IS_ENDLESS = "isEndless";
    private const string GAME_OVER_ANIM = "GameOverContinue2Retry";
    private const string GAME_OVER_ANIM_NO_VIDEO = "GameOverContinueNoVideo";
    /// <summary>
    /// Despite the ANIM prefix, this and USED_CONTINUE and IS_ENDLESS are bool parameter names on
    /// m_endlessOverUIAnim, set through SetBool. GAME_OVER_ANIM and GAME_OVER_ANIM_NO_VIDEO are
    /// state names played directly.
    /// </summary>
    private const string GAME_OVER_ANIM_FREE_AD_CONTINUE_USED = "usedFreeContinue";

    /// <summary>
    /// Configure re-initialises this for every run, and Update feeds it the ball count each frame.
    /// When it asks for a capture, Update takes the single final screenshot for the run.
    /// </summary>
    private ShareMomentCheck m_shareMomentCheck = new ShareMomentCheck();

    /// <summary>
    /// Length of the window after a retry in which m_isRetryPressed blocks repeated game-over
    /// retries and keeps UpdateEndless from starting a new countdown.
    /// </summary>
    private const float RETRY_TIME_DELAY = 0.1f;
    /// <summary>
    /// Used in two places. StopCountBallsTimer waits this long after a level finishes before
    /// counting stars, and DisableShapeInteracion uses it as its window before it turns input off.
    /// </summary>
    private const float WAIT_TIME = 3f;
    /// <summary>
    /// After the endless game-over UI appears, the player gets this many seconds to get back above
    /// the minimum ball count.
    /// </summary>
    private const float COUNTDOWN_TIME = 2f;
    /// <summary>
    /// Delay between the ball count falling below the minimum and the endless game-over UI
    /// appearing. No recovery check runs during it.
    /// </summary>
    private const float GRACE_TIME = 1f;
    /// <summary>
    /// PlayerPrefs value for how many endless plays remain before a bonus spin. A missing value
    /// reads as -1, meaning the first-spin delay from settings has not been applied yet.
    /// </summary>
    private const string KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN = "num_Endless_Plays_Until_Next_Bonus_Spin";
    /// <summary>
    /// Prefix for a per-level play counter. SaveDataManager combines it with the level index
    /// string, so level 4 has its own count.
    /// </summary>
    private const string KEY_NUMBER_OF_LEVELS_PLAYED_PER_LEVEL = "extra_balls_level_played_";
    /// <summary>
    /// Raised in OnLevelFinished when the stored star count for the level is zero or less.
    /// </summary>
    private const string KEY_NUMBER_OF_LEVELS_SINCE_FREE_PRIZE = "number_of_levels_since_free_prize_shown";
    private const string KEY_TIMES_BEATEN = "TIMES_BEATEN";
    /// <summary>
    /// Total interstitials started, raised by IncrementViewedInterstitialsCount.
    /// </summary>
    private const string KEY_NO_INTERSTITIALS_VIEWED = "number_of_interstitials_viewed";
    /// <summary>
    /// Endless plays since the last interstitial. IncrementGamesPlayed raises it and
    /// InterstitialStartedShow sets it back to 0.
    /// </summary>
    private const string KEY_GAMES_SINCE_LAST_INTERSTITIAL = "games_since_last_interstitial";
    /// <summary>
    /// Challenge plays since the last interstitial. It is reset alongside a stored timestamp
    /// whenever an interstitial starts outside endless mode.
    /// </summary>
    private const string KEY_GAMES_SINCE_LAST_CHALLENGE_INTERSTITIAL = "challenges_since_last_interstitial";
    private const string CATEGORY_BACKGROUND = "background";
    private const string CATEGORY_BALLS = "balls";
    private const string CATEGORY_BLOCKS = "blocks";

    /// <summary>
    /// Menu music. Awake pauses it while the gameplay channel below is unpaused.
    /// </summary>
    private const int MUSIC_CHANNEL = 1;
    /// <summary>
    /// All one-shot UI sounds in this screen play on this channel.
    /// </summary>
    private const int UI_CHANNEL = 2;
    private const int MUSIC_GAMEPLAY_CHANNEL = 3;

    private const string SFX_PAUSE_OPEN = "pause";
    private const string SFX_PAUSE_CLOSE = "buttonClick";
    private const string SFX_PRESSED_QUIT = "back";
    private const string SFX_PRESSED_RETRY = "buttonClick";
    private const string SFX_CONTINUE_PRESSED = "start";
    private const string SFX_NO_THANKS_PRESSED = "buttonClick";
    private const string SFX_PRESSED_BONUS_SPINNER_BUTTON = "buttonClick";
    private const string SFX_TIME_UP = "loseCountdownEnd";
    private const string SFX_TIME_OVER = "timesUp";
    private const string SFX_COUNT_DOWN = "countDown";
    /// <summary>
    /// Added to the remaining time before truncation, so each countdown beep and the F0 display
    /// change together at the half second (see DecreaseTimer).
    /// </summary>
    private const float SFX_COUNT_DOWN_TIMER_ADJUSTMENT = 0.5f;
    private const string CROSS_PROMOLOCATION_FEATURE = "GameOverScreenFeature";
    private const string CROSS_PROMOLOCATION_AMBIENT = "GameOverScreenAmbient";

    /// <summary>
    /// At most one cross-promotion instance at a time. GenerateCrossPromotion creates it only while
    /// this is null, and OnRetryPressed destroys and clears it.
    /// </summary>
    private GameObject m_crossPromotionObject;

    [SerializeField]
    private Text m_numBallsInCup;
    [SerializeField]
    private Text m_distanceTravelled;
    [SerializeField]
    private GameObject m_pauseUI;
    [SerializeField]
    private GameObject m_pauseButton;
    /// <summary>
    /// Set in the Inspector. Copied into m_warningIndex by Configure and ResetTimeElements, so the
    /// beeps start again from this second on every run.
    /// </summary>
    [SerializeField]
    private int m_warningTimer = WARNING_START;
    [SerializeField]
    private EndlessOverWidget m_endlessOverUI;
    [SerializeField]
    private Animator m_endlessOverUIAnim;
    [SerializeField]
    private BonusButtonSpin m_bonusSpinButton;
    [SerializeField]
    private PowerupTimer m_powerUpTimer;
    [SerializeField]
    private GameObject m_newDistanceUI;
    [SerializeField]
    private GameObject m_challengeCompleteUI;
    [SerializeField]
    private GameObject m_arStartScreen; // The "Press anywhere to start" screen when platform is placed down
    [SerializeField]
    private GameObject m_arDetectingSurface; // The Detecting surfaces for AR mode
    [SerializeField]
    private Button m_continueButton;
    [SerializeField]
    private StarRequirementPopup m_starRequirement;
    [SerializeField]
    private MilestoneWidget m_milestonePrefab;
    /// <summary>
    /// Screen-space offset added to every milestone's y position in CreateSingleMilestone and
    /// UpdateEndless.
    /// </summary>
    [SerializeField]
    private float m_milestonOffsetY;
    [SerializeField]
    private StarsWidget m_starsWidget;
    [SerializeField]
    private Text m_challengeCompleteLevelSelectText;
    [SerializeField]
    private Button m_challengeCompleteRetryButtonObject;
    [SerializeField]
    private Image m_challengeCompleteRetryButtonImage;
    [SerializeField]
    private Text m_challengeCompleteRetryButtonText;
    [SerializeField]
    private UI.Screen m_startScreen;
    [SerializeField]
    private ChallengeComplete m_challengeComplete;
    [SerializeField]
    private Text m_pauseLevelText;
    [SerializeField]
    private Text m_startLevelText;
    [SerializeField]
    private GameObject m_dontDropGO;
    [SerializeField]
    private Text m_dontDropTextFirstLine;
    [SerializeField]
    private Text m_dontDropTextSecondLine;
    [SerializeField]
    private Transform m_messageBoxContainer;
    [SerializeField]
    private GameObject m_prefabFtueHand;
    [SerializeField]
    private FTUEPhoneTilt m_prefabFtueAccelControl;
    [SerializeField]
    private Animator m_dontDropAnim;
    [SerializeField]
    private Text m_highScoreText;
    [SerializeField]
    private StarRequirementWidget m_gameplayStarReqs;
    [SerializeField]
    private PopupShareMomentSpillz m_shareMomentPopupPrefab;
    [SerializeField] private BonusSpinner m_bonusSpinner;
    [SerializeField] private Text m_timerDisplayText;
    [SerializeField] private GameObject m_timerGameObject;
    [SerializeField] private GameObject m_eggTimer;
    [SerializeField] private ChallengeSpout m_challengeSpout;
    [SerializeField] private RectTransform m_screenShotFrame;
    [SerializeField] private GameObject m_quickRestart;
    [SerializeField] private GameObject m_crossPromotionAmbientContainer;
    [SerializeField] private GameObject m_crossPromotionAmbientContainerEndless;
    [SerializeField] private GameObject m_crossPromotionAmbientModel;
    [SerializeField] private GameObject m_crossPromotionFeaturedContainer;
    [SerializeField] private GameObject m_crossPromotionFeaturedContainerEndless;
    [SerializeField] private GameObject m_crossPromotionFeaturedModel;
    [SerializeField] private GameObject m_popUpNoConnection;
    [SerializeField] private PopUpExtraBalls m_popUpExtraBalls;
    [SerializeField] private GameObject m_shareMomentContainer;
    [SerializeField] private DailyChallengeStart m_dailyChallengeStart;
    [SerializeField] private DailyChallengeEnd m_dailyChallengeEnd;
    [SerializeField] private GameObject m_pauseRetry;

    /// <summary>
    /// Distance markers for endless runs, built from the leaderboard or the personal best.
    /// RemoveMilestones destroys them and clears the list.
    /// </summary>
    private List<MilestoneWidget> m_milestones;
    private Arena m_arena;
    private Texture2D m_textureSnap;

    /// <summary>
    /// Last ball count read from the cup. Update refreshes it unless m_stopCounting is set, so it
    /// keeps its final value for star and result logic.
    /// </summary>
    private int m_numBalls;
    private int m_distance;
    /// <summary>
    /// Distance at which spouts last opened. UpdateEndless raises it by m_newBallsDistance each
    /// time the next threshold is passed, and an endless retry resets it to 0.
    /// </summary>
    private int m_lastNewBalls;
    /// <summary>
    /// Personal best, loaded from the save manager in ConfigureEndless. It is raised and saved at
    /// the end of a record run.
    /// </summary>
    private int m_bestDistance;
    /// <summary>
    /// Reset on every Configure and raised per shape pressed. Update takes the first screenshot
    /// once this reaches 2.
    /// </summary>
    private int m_shapesPoppedCount;
    private bool m_gotFinalScreenShot;
    private bool m_isAR;
    private bool m_isEndless;
    /// <summary>
    /// Cleared when the endless low-ball window runs out. OnPausePressed does nothing until a
    /// continue or retry sets it again.
    /// </summary>
    private bool m_allowPause = true;
    /// <summary>
    /// Freezes the ball count and the endless distance. It is set on pause and when a run ends, and
    /// cleared on resume, continue and retry.
    /// </summary>
    private bool m_stopCounting;
    /// <summary>
    /// True once a continue has been used in this endless run. It picks the game-over animator
    /// branch and is reported in analytics.
    /// </summary>
    private bool m_usedContinue;
    private bool m_freeContinueUsed;
    private bool m_isRetryPressed;
    private bool m_isDailyChallenge;
    /// <summary>
    /// Result of AdvanceBonusSpinCounter for the current endless run.
    /// </summary>
    private bool m_isTimeToDoBonusSpin;
    private bool m_ftueMode;

    private CameraTracker m_camera;
    /// <summary>
    /// Coroutine handles are kept so OnRetryPressed can stop them mid-run.
    /// </summary>
    private IEnumerator m_starsCoroutine;
    private IEnumerator m_endlessOverCoroutine;
    private IEnumerator m_disableInput;
    private FtueHand m_ftueHand;
    /// <summary>
    /// Replaced by the funnelDistance game setting on every Configure. The initial 10 only applies
    /// before then.
    /// </summary>
    private int m_newBallsDistance = 10;
    /// <summary>
    /// Next whole second for a countdown beep. DecreaseTimer lowers it after each beep.
    /// </summary>
    private int m_warningIndex = WARNING_START;
    private SpillzServerObjects.SpillzGameSettings m_settings;
    private bool m_isPlatformPlaced;
    private bool m_quit;
    /// <summary>
    /// Guards EndlessCountdown so only one runs at a time. Both of its exits clear it, and so does
    /// OnRetryPressed.
    /// </summary>
    private bool m_startedCountingDown;
    /// <summary>
    /// While true, m_timer does not advance. It starts true so daily-challenge time only counts
    /// after StarReqClicked clears it, and pausing and the results step set it again.
    /// </summary>
    private bool m_pauseTime = true;
    private PopupShareMomentSpillz m_popupShareMoment;
    private bool m_helperCupUsed;
    private bool m_challengeSpountBallsTaken;
    private LeaderboardServer m_leaderboardServer;

    /// <summary>
    /// Seconds left on a timed challenge. ConfigureChallenge and ResetTimeElements load it and
    /// DecreaseTimer lowers it.
    /// </summary>
    private float m_challengeTimer = 0f;
    /// <summary>
    /// Allows DecreaseTimer to count down. It is switched by the start methods, AR surface events,
    /// pause, level finish and time-out.
    /// </summary>
    private bool m_shouldDecreaseTimer = false;
    /// <summary>
    /// Remembers whether the countdown was running when the game paused, so resuming only restarts
    /// a countdown that was already running.
    /// </summary>
    private bool m_timerRunningWhenPaused = false;
    private bool m_tenSecondsWarningShown = false;
    private bool m_canCancelTimerWarningAnim = false;
    private bool m_alreadyPlayedNewHighScoreAnim;
    /// <summary>
    /// Seconds of play used for the daily-challenge result. Configure sets it to 0 for daily
    /// challenges and Update adds frame time while m_pauseTime is false.
    /// </summary>
    private float m_timer;

    protected override void Awake()
    {
        // Every subscription here is removed in OnDestroy except ShowNoConnection's, which is
        // removed at the end of that method. Keep the two lists in step so destroyed screens are
        // not called.
        GameplayEvents.LevelFinished += HandleLevelFinished;

        AREvents.SurfaceDetected += HandleARSurfaceDetectedEvent;
        AREvents.SurfaceLost += HandleARSurfaceLostEvent;
        AREvents.PlatformPlaced += HandlePlatformPlacedEvent;
        GameplayEvents.ShapePressed += HandleShapePressed;
        KangaEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        GameplayEvents.GamePaused += HandleGamePaused;
        GameplayEvents.ShowNoConnection += ShowPopUpNoConnection;

        // The pause button stays hidden until the first tutorial play has been completed.
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            m_pauseButton.SetActive(false);
        }

        m_milestones = new List<MilestoneWidget>();
        m_camera = MonoSingleton<LevelManager>.Instance.GetCameraTracker();

        // Switches from menu music to gameplay music straight away, with no fade.
        MonoSingleton<AudioManager>.Instance.PauseChannel(MUSIC_CHANNEL, 0f);
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings();
    }

    protected override void Start()
    {
        Debug.LogError(transform.name + "         GameplayScreen");

        base.Start();

        // During the first play the tutorial level gets the tips container. Otherwise banners are
        // shown unless this is a daily challenge, which turns them on later in StarReqClicked, or
        // the device is flagged as slow.
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            MonoSingleton<FtueSystem>.Instance.GetFtueLevel().SetMessageBoxContainer(m_messageBoxContainer);
        }
        else if (!m_isDailyChallenge)
        {
            MonoSingleton<AdsManager>.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);
        }


        if (m_isAR)
        {
            HideXPBar(true);
        }

        // Quick restart needs the settings flag, a non-endless and non-AR level, and a level index
        // of 0 or more. An index of -1 hides it, and so does daily-challenge mode.
        bool quickRestartEnabledInSettings = m_settings.gamePlaySettings.quickRestart && !MonoSingleton<LevelManager>.Instance.IsCurrentLevelEndless() && !m_isAR && MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() > -1;
        m_quickRestart.SetActive(quickRestartEnabledInSettings && (MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.DAILY_CHALLENGE));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_arena != null)
        {
            Destroy(m_arena.gameObject);
        }

        GameplayEvents.LevelFinished -= HandleLevelFinished;

        AREvents.SurfaceDetected -= HandleARSurfaceDetectedEvent;
        AREvents.SurfaceLost -= HandleARSurfaceLostEvent;
        AREvents.PlatformPlaced -= HandlePlatformPlacedEvent;
        GameplayEvents.ShapePressed -= HandleShapePressed;
        KangaEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        GameplayEvents.GamePaused -= HandleGamePaused;

        GameplayEvents.ShowNoConnection -= ShowPopUpNoConnection;
    }

    /// <summary>
    /// Only refreshes the cached settings object. Values already copied from it in Configure, such
    /// as m_newBallsDistance and the instruction texts, keep their old values until the next
    /// Configure.
    /// </summary>
    private void HandleRecievedGameSettings()
    {
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings();
    }

    /// <summary>
    /// Only offered in plain challenges, not in AR, endless, tutorial or daily-challenge runs. If
    /// the star-requirement panel is hidden, shape interaction is turned on only when TryShowPopUp
    /// returns false, so a shown popup keeps input blocked.
    /// </summary>
    public void TryShowExtraBalls()
    {
        if (!m_isAR && !m_isEndless && !m_ftueMode && !m_isDailyChallenge)
        {
            int currentLevelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();

            bool showExtraBalls = m_popUpExtraBalls.TryShowPopUp(currentLevelIndex, OnHelpCupPressed, OnExtraBallsPressed);

            if (!m_starRequirement.gameObject.activeInHierarchy)
                GameplayEvents.SendShapeInteractionEvent(!showExtraBalls);
        }
    }

    /// <summary>
    /// Marks the spout balls as taken, so SendGameFinishedAnalytics reports the settings' spout
    /// ball count as extra_balls_taken.
    /// </summary>
    private void OnExtraBallsPressed()
    {
        m_challengeSpout.OnExtraBallsPopUpPressed();
        m_challengeSpountBallsTaken = true;
    }

    private void OnHelpCupPressed()
    {
        // From now on, analytics report the cup type as "helperCup" instead of the equipped cup's
        // key.
        m_helperCupUsed = true;
        ChangeCurrentCup();
    }

    private void ChangeCurrentCup()
    {
        m_arena.SwapCup();
    }

    /// <summary>
    /// Raises the per-level play counter. Configure calls this before it updates m_isAR,
    /// m_isEndless and m_ftueMode, so the flags read here are the ones from the previous Configure
    /// call, and all are false on the first call.
    /// </summary>
    private void PlayedLevel()
    {
        if (!m_isAR && !m_isEndless && !m_ftueMode)
        {
            string index = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex().ToString();
            int playedLevelCount = SaveDataManager.GetInt(KEY_NUMBER_OF_LEVELS_PLAYED_PER_LEVEL, index, 0);
            playedLevelCount++;
            SaveDataManager.SetInt(KEY_NUMBER_OF_LEVELS_PLAYED_PER_LEVEL, index, playedLevelCount);
        }
    }

    /// <summary>
    /// Called for each new run, including retries from OnRetryPressed and the tutorial reload in
    /// StopCountBallsTimer. It resets per-run state, picks a setup path for the mode, and then
    /// fills in texts and callbacks that every mode shares.
    /// </summary>
    public void Configure(Arena arena, bool isAR = false, bool isEndless = false, bool skipIntro = false, bool isRetry = false)
    {
        PlayedLevel();

        // Clears the countdown warning state, so the beeps and the ten-second warning play again
        // in the new run.
        m_warningIndex = m_warningTimer;
        m_tenSecondsWarningShown = false;
        m_canCancelTimerWarningAnim = false;
        if (!m_starRequirement.gameObject.activeInHierarchy)
            MonoSingleton<AudioManager>.Instance.UnpauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);
        // This class only ever sets the flag to true. Once a daily challenge has been configured,
        // it stays true for the life of this screen.
        if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.DAILY_CHALLENGE)
            m_isDailyChallenge = true;

        m_arDetectingSurface.SetActive(isAR);
        m_isPlatformPlaced = false;

        m_stopCounting = false;
        m_isEndless = isEndless;
        m_isAR = isAR;
        m_arena = arena;
        
        // Tutorial mode means the first play has not yet been completed. ConfigureChallenge reads
        // this to skip setting the game mode and timer.
        m_ftueMode = !MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete();

        // Needs m_isEndless to be set first, because it picks which interstitial counter to raise.
        IncrementGamesPlayed();
        m_shareMomentCheck.Init();
        m_shapesPoppedCount = 0;
        m_gotFinalScreenShot = false;

        // Power-ups get the new arena, this screen and the timer widget. The panel stays hidden
        // until RevealPowerupTimer is called.
        MonoSingleton<PowerUps>.Instance.Configure(arena, this, m_powerUpTimer);
        m_powerUpTimer.ShowPowerUpPanel(false);

        if (m_isEndless)
        {
            // Endless runs have no star-requirement step, so StarReqClicked runs straight away to
            // turn input on. The central spout is cast to the endless type and given the current
            // settings.
            ConfigureEndless();
            m_camera.SetEndless(true);
            m_camera.SetOnScreenEnabled(true);
            m_starRequirement.gameObject.SetActive(false);
            StarReqClicked();
            EndlessCentralSpout spout = m_arena.GetCentralSpout() as EndlessCentralSpout;
            spout.Configure(m_settings, m_arena.GetChallengeBallSpawner());
        }
        else
        {
            if (!m_ftueMode && !m_isDailyChallenge)
            {
                // Standard challenge intro. The star-requirement panel gets the level's required
                // time and a boss flag, which is false if the arena has no level.
                Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
                timerAnimator.StopPlayback();

                float requiredTimeInSeconds = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                m_starRequirement.Configure(m_arena.level, requiredTimeInSeconds, (m_arena.level != null) ? m_arena.level.IsBossLevel() : false);

                PlayTimerAnim(ANIM_TIMER_ENTRY);
                m_gameplayStarReqs.gameObject.SetActive(true);
            }
            m_dontDropGO.SetActive(false);

            // AR mode or, the Start of Ftue of the game
            if (m_isAR || (!m_isAR && !MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete() && !m_ftueMode))
            {
                // AR hides the star panel here. HandlePlatformPlacedEvent shows it again once the
                // player has placed the platform.
                m_starRequirement.gameObject.SetActive(false);

                StartTimerAnimation();

                ConfigureChallenge();
                m_camera.SetFollow(true);
                m_camera.SnapToCup();
                m_camera.SetEndless(false);
            }
            else if(!m_ftueMode)
            {
                // Turns input and the camera edges off, then moves the camera to the cup.
                // ConfigureChallenge runs as the completion callback, and a tap in Update can skip
                // the move.
                m_camera.SetOffScreenEnabled(false);
                m_camera.SetOnScreenEnabled(false);
                GameplayEvents.SendShapeInteractionEvent(false);
                m_camera.SetFollow(false);
                m_camera.SetEndless(false);
                m_camera.LerpToPosition(m_arena.level.GetCupContainer().position, ConfigureChallenge);

                // Timed and daily-challenge levels hide the central spout. Other challenges
                // configure it with isRetry, so a retry can be set up differently from a first
                // attempt.
                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED || m_isDailyChallenge)
                {
                    ChallengeSpout spout = m_arena.GetCentralSpout() as ChallengeSpout;
                    spout.gameObject.SetActive(false);
                }
                else
                {
                    m_challengeSpout.Configure(m_settings, m_arena.level.GetCupContainer(), arena.cup.GetBallSpawner(), isRetry);
                }
            }
            m_gameplayStarReqs.Configure(m_arena);
        }

        if (m_isDailyChallenge)
        {
            // Daily challenges restart the elapsed-time clock, hide the pause-menu retry and show
            // their own start panel in place of the star requirement.
            m_timer = 0f;
            m_pauseRetry.SetActive(false);
            m_starRequirement.gameObject.SetActive(false);
            m_dailyChallengeStart.gameObject.SetActive(true);
        }

        if (m_ftueMode)
        {
            // The game mode is set to FTUE before ConfigureChallenge, which checks m_ftueMode and
            // leaves the mode and timer alone.
            MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.FTUE);
            ConfigureChallenge();
            m_camera.SetEndless(false);
            m_camera.SetFollow(true);
            m_camera.SnapToCup();
            m_camera.SetLerpToPosition(false);
            m_starRequirement.gameObject.SetActive(false);
            ChallengeSpout spout = m_arena.GetCentralSpout() as ChallengeSpout;
            spout.gameObject.SetActive(false);
        }

        if (skipIntro)
        {
            // Retries pass skipIntro, so input is on and the camera snaps to the cup with no move.
            GameplayEvents.SendShapeInteractionEvent(true);
            m_camera.SetFollow(true);
            m_camera.SnapToCup();
            m_camera.SetEndless(false);
        }

        m_endlessOverUIAnim.SetBool(IS_ENDLESS, isEndless);

        // The stored index starts at 0, so level index 0 is shown as 1 in both titles.
        int currentLevelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() + 1;
        if (m_isEndless)
        {
            m_pauseLevelText.text = TextManager.Get("GameplayScreen.EndlessPauseTitle");
        }
        else
        {
            m_pauseLevelText.text = string.Format(TextManager.Get("GamePlayScreen.LevelNumber"), currentLevelIndex);
        }
        m_startLevelText.text = string.Format(TextManager.Get("GamePlayScreen.LevelNumber"), currentLevelIndex);

        // Endless spouts open each time the distance passes another multiple of this step (see
        // UpdateEndless).
        m_newBallsDistance = m_settings.gamePlaySettings.funnelDistance;

        m_dontDropTextFirstLine.text = string.Format(TextManager.Get("GameplayScreen.EndlessInstructions1"), m_settings.gamePlaySettings.minBallsEndless);
        m_dontDropTextSecondLine.text = string.Format(TextManager.Get("GameplayScreen.EndlessInstructions2"), m_settings.gamePlaySettings.minBallsEndless);

        // The star-requirement panel calls StarReqClicked when it is dismissed.
        m_starRequirement.SetCallBack(StarReqClicked);

        if (m_isAR)
        {
            // AR keeps the timer hidden until the platform is placed. HandlePlatformPlacedEvent
            // shows it again for timed levels.
            m_timerGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the scale-down timer animation only if layer 0 is not already in that state. This
    /// makes repeat calls from Update's tap handler and StarReqClicked harmless. Outside AR the
    /// timer is then moved below the pause UI.
    /// </summary>
    private void StartTimerAnimation()
    {
        Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
        AnimatorStateInfo currentState = timerAnimator.GetCurrentAnimatorStateInfo(0);
        bool isPlaying = currentState.IsName(ANIM_SCALE_TIMER);
        if (!isPlaying)
        {
            timerAnimator.PlayInFixedTime(ANIM_SCALE_TIMER);

            if (!m_isAR)
            {
                ReorderTimerUnderneath();
            }
        }
    }

    /// <summary>
    /// Unlike StartTimerAnimation, this always replays the scale animation from normalized time 0.
    /// </summary>
    private void RestartTimerAnimation()
    {
        Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
        timerAnimator.PlayInFixedTime(ANIM_SCALE_TIMER, -1, 0f);
    }

    /// <summary>
    /// Runs when the star-requirement panel is dismissed, and directly from Configure for endless
    /// runs. It may show the tilt tutorial, starts the timed-level visuals and the daily-challenge
    /// clock, and then turns shape interaction on.
    /// </summary>
    public void StarReqClicked()
    {
        if (m_isDailyChallenge)
        {
            // Daily challenges turn on banners here instead of in Start.
            MonoSingleton<AdsManager>.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);
        }

        if (!m_isAR && !m_ftueMode)
        {
            if (m_isEndless)
            {
                // The tilt tutorial is shown when accelerometer control is on for this mode and
                // the save manager's check against the configured count returns true. Each showing
                // is then recorded.
                if (MonoSingleton<Accelerometer>.Instance.IsAccelEnabledForGameMode() && SpillzSaveManager.Instance.HasViewedFtueTiltForEndless(m_settings.m_accelSettings.endlessFTUENumTimes))
                {
                    SpillzSaveManager.Instance.FTUETiltViewedForEndless();
                    m_prefabFtueAccelControl.gameObject.SetActive(true);
                    m_prefabFtueAccelControl.OnShow();
                }

            }
            else
            {
                if (MonoSingleton<Accelerometer>.Instance.IsAccelEnabledForGameMode() && SpillzSaveManager.Instance.HasViewedFtueTiltForChallenge(m_settings.m_accelSettings.challengeFTUENumTimes))
                {
                    SpillzSaveManager.Instance.FTUETiltViewedForChallenge();
                    m_prefabFtueAccelControl.gameObject.SetActive(true);
                    m_prefabFtueAccelControl.OnShow();
                }

                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && !m_isAR)
                {
                    StartTimerAnimation();

                    Animator timerAnimator = m_eggTimer.GetComponent<Animator>();
                    timerAnimator.Play(EGG_TIMER);
                    // The egg timer plays at the reciprocal of the level time, so a 45-second
                    // level runs it at about 0.022.
                    float speed = 1f / MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                    timerAnimator.speed = speed;
                }

                // Starts m_timer, which Update adds to each frame. This only happens in the
                // non-AR, non-endless, non-tutorial branch.
                m_pauseTime = false;

                m_dailyChallengeStart.gameObject.SetActive(false);
            }
        }
        else if (m_isAR)
        {
            // AR starts the countdown at once and moves the timer below the pause UI.
            StartTimerAR();
            StartTimerAnimation();
            ReorderTimerUnderneath();
        }

        // AR and endless always turn input on. Other modes keep it off while the extra-balls popup
        // is showing, and the popup's own handling takes over from there.
        if (m_isAR || m_isEndless)
        {
            GameplayEvents.SendShapeInteractionEvent(true);
        }
        else
        {
            if(!m_popUpExtraBalls.gameObject.activeInHierarchy)
                GameplayEvents.SendShapeInteractionEvent(true);
        }
    }

    /// <summary>
    /// Uses JNI to call the current Android activity's showVideo method with this GameObject's
    /// name. It only works on Android.
    /// </summary>
    public void OnSpoutVideoButtonPressed()
    {
        AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("showVideo", gameObject.name);
    }

    /// <summary>
    /// Sets up an endless run. It moves the bonus-spin counter on, chooses between the bonus-spin
    /// button and the keep-balls instructions, loads the personal best and builds the distance
    /// milestones.
    /// </summary>
    private void ConfigureEndless()
    {
        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);
        m_dontDropGO.SetActive(true);

        // Runs on every endless Configure, retries included, so each endless attempt counts
        // towards the next bonus spin.
        AdvanceBonusSpinCounter();

        // When a spin is due and a user-requested ad is allowed, the bonus button takes the place
        // of the instructions. The video icon is hidden when the spin is free.
        if (m_isTimeToDoBonusSpin && MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(this.GetType().ToString()))
        {
            m_dontDropGO.SetActive(false);
            m_bonusSpinButton.gameObject.SetActive(true);
            m_bonusSpinButton.ShowVideoIcon(!GameSettingsUtils.ShouldGiveFreeBonusSpin());
        }
        else
        {
            m_dontDropGO.SetActive(true);
            m_bonusSpinButton.gameObject.SetActive(false);
        }

        m_distanceTravelled.transform.parent.gameObject.SetActive(true);

        m_camera.SetOffScreenEnabled(true);
        m_camera.SetOnScreenEnabled(true);

        m_bestDistance = SpillzSaveManager.Instance.GetEndlessScore();
        m_alreadyPlayedNewHighScoreAnim = false;

        // Players who are not logged in only get their personal-best marker. Logged-in players
        // request the leaderboard, and the answer arrives in LeaderboardSuccess or
        // LeaderboardFail.
        if (!FacebookHelper.IsLoggedIn())
        {
            CreateSingleMilestone();
        }
        else
        {
            m_leaderboardServer = new LeaderboardServer(this);
            m_leaderboardServer.RequestLeaderboard();
        }
        // Called here and again after the leaderboard answers, because markers may be added later.
        ReorderPauseMenu();
    }

    /// <summary>
    /// AR counterpart of StartTimer. It only enables the countdown when the run is AR.
    /// </summary>
    public void StartTimerAR()
    {
        if (m_isAR)
        {
            m_shouldDecreaseTimer = true;
        }
    }

    /// <summary>
    /// Counts endless plays down to a bonus spin. A stored -1 becomes the first-spin delay from
    /// settings, say 3. Later plays store 2, 1 and then 0, and at 0 the spin is due and the counter
    /// is set to a random value between min and max inclusive. Random.Range with ints excludes its
    /// upper bound, hence the +1.
    /// </summary>
    private void AdvanceBonusSpinCounter()
    {
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        int numClassEndlessGamesTillNextBonus = PlayerPrefs.GetInt(KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN, -1);
        if (numClassEndlessGamesTillNextBonus == -1)
        {
            numClassEndlessGamesTillNextBonus = settings.numEndlessPlaysBeforeFirstBonusSpin;
        }
        else if (numClassEndlessGamesTillNextBonus > 0)
        {
            numClassEndlessGamesTillNextBonus--;
        }

        if (numClassEndlessGamesTillNextBonus == 0)
        {
            m_isTimeToDoBonusSpin = true;
            numClassEndlessGamesTillNextBonus = UnityEngine.Random.Range(settings.minEndlessPlaysBetweenBonusSpin, settings.maxEndlessPlaysBetweenBonusSpin + 1);
        }
        else
        {
            m_isTimeToDoBonusSpin = false;
        }
        PlayerPrefs.SetInt(KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN, numClassEndlessGamesTillNextBonus);
    }

    private void GotLeaderboard(List<HighScoreObject> scores)
    {
        // One marker per leaderboard entry, with the first flagged differently. A null or empty
        // list falls back to the personal-best marker.
        if (scores != null && scores.Count > 0)
        {
            for (int i = 0; i < scores.Count; ++i)
            {
                MilestoneWidget milestone = Instantiate(m_milestonePrefab, transform, false);
                milestone.Configure(scores[i], i == 0);
                m_milestones.Add(milestone);
            }
        }
        else
        {
            CreateSingleMilestone();
        }
        ReorderPauseMenu();
    }

    /// <summary>
    /// Places the pause UI just after the last milestone so the menu draws over the markers. Later
    /// siblings draw on top in Unity UI.
    /// </summary>
    private void ReorderPauseMenu()
    {
        if (m_milestones != null && m_milestones.Count > 0)
        {
            m_pauseUI.gameObject.transform.SetSiblingIndex(m_milestones[m_milestones.Count - 1].gameObject.transform.GetSiblingIndex() + 1);
        }
    }

    /// <summary>
    /// Puts the timer just before the pause UI so the pause menu covers it.
    /// </summary>
    private void ReorderTimerUnderneath()
    {
        m_timerGameObject.transform.SetSiblingIndex(m_pauseUI.gameObject.transform.GetSiblingIndex() - 1);
    }

    /// <summary>
    /// Puts the timer just after the star-requirement panel so it draws above it. ResetTimeElements
    /// uses this for AR.
    /// </summary>
    private void ReorderTimerOnTop()
    {
        m_timerGameObject.transform.SetSiblingIndex(m_starRequirement.gameObject.transform.GetSiblingIndex() + 1);
    }

    /// <summary>
    /// Adds a personal-best marker only when a best above 0 exists, then places every marker. A
    /// marker's y is the offset plus the arena distance minus the marker's distance, divided by the
    /// arena's world y scale. With offset 100, arena distance 20, marker 50 and scale 0.5, that
    /// gives 100 + (-30 / 0.5) = 40.
    /// </summary>
    private void CreateSingleMilestone()
    {
        if (m_bestDistance > 0)
        {
            MilestoneWidget milestone = Instantiate(m_milestonePrefab, transform, false);
            milestone.Configure(m_bestDistance, string.Empty, true);
            m_milestones.Add(milestone);
        }

        // The cast assumes an endless arena. LeaderboardFail also reaches this method, so it
        // relies on the leaderboard only being requested from ConfigureEndless.
        EndlessArena arena = (EndlessArena)m_arena;

        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; ++i)
            {
                m_milestones[i].transform.localPosition = new Vector3(0f, m_milestonOffsetY + ((arena.GetDistance() - m_milestones[i].GetDistance()) / arena.transform.lossyScale.y), 0f);
            }
        }
    }

    /// <summary>
    /// Final challenge setup, run directly or as the camera-move callback. It sets the game mode
    /// unless this is the tutorial or a daily challenge, loads the countdown for timed levels or
    /// hides the timer, and sends the start event.
    /// </summary>
    private void ConfigureChallenge()
    {
        if (!m_ftueMode)
        {
            if (m_isAR)
            {
                MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.AR);
            }
            else if(!m_isDailyChallenge)
            {
                MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            }

            if (!m_isDailyChallenge)
            {
                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
                {
                    // The countdown comes from the same LevelManager query as the star panel and
                    // egg timer, so all three agree on the level's length.
                    m_challengeTimer = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                }
                else
                {
                    m_timerGameObject.SetActive(false);
                }
            }
        }

        m_camera.SetOffScreenEnabled(false);
        m_camera.SetOnScreenEnabled(false);

        // The start event is only sent for non-AR runs after the tutorial is done. Its level
        // number is the 0-based index.
        if (!m_isAR && MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            Param[] eventParams = new Param[3];
            eventParams[0] = new Param { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()};

            Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
            SpillzInventoryItemAccessor cupData = cup.GetDetails();
            eventParams[1] = new Param { name = "cup_type", value = cupData.localisationKey };
            eventParams[2] = new Param {name = "difficulty_level", value = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel()};
            Dispatcher.SendEvent("spillz_challenge_started", eventParams);
        }

        // The stars widget reads its thresholds from the level. StopCountBallsTimer later turns
        // the final ball count into stars with it.
        m_starsWidget.Configure(m_arena.level);
    }

    protected override void Update()
    {
        base.Update();

        // GetKey is true on every frame the key is held, so the static Java call runs once per
        // frame until the key is released.
        if (Input.GetKey(KeyCode.Escape))
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.CallStatic("QuiteGame");
        }

        // A tap while the camera is still moving to the cup skips the intro. It snaps the camera,
        // turns input on unless the extra-balls popup or a daily challenge is active, dismisses
        // the star panel or starts the timer animation, and finishes setup.
        if (m_camera.GetLerping() && Input.GetMouseButtonDown(0) && !m_isEndless && !m_isAR)
        {
            m_camera.SetOffScreenEnabled(false);
            m_camera.SetOnScreenEnabled(false);
            m_camera.SetFollow(true);
            m_camera.SetLerpToPosition(false);
            m_camera.SnapToCup();
            if (!m_popUpExtraBalls.gameObject.activeInHierarchy && !m_isDailyChallenge)
            {
                GameplayEvents.SendShapeInteractionEvent(true);
            }
            if (m_starRequirement.isActiveAndEnabled)
            {
                StarReqClicked();
            }
            else if (!m_isAR)
            {                                         
                StartTimerAnimation();
            }
            m_starRequirement.gameObject.SetActive(false);
            MonoSingleton<AudioManager>.Instance.UnpauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);

            if (!m_isDailyChallenge)
            {
                ConfigureChallenge();
            }
        }

        // Ball count stops updating while m_stopCounting is set, so results use the count from the
        // moment the run ended.
        if (!m_stopCounting && m_arena.cup != null)
        {
            m_numBalls = m_arena.cup.GetNumBallsInCup();
            m_numBallsInCup.text = m_numBalls.ToString();
        }

        // Any tap hides the AR start screen.
        if (m_arStartScreen.activeSelf && Input.GetMouseButtonDown(0))
        {
            m_arStartScreen.SetActive(false);
        }

        // Endless
        if (m_isEndless)
        {
            UpdateEndless();
        }
        else
        {
            DecreaseTimer();
        }

        // Uses scaled delta time, so the daily-challenge clock also stops when Time.timeScale is
        // 0.
        if (!m_pauseTime)
        {
            m_timer += Time.deltaTime;
        }

        // The first screenshot is taken once at least two shapes have been popped and no texture
        // exists yet. After that, the share-moment check can ask for one final capture per run
        // outside AR.
        m_shareMomentCheck.Update(m_numBalls);
        if (m_textureSnap == null && m_shapesPoppedCount >= 2)
        {
            DoScreenShot();
        }
        else if (m_shareMomentCheck.ShouldCaptureScreen() && !m_gotFinalScreenShot && !m_isAR)
        {
            m_gotFinalScreenShot = true;
            DoScreenShot();
        }


    }

    /// <summary>
    /// Enables the countdown for non-AR runs. AR runs use StartTimerAR.
    /// </summary>
    public void StartTimer()
    {
        if (!m_isAR)
        {
            m_shouldDecreaseTimer = true;
        }
    }

    /// <summary>
    /// Runs each frame for timed levels while enabled. From 10 seconds left it shows a one-time
    /// warning, beeps each second, subtracts frame time and redraws. The first frame that finds the
    /// timer below 0 calls TimerOver, which turns the countdown off so it fires once.
    /// </summary>
    private void DecreaseTimer()
    {
        if ((MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED) && m_shouldDecreaseTimer)
        {
            if (m_challengeTimer >= 0f)
            {
                if (m_challengeTimer <= 10f && !m_tenSecondsWarningShown)
                {
                    ShowWarning();
                }

                // With m_warningIndex at 10, a timer of 10.4 gives Truncate(10.9) = 10, so it
                // beeps and the index becomes 9. The next beep comes when the timer drops below
                // 9.5. Beeps follow at 10.5, 9.5 and so on down to 0.5. A level shorter than the
                // index never matches, so it never beeps.
                if (Math.Truncate(m_challengeTimer+ SFX_COUNT_DOWN_TIMER_ADJUSTMENT) == m_warningIndex)
                {
                    PlayWarningSound();
                }

                m_challengeTimer -= Time.deltaTime;
                RenderTimeToScreen();
            }
            else
            {
                TimerOver();
            }
        }
    }

    /// <summary>
    /// The flag limits the warning to once per run. Configure clears it again.
    /// </summary>
    private void ShowWarning()
    {
        m_tenSecondsWarningShown = true;
        PlayTimerAnim(ANIM_WARNING);
    }

    /// <summary>
    /// Plays the warning-end state only if the warning is still the current layer-0 state and
    /// cancelling has been allowed through SetCanCancelWarning.
    /// </summary>
    private void CancelWarning()
    {
        if (IsTimerAnimPlaying(ANIM_WARNING) && m_canCancelTimerWarningAnim)
        {
            Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
            timerAnimator.Play(ANIM_WARNING_END);
        }
    }

    /// <summary>
    /// Configure resets this to false for every run.
    /// </summary>
    public void SetCanCancelWarning(bool canCancelWarning)
    {
        m_canCancelTimerWarningAnim = canCancelWarning;
    }

    /// <summary>
    /// Moves the index down first, so the same whole second cannot beep twice.
    /// </summary>
    private void PlayWarningSound()
    {
        m_warningIndex--;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_COUNT_DOWN, UI_CHANNEL, 1f);
    }

    private void PlayTimerAnim(string anim)
    {
        Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
        timerAnimator.Play(anim);
    }

    /// <summary>
    /// Only checks the current state on layer 0. A state reached by a transition counts once it is
    /// current.
    /// </summary>
    private bool IsTimerAnimPlaying(string anim)
    {
        Animator timerAnimator = m_timerGameObject.GetComponent<Animator>();
        bool playing = timerAnimator.GetCurrentAnimatorStateInfo(0).IsName(anim);
        return playing;
    }

    /// <summary>
    /// Ends a timed run when time runs out. It turns banners and input off, stops the countdown and
    /// shows "0" instead of the small negative remainder.
    /// </summary>
    private void TimerOver()
    {
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_TIME_OVER, UI_CHANNEL, 1f);
        PlayTimerAnim(ANIM_GAME_OVER);
        GameplayEvents.SendShapeInteractionEvent(false);
        m_shouldDecreaseTimer = false;
        m_timerDisplayText.text = "0";
        GameplayEvents.SendPlayableGameplayFinishedEvent();
    }

    /// <summary>
    /// Forces 0 stars so the results show the failure mark, and stops the ball count first so the
    /// count cannot change after this point.
    /// </summary>
    public void EndGame()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_TIME_UP, UI_CHANNEL, 1f);
        MonoSingleton<AudioManager>.Instance.PauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);

        // '0' is Defaut Star. We are explicitly setting '0' to show 'skull with x' or 'x'
        m_stopCounting = true;
        m_starsWidget.SetNumStars(0);
        m_challengeComplete.Initialise(m_starsWidget.GetStarsAwarded(), m_isAR, false);

        m_challengeComplete.gameObject.SetActive(true);
        m_challengeComplete.GetComponent<Animator>().Play(ANIM_CHALLENGE_TIME_LOST, -1, 0f);
        GameplayEvents.SendShapeInteractionEvent(false);
    }

    private void RenderTimeToScreen()
    {
        // F0 rounds to the nearest whole second, so 9.6 shows "10" and 9.4 shows "9". The display
        // changes at the half second, in step with the beeps.
        m_timerDisplayText.text = m_challengeTimer.ToString("F0");
    }

    private void ShowShareMoment()
    {
    }

    /// <summary>
    /// Runs the capture as a coroutine because it has to wait until the frame has finished
    /// rendering.
    /// </summary>
    private void DoScreenShot(System.Action callback = null)
    {
        StartCoroutine(OnPostRenderSnapShot(callback));
    }

    /// <summary>
    /// Waits for the end of the frame, moves the screenshot frame over the cup, then takes a canvas
    /// snapshot. The texture is stored in m_textureSnap before the optional callback runs.
    /// </summary>
    private IEnumerator OnPostRenderSnapShot(System.Action callback)
    {
        yield return new WaitForEndOfFrame();

        if (m_arena.cup != null)
        {
            // Set Screen shot frame above the cup.
            Camera camera = m_camera.GetComponent<Camera>();

            Vector3 cupPosition = m_arena.cup.transform.position;
            RectTransform canvasRectTransform = transform as RectTransform;
            // Viewport y runs from 0 at the bottom to 1 at the top. Multiplying by the canvas
            // height and subtracting the pivot offset turns it into a local y.
            Vector2 frameLocalPosition = camera.WorldToViewportPoint(cupPosition);

            Vector2 normalizedCanvasSize = MonoSingleton<UI.ScreenManager>.Instance.GetCanvasResolution();
            frameLocalPosition.y *= normalizedCanvasSize.y;
            frameLocalPosition.y -= normalizedCanvasSize.y * canvasRectTransform.pivot.y;
            frameLocalPosition.x = 0f;

            float frameHeight = m_screenShotFrame.rect.height;
            // Keeps the whole frame on the canvas. With a canvas height of 1920, pivot 0.5 and a
            // frame of 600, the limit is ±660. A cup at viewport y 0.75 gives 480 and stays there,
            // while one at 0.95 gives 864 and is clamped to 660.
            frameLocalPosition.y = Mathf.Clamp(frameLocalPosition.y,
                -(normalizedCanvasSize.y - frameHeight) * 0.5f, (normalizedCanvasSize.y - frameHeight) * 0.5f);

            m_screenShotFrame.transform.localPosition = frameLocalPosition; 
        }

        UI.SnapShot.TakeCanvasSnapshot(m_screenShotFrame, texture2d =>
        {
            m_textureSnap = texture2d;
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Losing the AR surface pauses a timed countdown and shows the detecting UI again. It does
    /// nothing once the run has stopped counting.
    /// </summary>
    private void HandleARSurfaceLostEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            m_isPlatformPlaced = false;
            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_shouldDecreaseTimer = false;
            }
            m_arDetectingSurface.SetActive(true);
            m_arStartScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Finding a surface resumes a timed countdown and shows the tap-to-start screen.
    /// </summary>
    private void HandleARSurfaceDetectedEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            m_isPlatformPlaced = true;
            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_shouldDecreaseTimer = true;
            }
            m_arDetectingSurface.SetActive(false);
            m_arStartScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Placing the platform shows the star-requirement panel, and the timer for timed levels.
    /// Dismissing the panel then runs StarReqClicked.
    /// </summary>
    private void HandlePlatformPlacedEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            m_isPlatformPlaced = true;
            m_starRequirement.gameObject.SetActive(true);
            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_timerGameObject.SetActive(true);
            }
            m_arDetectingSurface.SetActive(false);
            m_arStartScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Runs each frame of an endless run. It moves the markers, turns arena distance into whole
    /// metres, opens spouts at fixed distance steps, updates the labels and starts the game-over
    /// countdown when the cup holds too few balls.
    /// </summary>
    private void UpdateEndless()
    {
        EndlessArena arena = (EndlessArena) m_arena;

        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; ++i)
            {
                m_milestones[i].transform.localPosition = new Vector3(0f, m_milestonOffsetY + ((arena.GetDistance() - m_milestones[i].GetDistance()) / arena.transform.lossyScale.y), 0f);
            }
        }

        if (!m_stopCounting)
        {
            // The integer cast drops the fraction, then 1 is taken off and the result is kept at 0
            // or more. An arena distance of 0.7 gives 0, and 12.9 gives 11.
            m_distance = Mathf.Clamp((int) arena.GetDistance() - 1, 0, int.MaxValue);
        }

        // With a step of 10, a distance of 11 opens the spouts and moves the threshold to 10, and
        // the next opening comes above 20. The threshold moves one step per frame even while the
        // cup is inactive, and a large jump is caught up one step per frame.
        if (m_distance > m_lastNewBalls + m_newBallsDistance)
        {
            if (m_arena.cup.gameObject.activeInHierarchy)
            {
                arena.OpenSpouts();
            }

            m_lastNewBalls += m_newBallsDistance;
        }

        m_distanceTravelled.text = m_distance + "m";
        // The label shows the stored best until this run passes it, then the current distance.
        m_highScoreText.text = string.Format(TextManager.Get("GameplayScreen.HighscoreEndlessText"), m_distance > m_bestDistance ? m_distance : m_bestDistance);

        // Plays once per run, and only when an earlier best exists. Turning the object off and on
        // again restarts its animation.
        if (!m_stopCounting && m_bestDistance > 0 && m_distance > m_bestDistance && !m_alreadyPlayedNewHighScoreAnim)
        {
            m_newDistanceUI.SetActive(false);
            m_newDistanceUI.SetActive(true);
            m_alreadyPlayedNewHighScoreAnim = true;
        }

        // Starts the game-over sequence only if the balls are below the minimum, the cup is
        // active, balls have already spawned, no retry is in progress and no countdown is running.
        // The spawned-balls check keeps an empty cup at the start of a run from ending it.
        if (m_numBalls < m_settings.gamePlaySettings.minBallsEndless &&
            !m_endlessOverUI.isActiveAndEnabled &&
            m_arena != null &&
            !m_isRetryPressed && 
            m_arena.cup.gameObject.activeInHierarchy && 
            m_arena.spawner.HasSpawnedBalls() && 
            !m_startedCountingDown)
        {
            
            // Both coroutines are stored so OnRetryPressed can stop them.
            m_endlessOverCoroutine = EndlessCountdown();
            m_disableInput = DisableShapeInteracion();
            StartCoroutine(m_endlessOverCoroutine);
            StartCoroutine(m_disableInput);
        }
    }

    /// <summary>
    /// Places the game-over UI above the markers and the ball counter above the game-over UI, so
    /// the count stays visible while the player tries to recover.
    /// </summary>
    private void ReorderEndlessMenu()
    {
        if (m_milestones != null && m_milestones.Count > 0)
        {
            m_endlessOverUI.gameObject.transform.SetSiblingIndex(m_milestones[m_milestones.Count - 1].gameObject.transform.GetSiblingIndex() + 1);
            m_numBallsInCup.gameObject.transform.parent.SetSiblingIndex(m_endlessOverUI.gameObject.transform.GetSiblingIndex() + 1);
        }
    }

    private void IncrementViewedInterstitialsCount()
    {
        int count = PlayerPrefs.GetInt(KEY_NO_INTERSTITIALS_VIEWED, 0);
        count = count + 1;
        PlayerPrefs.SetInt(KEY_NO_INTERSTITIALS_VIEWED, count);
    }

    /// <summary>
    /// Endless and challenge plays are counted separately. InterstitialStartedShow resets whichever
    /// counter matches the mode.
    /// </summary>
    private void IncrementGamesPlayed()
    {
        if (m_isEndless)
        {
            int count = PlayerPrefs.GetInt(KEY_GAMES_SINCE_LAST_INTERSTITIAL, 0);
            count = count + 1;
            PlayerPrefs.SetInt(KEY_GAMES_SINCE_LAST_INTERSTITIAL, count);
        }
        else
        {
            int count = PlayerPrefs.GetInt(KEY_GAMES_SINCE_LAST_CHALLENGE_INTERSTITIAL, 0);
            count = count + 1;
            PlayerPrefs.SetInt(KEY_GAMES_SINCE_LAST_CHALLENGE_INTERSTITIAL, count);
        }
    }

    /// <summary>
    /// Only called after TryToShowInterstitial returns true. Challenge runs also store the current
    /// epoch time in milliseconds as the time of their last interstitial.
    /// </summary>
    private void InterstitialStartedShow()
    {
        IncrementViewedInterstitialsCount();
        if (m_isEndless)
        {
            PlayerPrefs.SetInt(KEY_GAMES_SINCE_LAST_INTERSTITIAL, 0);
        }
        else
        {
            GameSettingsUtils.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
            PlayerPrefs.SetInt(KEY_GAMES_SINCE_LAST_CHALLENGE_INTERSTITIAL, 0);
        }
    }

    /// <summary>
    /// Runs alongside EndlessCountdown, and its WAIT_TIME window matches that coroutine's
    /// GRACE_TIME plus COUNTDOWN_TIME. If the balls recover in time it turns input back on and
    /// exits. Otherwise it turns input off and blocks pausing after 3 seconds.
    /// </summary>
    private IEnumerator DisableShapeInteracion()
    {
        float graceTimer = 0f;
        while (graceTimer < WAIT_TIME)
        {
            graceTimer += Time.deltaTime;
            if (m_numBalls >= m_settings.gamePlaySettings.minBallsEndless)
            {
                m_allowPause = true;
                GameplayEvents.SendShapeInteractionEvent(true);
                yield break;
            }

            yield return null;
        }
        GameplayEvents.SendShapeInteractionEvent(false);
        m_allowPause = false;
    }

    /// <summary>
    /// Endless game-over sequence. It waits 1 second, shows the game-over UI, gives 2 seconds to
    /// get back to the minimum, then finishes the run: it stops counting, checks for a record,
    /// tries an interstitial, saves the best and sends analytics.
    /// </summary>
    private IEnumerator EndlessCountdown()
    {
        m_endlessOverUI.SetShareMomentCallback(TryToShowShareMoment);

        float graceTimer = 0f;
        m_startedCountingDown = true;
        while (graceTimer < GRACE_TIME)
        {
            graceTimer += Time.deltaTime;
            yield return null;
        }

        m_endlessOverUI.gameObject.SetActive(true);
        m_endlessOverUIAnim.SetBool(USED_CONTINUE, m_usedContinue);
        m_endlessOverUIAnim.SetBool(IS_ENDLESS, m_isEndless);
        m_endlessOverUIAnim.SetBool(GAME_OVER_ANIM_FREE_AD_CONTINUE_USED, m_freeContinueUsed);
        // If a free continue is available and unused, the no-video state plays instead.
        if (GameSettingsUtils.ShouldGiveFreeContinue() && !m_freeContinueUsed)
        {
            m_endlessOverUIAnim.Play(GAME_OVER_ANIM_NO_VIDEO);
        }
        // With no internet connection, or when a user-requested ad is not allowed, the animator is
        // told the continue has already been used.
        if (Application.internetReachability == NetworkReachability.NotReachable || !MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(this.GetType().ToString()))
        {
            m_endlessOverUIAnim.SetBool(USED_CONTINUE, true);
        }

        ReorderEndlessMenu();

        graceTimer = 0f;
        while (graceTimer < COUNTDOWN_TIME)
        {
            graceTimer += Time.deltaTime;
            
            // Getting back to the minimum hides the UI and lets the run go on. m_stopCounting was
            // never set, so counting carries on without a break.
            if (m_numBalls >= m_settings.gamePlaySettings.minBallsEndless)
            {
                m_endlessOverUI.gameObject.SetActive(false);
                m_allowPause = true;
                GameplayEvents.SendShapeInteractionEvent(true);
                m_startedCountingDown = false;
                yield break;
            }
            yield return null;
        }
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
        m_stopCounting = true;
        EndlessArena arena = (EndlessArena) m_arena;
        RemoveFtueHand();

        // Compares the displayed distance, which becomes the new best, with the best.
        if (m_distance > m_bestDistance)
        {
            // Counts how many times the endless record has been beaten and passes the total to the
            // menu observer.
            int timesBeaten = SaveDataManager.GetInt(KEY_TIMES_BEATEN, 0);
            timesBeaten++;
            SaveDataManager.SetInt(KEY_TIMES_BEATEN, timesBeaten);

            MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, timesBeaten);
            m_bestDistance = m_distance;
            
            // m_bestDistance was loaded from the saved score, so it is usually above it after a
            // record. For example, a saved 120 and a run of 150 give Configure(150, 150). The else
            // branch covers a saved score that has since risen above this value.
            if (m_bestDistance > SpillzSaveManager.Instance.GetEndlessScore())
            {
                m_endlessOverUI.Configure(m_bestDistance, m_bestDistance);
            }
            else
            {
                m_endlessOverUI.Configure(m_bestDistance, SpillzSaveManager.Instance.GetEndlessScore());
            }
        }
        else
        {
            // No record this run: shows the run's distance next to the saved best.
            m_endlessOverUI.Configure(m_distance, SpillzSaveManager.Instance.GetEndlessScore());
        }

        if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_before_game_over_popup", null))
        {
            InterstitialStartedShow();
        }
        MonoSingleton<AudioManager>.Instance.PauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);

        // Saves the best every time a run ends, even when it has not changed.
        SpillzSaveManager.Instance.SetEndlessScore(m_bestDistance);

        RemoveFtueHand();

        // The event is only sent here once a continue has been used. Before that, the player's
        // next choice (No Thanks, retry or quit) sends its own event.
        if(m_usedContinue)
            SendEndlessGameOverEvent("game_over");

        m_startedCountingDown = false;
    }

    /// <summary>
    /// Turning down the continue shows cross-promotion in the endless layout, moves the game-over
    /// UI to its retry state and reports the choice.
    /// </summary>
    public void OnNoThanksPressed()
    {
        GenerateCrossPromotion(true);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_NO_THANKS_PRESSED, UI_CHANNEL, 1f);
        m_endlessOverUIAnim.Play(GAME_OVER_ANIM);
        if (m_textureSnap != null)
        {
            ShowShareMoment();
        }

        SendEndlessGameOverEvent("continue_no_thanks");
    }

    /// <summary>
    /// Ignored while pausing is blocked after an endless low-ball window. Pausing stops the
    /// daily-challenge clock and subscribes OnPauseClose to the system back button until
    /// OnPauseClose unsubscribes it.
    /// </summary>
    public void OnPausePressed()
    {
        if (m_allowPause)
        {
            m_arDetectingSurface.SetActive(false);
            RemoveFtueHand();
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PAUSE_OPEN, UI_CHANNEL, 1f);
            GameplayEvents.SendGamePausedEvent(true);
            GameplayEvents.SendShapeInteractionEvent(false);
            m_pauseUI.SetActive(true);
            GeneralEvents.SystemBackPressed += OnPauseClose;
            m_pauseTime = true;
        }
    }

    /// <summary>
    /// Sets time scale back to 1 and turns input on. AR shows the detecting UI again if the
    /// platform is not placed.
    /// </summary>
    public void OnPauseClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PAUSE_CLOSE, UI_CHANNEL, 1f);
        Time.timeScale = 1;
        GameplayEvents.SendGamePausedEvent(false);
        GameplayEvents.SendShapeInteractionEvent(true);
        m_pauseUI.SetActive(false);
        GeneralEvents.SystemBackPressed -= OnPauseClose;
        m_pauseTime = false;

        if (m_isAR)
        {
            m_arDetectingSurface.SetActive(!m_isPlatformPlaced);
        }
    }

    /// <summary>
    /// Destroys the arena and milestones, switches to menu mode and turns the AR camera off if
    /// needed. It does not change screens; OnAdFinished does that.
    /// </summary>
    public void OnQuitPressed()
    {
        Time.timeScale = 1;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_QUIT, UI_CHANNEL, 1f);
        MonoSingleton<LevelManager>.Instance.RemoveBackground();

        if (m_arena != null)
        {
            Destroy(m_arena.gameObject);
        }

        RemoveMilestones();

        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.MENU);
        MonoSingleton<LevelManager>.Instance.RemoveBackground();

        if (m_isAR)
        {
            MonoSingleton<LevelManager>.Instance.DisableARCamera();
        }

        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
        SendGameOverNextOption("home");
    }

    /// <summary>
    /// Blocks a second retry and the endless game-over check for RETRY_TIME_DELAY seconds.
    /// </summary>
    private IEnumerator RetryPressed()
    {
        m_isRetryPressed = true;
        yield return new WaitForSeconds(RETRY_TIME_DELAY);
        m_isRetryPressed = false;
    }

    /// <summary>
    /// Records a lost level with LevelManager, except in tutorial, AR and endless runs.
    /// </summary>
    private void MakeGameEasier()
    {
        bool isFTUE = MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE();
        if (!isFTUE && !m_isAR && !m_isEndless)
        {
            MonoSingleton<LevelManager>.Instance.RecordFailedLevel();
        }
    }

    /// <summary>
    /// Records a won level with LevelManager, under the same exclusions as MakeGameEasier.
    /// </summary>
    private void MakeGameHarder()
    {
        bool isFTUE = MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE();
        if (!isFTUE && !m_isAR && !m_isEndless)
        {
            MonoSingleton<LevelManager>.Instance.RecordWonLevel();
        }
    }

    /// <summary>
    /// Sends the cause (pause retry or quick restart), records a loss and calls SetLevelStars with
    /// zeros. The retry itself only happens when AdsManager invokes OnRetryPressed; nothing here
    /// calls it directly when no ad is shown.
    /// </summary>
    public void OnPauseRetryPressed(bool quickRestart)
    {
        if (m_isEndless)
        {
            SendEndlessGameOverEvent("pause_retry");
        }
        else
        {
            SendGameFinishedAnalytics(!quickRestart ? "pause_retry" : "quick_restart");
            MakeGameEasier();
        }

        string cupIndex = MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
        int levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();
        // Zeroes the stored stars for the current cup and level through ChallengesDataManager.
        MonoSingleton<ChallengesDataManager>.Instance.SetLevelStars(cupIndex, levelIndex, 0, 0, false);

        if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial(!quickRestart ? "interstitial_pause_retry" : "interstitial_quick_restart", OnRetryPressed))
        {
            InterstitialStartedShow();
        }
    }

    /// <summary>
    /// Analytics go first, while the arena is still in place, because the endless event reads arena
    /// data. Then the pause closes, the run is torn down, and the screen changes after an
    /// interstitial or at once.
    /// </summary>
    public void OnPauseQuitPressed()
    {
        if (m_isEndless)
        {
            SendEndlessGameOverEvent("pause_quit");
        }
        else
        {
            SendGameFinishedAnalytics("pause_quit");
        }

        OnPauseClose();
        OnQuitPressed();
        if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_pause_quit", OnAdFinished))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnAdFinished();
        }
    }

    /// <summary>
    /// Ignored during the short retry block. In endless, a press that arrives before the game-over
    /// UI can be skipped interrupts its animation, and a later press goes on to retry. Challenge
    /// retries are ignored while the results are animating.
    /// </summary>
    public void OnGameOverRetryPressed()
    {
        if (!m_isRetryPressed)
        {
            if (m_isEndless)
            {
                if (m_endlessOverUI.CanSkip())
                {
                    GameOverRetryAnimationCheck();
                    m_isRetryPressed = true;
                }
                else
                {
                    m_endlessOverUI.InterruptAnim();
                }
            }
            else if (m_isAR)
            {
                GameOverRetryAnimationCheck();
                m_isRetryPressed = true;
            }
            else if (!m_challengeComplete.IsAnimating())
            {
                GameOverRetryAnimationCheck();
                m_isRetryPressed = true;
            }
        }
    }

    /// <summary>
    /// Every game-over retry is recorded as a loss. When an XP bar exists, the retry waits until
    /// the bar's interrupt callback, and the double-XP offers are hidden.
    /// </summary>
    private void GameOverRetryAnimationCheck()
    {
        MakeGameEasier();
        if (m_XPBarGO != null)
        {
            m_XPBarGO.InterruptBar(GameOverRetryInterrupt, true);
        }
        else
        {
            GameOverRetryInterrupt();
        }
        m_starsWidget.HideDoubleXPButton();
        m_endlessOverUI.HideDoubleXPButton();
    }

    /// <summary>
    /// Turns banners back on for the new run and hands the retry to the interstitial callback.
    /// </summary>
    public void GameOverRetryInterrupt()
    {
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);

        if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_game_over_retry", OnRetryPressed))
        {
            InterstitialStartedShow();
        }
    }

    /// <summary>
    /// Same gating as retry, and a challenge quit is also ignored once the XP bar reports a
    /// level-up.
    /// </summary>
    public void OnGameOverQuitPressed()
    {
        if (m_isEndless)
        {
            if (m_endlessOverUI.CanSkip())
            {
                GameOverAnimatingCheck();
            }
            else
            {
                m_endlessOverUI.InterruptAnim();
            }
        }
        else if (m_isAR)
        {
            GameOverAnimatingCheck();
        }
        else if (!m_challengeComplete.IsAnimating())
        {
            if (m_XPBarGO != null)
            {
                if (!m_XPBarGO.GetHasLeveledUp())
                {
                    GameOverAnimatingCheck();
                }
            }
            else
            {
                GameOverAnimatingCheck();
            }
        }
    }

    /// <summary>
    /// A quit with at least one star is recorded as a win, and otherwise as a loss. The run is torn
    /// down at once, and the screen change waits for the XP bar and then the interstitial.
    /// </summary>
    private void GameOverAnimatingCheck()
    {
        if (m_starsWidget.GetStarsAwarded() > 0)
        {
            MakeGameHarder();
        }
        else
        {
            MakeGameEasier();
        }
        OnQuitPressed();
        if (m_XPBarGO != null)
        {
            m_XPBarGO.InterruptBar(AfterLevelCheck, true);
        }
        else
        {
            AfterLevelCheck();
        }
    }

    private void AfterLevelCheck()
    {
        // Uses the same ad placement as the pause-quit path. OnAdFinished runs either after the ad
        // or at once if none was shown.
        if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_pause_quit", OnAdFinished))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnAdFinished();
        }
    }

    /// <summary>
    /// Restarts the current mode. It stops pending coroutines and popups, destroys the arena and
    /// milestones, calls Configure with a fresh arena and clears per-run flags.
    /// </summary>
    public void OnRetryPressed()
    {
        if(m_crossPromotionObject != null)
        {
            Destroy(m_crossPromotionObject);
            m_crossPromotionObject = null;
        }
        if (m_starsCoroutine != null)
        {
            // Stopping the results coroutine partway through would leave counting frozen, so
            // counting is turned back on here.
            StopCoroutine(m_starsCoroutine);
            m_starsCoroutine = null;
            m_stopCounting = false;
        }
        if (m_endlessOverCoroutine != null)
        {
            StopCoroutine(m_endlessOverCoroutine);
            m_endlessOverCoroutine = null;
        }
        if (m_disableInput != null)
        {
            StopCoroutine(m_disableInput);
            m_disableInput = null;
        }
        m_startedCountingDown = false;

        if (m_popupShareMoment != null)
        {
            Destroy(m_popupShareMoment.gameObject);
            m_popupShareMoment = null;
        }

        // StartCoroutine needs an active GameObject, so the short retry block only starts when
        // this screen is active.
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(RetryPressed());
        }
        m_challengeCompleteUI.gameObject.SetActive(false);
        m_endlessOverUI.gameObject.SetActive(false);

        if (m_arena != null && m_arena.gameObject != null)
        {
            // Destroy only takes effect at the end of the frame, so the arena is turned off first.
            // This stops it running next to the newly loaded one for the rest of the frame.
            m_arena.gameObject.SetActive(false);
            Destroy(m_arena.gameObject);
        }

        RemoveMilestones();
        MonoSingleton<LevelManager>.Instance.RemoveBackground();

        if (m_isEndless)
        {
            // Spout thresholds start again from distance 0 for the new endless arena.
            m_lastNewBalls = 0;
            Configure(MonoSingleton<LevelManager>.Instance.LoadEndlessLevel(), m_isAR, true);
            m_dontDropAnim.Play(ANIM_FLICKER, -1, 0f);
        }
        else
        {
            // Challenge retries skip the intro and tell the challenge spout this is a retry.
            Configure(MonoSingleton<LevelManager>.Instance.ReloadLevel(), m_isAR, false, true, true);
            if (!m_isDailyChallenge)
            {
                m_gameplayStarReqs.Configure(m_arena);
            }
        }

        SendGameOverNextOption("retry");

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_RETRY, UI_CHANNEL, 1f);
        m_pauseUI.SetActive(false);
        m_usedContinue = false;
        m_freeContinueUsed = false;
        m_textureSnap = null;
        Time.timeScale = 1;
        m_allowPause = true;
        m_stopCounting = false;
        m_camera.SetLerpToPosition(false);
        // Timed challenges restart their timer visuals and countdown. The countdown stays stopped
        // until StartTimer or StartTimerAR is called.
        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && !m_isEndless)
        {
            ResetTimeElements();
        }
        GameplayEvents.SendShapeInteractionEvent(true);
        GameplayEvents.SendLevelRetryEvent();

        // Runs last, so it can turn input off again after the SendShapeInteractionEvent(true)
        // above if the extra-balls popup appears.
        TryShowExtraBalls();
    }

    private void SendGameOverNextOption(string nextOption)
    {
        List<Param> eventParams = new List<Param>();
        eventParams.Add(new Param("next_option", nextOption));
        eventParams.Add(new Param("level_number", MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()));
        eventParams.Add(new Param("level_id", MonoSingleton<LevelManager>.Instance.GetCurrentLevelID()));

        Dispatcher.SendEvent("spillz_game_over_next_option", eventParams.ToArray());
    }

    /// <summary>
    /// Restarts the egg timer from 0 at the level's speed and reloads the countdown. It leaves the
    /// countdown stopped and the warning index reset. AR hides the timer and moves it above the
    /// star panel until the platform is placed.
    /// </summary>
    private void ResetTimeElements()
    {
        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            Animator timerAnimator = m_eggTimer.GetComponent<Animator>();
            timerAnimator.Play(EGG_TIMER, -1, 0f);
            float speed = 1f / MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            timerAnimator.speed = speed;
            m_warningIndex = m_warningTimer;
            m_shouldDecreaseTimer = false;
            m_timerRunningWhenPaused = false;
            RestartTimerAnimation();
            m_challengeTimer = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            if(m_isAR)
            {
                m_timerGameObject.SetActive(false);
                ReorderTimerOnTop();
            }
        }
    }

    /// <summary>
    /// m_quit is only ever set in this class, so only the first call navigates. Endless, tutorial
    /// and daily runs go back to the start screen. Other challenges record the level just played,
    /// then AR pops its screen and the rest open the challenges map.
    /// </summary>
    private void OnAdFinished()
    {
        if (!m_quit)
        {
            m_quit = true;

            if (m_isEndless || m_ftueMode || m_isDailyChallenge)
            {
                SpillzScreenManager.ReplaceAllScreens(ScreenID.START_SCREEN);
            }
            else
            {
                MonoSingleton<LevelManager>.Instance.SetJustPlayedLevel(MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                if (m_isAR)
                {
                    MonoSingleton<UI.ScreenManager>.Instance.PopScreen();
                }
                else
                {
                    SpillzScreenManager.ReplaceAllScreens(ScreenID.CHALLENGES_MAP_SCREEN);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every marker and empties the list so the next endless run starts without them.
    /// </summary>
    private void RemoveMilestones()
    {
        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; ++i)
            {
                Destroy(m_milestones[i].gameObject);
            }
        }
        m_milestones.Clear();
    }

    /// <summary>
    /// Without internet only the no-connection popup is shown. A free continue is granted at once.
    /// Otherwise a video is requested from the Android activity with this GameObject's name plus
    /// "1".
    /// </summary>
    public void OnContinuePressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowPopUpNoConnection(true);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONTINUE_PRESSED, UI_CHANNEL, 1f);

            if (GameSettingsUtils.ShouldGiveFreeContinue())
            {
                m_freeContinueUsed = true;
                OnContinueUsed();
            }
            else
            {
                AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("showVideo", gameObject.name + "1");
            }
        }
    }

    /// <summary>
    /// Gives the endless run another chance. It clears the active blocks through an arena coroutine
    /// run on this component, hides the game-over UI, and turns pause, input, counting and music
    /// back on. The cast assumes an endless arena.
    /// </summary>
    public void OnContinueUsed()
    {
        m_usedContinue = true;
        EndlessArena arena = (EndlessArena)m_arena;
        StartCoroutine(arena.DestroyActiveBlocks(m_isEndless));
        m_endlessOverUI.gameObject.SetActive(false);
        m_allowPause = true;
        GameplayEvents.SendShapeInteractionEvent(true);
        m_stopCounting = false;
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);
    }

    /// <summary>
    /// Moves the popup to the last sibling so it draws over everything else on this screen before
    /// it is shown or hidden.
    /// </summary>
    private void ShowPopUpNoConnection(bool show)
    {
        if (m_popUpNoConnection != null)
        {
            m_popUpNoConnection.transform.SetSiblingIndex(gameObject.transform.childCount - 1);
            m_popUpNoConnection.SetActive(show);
        }
    }

    /// <summary>
    /// Works like OnContinuePressed. Offline shows the popup, a free spin opens the spinner at
    /// once, and otherwise the button is hidden and a video is requested with the name suffix "2".
    /// </summary>
    public void OnBonusSpinPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        { 
            ShowPopUpNoConnection(true);
        }
        else
        {
            ShowPopUpNoConnection(false);
            RemoveFtueHand();
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_BONUS_SPINNER_BUTTON, UI_CHANNEL, 1f);

            if (GameSettingsUtils.ShouldGiveFreeBonusSpin())
            {
                OnBonusSpinRewardAdFinished();
            }
            else
            {
                m_bonusSpinButton.gameObject.SetActive(false);
                AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("showVideo", gameObject.name + "2");
            }
        }
    }

    public void OnBonusSpinRewardAdFinished()
    {
        m_bonusSpinner.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ends a challenge. The spout dies and the warning ends first in every case. Nothing more
    /// happens if no balls have spawned yet, or if a timed level's timer is at or below 0, because
    /// TimerOver and EndGame handle that ending.
    /// </summary>
    private void HandleLevelFinished()
    {
        m_challengeSpout.Die();
        CancelWarning();
        
        if (m_arena)
        {
            BallSpawner ballSpawner = m_arena.GetChallengeBallSpawner();
            if (ballSpawner && !ballSpawner.HasSpawnedBalls())
            {               
                return;
            }
        }

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && m_challengeTimer <= 0)
        {
            return;
        }

        //Disable TIPS Textbox
        m_messageBoxContainer.gameObject.SetActive(false);

        m_challengeCompleteUI.gameObject.SetActive(true);
        Animator eggTimerAnimator = m_eggTimer.GetComponent<Animator>();
        // Speed 0 freezes the egg timer on its current frame.
        eggTimerAnimator.speed = 0f;
        Animator challengeCompleteAnim = m_challengeCompleteUI.GetComponent<Animator>();
        challengeCompleteAnim.Play(ANIM_CHALLENGE_REACHED_LEVEL_END);
        MonoSingleton<AudioManager>.Instance.PauseChannel(MUSIC_GAMEPLAY_CHANNEL, 0f);

        m_challengeCompleteLevelSelectText.text = TextManager.Get("ChallengeComplete.LevelSelect");

        // The first tutorial play swaps the level-select text and hides the retry button.
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            m_challengeCompleteLevelSelectText.text = TextManager.Get("FTUE.Complete");
            m_challengeCompleteRetryButtonObject.enabled = false;
            m_challengeCompleteRetryButtonImage.enabled = false;
            m_challengeCompleteRetryButtonText.enabled = false;
        }

        // The null check starts the results coroutine only once per run. OnRetryPressed and the
        // tutorial-failure path clear it again.
        if (m_starsCoroutine == null)
        {
            m_starsCoroutine = StopCountBallsTimer();
            StartCoroutine(m_starsCoroutine);
        }

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            m_shouldDecreaseTimer = false;
        }
    }

    /// <summary>
    /// Creates at most one cross-promotion object. The featured version comes first when its prefab
    /// exists and the manager allows it, otherwise the ambient version under the same checks. The
    /// endless flag picks which pair of containers holds it.
    /// </summary>
    private void GenerateCrossPromotion(bool endless)
    {
        bool canShowFeatured = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURED);
        if (m_crossPromotionObject == null)
        {
            List<CrossPromotion.VisualDependency> endGame = new List<CrossPromotion.VisualDependency>();
            endGame.Add(new CrossPromotion.VisualDependency(false, m_shareMomentContainer));
            
            if (m_crossPromotionFeaturedModel != null && canShowFeatured)
            {
                
                GameObject featuredContainer = endless ? m_crossPromotionFeaturedContainerEndless : m_crossPromotionFeaturedContainer;
                m_crossPromotionObject = Instantiate(m_crossPromotionFeaturedModel, featuredContainer.transform);
                CrossPromotionAmbient ambient = m_crossPromotionObject.GetComponent<CrossPromotionAmbient>();
                ambient.Init(CrossPromotionLocations.FEATURED, CROSS_PROMOLOCATION_FEATURE, endGame);
            }
            else
            {
                bool canShowAmbient = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);
                if(m_crossPromotionAmbientModel != null)
                {
                    if(canShowAmbient)
                    {
                        GameObject ambientContainer = endless ? m_crossPromotionAmbientContainerEndless : m_crossPromotionAmbientContainer;
                        m_crossPromotionObject = Instantiate(m_crossPromotionAmbientModel, ambientContainer.transform);
                        CrossPromotionAmbient ambient = m_crossPromotionObject.GetComponent<CrossPromotionAmbient>();
                        ambient.Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION_AMBIENT, endGame);
                    }
                }
            }
        }
    }

    private void HandleGamePaused(bool paused)
    {
        // Paused runs stop updating the ball count and distance. Timed levels also freeze the
        // countdown, and resuming restarts it only if it was running when paused.
        m_stopCounting = paused;

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            if (paused)
            {
                m_timerRunningWhenPaused = m_shouldDecreaseTimer;
                m_shouldDecreaseTimer = false;
            }
            else if (m_timerRunningWhenPaused)
            {
                m_shouldDecreaseTimer = true;
                m_timerRunningWhenPaused = false;
            }
        }
    }

    private void TryToShowShareMoment()
    {
    }

    /// <summary>
    /// Does nothing for the tutorial level. It raises the counter if no stars are stored yet for
    /// this level, then calls showInters and requestVideoAD on the current Android activity.
    /// </summary>
    private void OnLevelFinished()
    {
        if (MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE())
        {
            return;
        }

        if (MonoSingleton<ChallengesDataManager>.Instance.GetLevelStars(MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()) <= 0)
        {
            int numLevelsSinceFp = SaveDataManager.GetInt(KEY_NUMBER_OF_LEVELS_SINCE_FREE_PRIZE, 0);
            numLevelsSinceFp++;
            SaveDataManager.SetInt(KEY_NUMBER_OF_LEVELS_SINCE_FREE_PRIZE, numLevelsSinceFp);
        }

        AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("showInters");
        currentActivity.Call("requestVideoAD");
    }

    /// <summary>
    /// Waits WAIT_TIME for the balls to settle, then freezes the count and shows the results. Daily
    /// challenges show their end panel and stats. Other challenges turn the ball count into stars,
    /// with exactly 100 balls passed as a flag, and update counters and analytics.
    /// </summary>
    private IEnumerator StopCountBallsTimer()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        m_pauseTime = true;
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
        GameplayEvents.SendPlayableGameplayFinishedEvent();
        GameplayEvents.SendShapeInteractionEvent(false);
        m_stopCounting = true;

        if (m_isDailyChallenge)
        {
            m_challengeCompleteUI.gameObject.SetActive(false);
            m_dailyChallengeEnd.Configure(m_timer, m_numBalls, this);
            m_dailyChallengeEnd.gameObject.SetActive(true);

            List<Param> eventParams = new List<Param>();
            eventParams.Add(new Param("score", m_numBalls));
            eventParams.Add(new Param("time", m_timer));
            eventParams.Add(new Param("level_number", MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()));
            eventParams.Add(new Param("level_id", MonoSingleton<LevelManager>.Instance.GetCurrentLevelID()));
            eventParams.Add(new Param("rank", MonoSingleton<DailyChallenges>.Instance.GetRank(m_timer, m_numBalls)));
            eventParams.Add(new Param("best_rank", MonoSingleton<DailyChallenges>.Instance.GetCurrentRank()));
            Dispatcher.SendEvent("daily_challenge_stats", eventParams.ToArray());
        }
        else
        {
            // Stars come from the ball count frozen at this moment, checked against the level's
            // thresholds in the stars widget.
            m_starsWidget.SetNumStars(m_numBalls);

            if (m_starsWidget.GetStarsAwarded() > 0)
            {
                OnLevelFinished();
            }

            m_challengeComplete.Initialise(m_starsWidget.GetStarsAwarded(), m_isAR, m_numBalls == 100);
            GenerateCrossPromotion(false);
            if (!m_ftueMode && m_starsWidget.GetStarsAwarded() > 0)
            {
                int challengesBeaten = UnityEngine.PlayerPrefs.GetInt(CHALLENGES_BEATEN_KEY, 0);
                challengesBeaten++;
                UnityEngine.PlayerPrefs.SetInt(CHALLENGES_BEATEN_KEY, challengesBeaten);
                MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, challengesBeaten);
                if (!m_isAR)
                {
                    m_challengeComplete.SetShareMomentCallback(TryToShowShareMoment);
                }
            }

            SendGameFinishedAnalytics(m_starsWidget.GetStarsAwarded() <= 0 ? "game_over" : "completed");

            // A first tutorial play that ends below the first star threshold reloads the tutorial
            // level and runs Configure again. m_starsCoroutine ends up null, so the next
            // LevelFinished can start the results again.
            if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete() && m_numBalls < m_arena.level.GetStarRequirement(0))
            {
                m_challengeCompleteUI.gameObject.SetActive(false); 
                m_starsCoroutine = StopCountBallsTimer();                                       
                StartCoroutine(m_starsCoroutine);

                FtueLevel.SetFailedFirstAttempt(true);
                Dispatcher.SendEvent("tutorial_failed");

                Destroy(m_arena.gameObject);

                Arena arena = MonoSingleton<LevelManager>.Instance.LoadTutorialLevel(m_messageBoxContainer);
                Configure(arena);

                if (m_starsCoroutine != null)
                {
                    StopCoroutine(m_starsCoroutine);
                    m_starsCoroutine = null;
                }
            }
            else if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
            {
                Dispatcher.SendEvent("tutorial_played");
                MonoSingleton<FtueSystem>.Instance.SetFtueFirstPlayComplete();
            }
        }
    }

    /// <summary>
    /// Not sent during the tutorial. It fills a fixed array of 15 parameters. The as-cast leaves
    /// extra_balls_offered false when the central spout is not a challenge spout.
    /// </summary>
    private void SendGameFinishedAnalytics(string cause)
    {
        if(!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            return;
        }

        Param[] eventParams = new Param[15];
        eventParams[0] = new Param { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()};
        eventParams[1] = new Param { name = "balls_left", value = m_numBalls};

        string cupName = string.Empty;

        if (m_helperCupUsed)
        {
            cupName = "helperCup";
        }
        else
        {
            Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
             SpillzInventoryItemAccessor cupData = cup.GetDetails();
            cupName = cupData.localisationKey;
        }
        eventParams[2] = new Param { name = "cup_type", value = cupName };
        eventParams[3] = new Param { name = "status", value = (m_starsWidget.GetStarsAwarded() <= 0) ? "failed" : "completed" };

        ChallengeSpout spout = m_arena.GetCentralSpout() as ChallengeSpout;
        
        eventParams[4] = new Param { name = "extra_balls_offered", value = (spout != null) ? spout.GetWasBallsOffered() : false };

        // Reports the settings' spout ball count when the extra balls were taken this session, and
        // 0 otherwise.
        int ballsTaken = 0;
        if (m_challengeSpountBallsTaken)
        {
            ballsTaken = m_settings.numBallsInChallengeSpout;
        }
        eventParams[5] = new Param { name = "extra_balls_taken", value = ballsTaken };
        eventParams[6] = new Param { name = "difficulty_level", value = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel() };

        string backgroundType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BACKGROUND).clientID;
        eventParams[7] = new Param { name = "background_type", value = backgroundType };

        string ballType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BALLS).clientID;
        eventParams[8] = new Param { name = "ball_type", value = ballType };

        string blockType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BLOCKS).clientID;
        eventParams[9] = new Param { name = "block_type", value = blockType };
        eventParams[10] = new Param { name = "xp_awarded", value = m_starsWidget.GetXPToGive() };
        eventParams[11] = new Param { name = "is_ar", value = MonoSingleton<LevelManager>.Instance.GetLevelCategory() };
        eventParams[12] = new Param { name = "level_id", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelID() };
        
        eventParams[13] = new Param("cause", cause);
        eventParams[14] = new Param("stars", m_starsWidget.GetStarsAwarded());

        Dispatcher.SendEvent("spillz_challenge_stats", eventParams);
    }

    /// <summary>
    /// Creates the hand only if none exists, parented to this screen. RemoveFtueHand destroys it.
    /// </summary>
    protected void CreateFtueHand()
    {
        if (m_ftueHand == null)
        {
            GameObject ftueObject = GameObject.Instantiate(m_prefabFtueHand);
            ftueObject.transform.SetParent(transform, false);
            m_ftueHand = ftueObject.GetComponent<FtueHand>();
        }
    }

    private void FtueHandFinished()
    {
        RemoveFtueHand();
    }

    protected void RemoveFtueHand()
    {
        if (m_ftueHand != null)
        {
            Destroy(m_ftueHand.gameObject);
            m_ftueHand = null;
        }
    }

    private void RemoveChallengeSpout()
    {
        if(!m_isEndless && !m_isAR)
        {
        }
    }

    private void RemoveBonusSpinButton()
    {
        m_bonusSpinButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any shape press counts towards the first screenshot and removes the tutorial hand and the
    /// bonus-spin button.
    /// </summary>
    private void HandleShapePressed(Shape shapePressed)
    {
        m_shapesPoppedCount++;
        RemoveFtueHand();
        RemoveChallengeSpout();
        RemoveBonusSpinButton();
    }

    /// <summary>
    /// Shows the power-up panel and replays the intro on this screen's own Animator from the start.
    /// The hide and flash methods below replay their states the same way.
    /// </summary>
    public void RevealPowerupTimer()
    {
        m_powerUpTimer.ShowPowerUpPanel(true);
        Animator animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_INTRO, -1, 0f);
    }

    public void HidePowerupTimer()
    {
        Animator animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_OUTRO, -1, 0f);
    }

    public void FlashPowerupTimer()
    {
        Animator animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_EXPIRING, -1, 0f);
    }

    /// <summary>
    /// Builds the 14-parameter endless event from the current distance, the arena's ball sources,
    /// bonus-spinner state, equipped theme items, the walls setting, XP and the continue flag. The
    /// cast assumes an endless arena.
    /// </summary>
    private void SendEndlessGameOverEvent(string reason)
    {
        Param[] eventParams = new Param[14];
        eventParams[0] = new Param { name = "score", value = m_distance };

        Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
        SpillzInventoryItemAccessor cupData = cup.GetDetails();
        eventParams[1] = new Param { name = "cup_type", value = cupData.localisationKey };

        EndlessArena arena = (EndlessArena)m_arena;
        eventParams[2] = new Param { name = "balls_claimed", value = arena.GetBallsClaimed() };
        eventParams[3] = new Param { name = "balls_from_ads", value = arena.GetBallsFromAds() };
        eventParams[4] = new Param { name = "free_balls_from_no_ads", value = arena.GetFreeBallsFromNoAds() };
        eventParams[5] = new Param { name = "powerup_offered", value = m_bonusSpinner.GetPowerUpID() };
        eventParams[6] = new Param { name = "powerup_used", value = m_bonusSpinner.WasShown() };

        string backgroundType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BACKGROUND).clientID;
        eventParams[7] = new Param { name = "background_type", value = backgroundType };

        string ballType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BALLS).clientID;
        eventParams[8] = new Param { name = "ball_type", value = ballType };

        string blockType = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CATEGORY_BLOCKS).clientID;
        eventParams[9] = new Param { name = "block_type", value = blockType };
        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        bool walls = gameSettings.endlessSettings.enableWalls;
        eventParams[10] = new Param { name = "walls", value = walls ? 1 : 0 };
        eventParams[11] = new Param { name = "xp_awarded", value = m_endlessOverUI.GetXPToGive() };

        eventParams[12] = new Param("cause", reason);
        eventParams[13] = new Param("continue_used", m_usedContinue);

        Dispatcher.SendEvent("spillz_endless_stats", eventParams);
    }

    #region Leaderboard Methods

    /// <summary>
    /// Called by the leaderboard server with the scores and passes them to GotLeaderboard.
    /// </summary>
    public void LeaderboardSuccess(List<HighScoreObject> scores)
    {
        GotLeaderboard(scores);
    }

    public void LeaderboardFail(Hashtable error)
    {
        // Without the leaderboard, the personal best still gets its marker.
        CreateSingleMilestone();
        ReorderPauseMenu();
    }

    #endregion Leaderboard Methods

    /// <summary>
    /// Only a finished video grants the continue. Any other result leaves the game-over sequence as
    /// it is.
    /// </summary>
    void OnAdResult(AdsManager.VideoResult result)
    {
        if(result == AdsManager.VideoResult.Finished)
        {
            Dispatcher.SendEvent("ad_video_continue");
            OnContinueUsed();
        }
    }

    /// <summary>
    /// Only a finished video opens the bonus spinner.
    /// </summary>
    void OnBonusSpinResult(AdsManager.VideoResult result)
    {
        if (result == AdsManager.VideoResult.Finished)
        {
            Dispatcher.SendEvent("spillz_ad_bonus_spin_shown");
            OnBonusSpinRewardAdFinished();
        }
    }

    /// <summary>
    /// Passes 50 to the challenge spout's BallSpawn.
    /// </summary>
    public void OnSpoutReturnAd()
    {
        m_challengeSpout.BallSpawn(50);
    }
}
