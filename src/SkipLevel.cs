using Core.Ads;
using Core.Analytics;
using Core.Utils;
using UnityEngine;
using Application = UnityEngine.Application;

/// <summary>
/// Shows the skip button only after enough fails on the current level, online, outside endless
/// levels and when the reward ad is available.
/// </summary>
public class SkipLevel : BaseBehaviour
{
    [SerializeField]
    private GameObject m_button = null;

    protected override void Awake()
    {
        base.Awake();

        // Subscribed in Awake and removed in OnDestroy so the static events never call a destroyed
        // button.
        GameplayEvents.LevelRetry += CheckForSkip;
        // Any shape press hides the button until the next retry checks again.
        GameplayEvents.ShapePressed += DisableSkip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameplayEvents.LevelRetry -= CheckForSkip;
        GameplayEvents.ShapePressed -= DisableSkip;
    }

    protected override void Start()
    {
        base.Start();
        CheckForSkip();
    }

    private void DisableSkip(Shape shapePressed)
    {
        m_button.SetActive(false);
    }

    private void CheckForSkip()
    {
        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        int index = LevelManager.Instance.GetCurrentLevelIndex();
        // Fails are stored per level index, keyed by the index as text.
        int levelFails = SaveDataManager.GetInt(BucketGameplay.LEVEL_FAILS, index.ToString());

        bool bCanShowSkipLevel = AdsManager.Instance.CanShowUserRequestedAd("RewardSkipLevel");

        if (Application.internetReachability == NetworkReachability.NotReachable || LevelManager.Instance.IsCurrentLevelEndless() || !bCanShowSkipLevel)
        {
            m_button.SetActive(false);
        }
        else
        {
            m_button.SetActive(levelFails >= gameSettings.gamePlaySettings.failsBeforeSkip);
        }
    }

    public void OnSkipLevelPressed()
    {
        //Check we actually have internet connection
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }

        //Get var ref
        var levelManager = LevelManager.Instance;
        var cupManager = MonoSingleton<ChallengesDataManager>.Instance;

        // Only a fully watched ad skips; skipped or failed results leave the level unchanged.
        AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
        {
            if (result == AdsManager.VideoResult.Finished)
            {
                string cupID = levelManager.GetCurrentCup().Identifier;
                int levelID = levelManager.GetCurrentLevelIndex();

                // Marks the level as passed with zero stars so progression can continue.
                cupManager.SetLevelStars(cupID, levelID, 0, 0, true);

                Core.Analytics.Dispatcher.SendEvent("level_skipped",
                    new Core.Analytics.Dispatcher.Param("level_id", LevelManager.Instance.GetCurrentLevelID()),
                    new Core.Analytics.Dispatcher.Param("level_number", LevelManager.Instance.GetCurrentLevelIndex()));
				
				levelManager.SetJustPlayedLevel(levelManager.GetCurrentLevelIndex());
				
				//Replace screen
				SpillzScreenManager.ReplaceAllScreens(ScreenID.CHALLENGES_MAP_SCREEN);
			}
        }, "RewardSkipLevel");
    }
}
