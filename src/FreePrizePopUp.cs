using Core.Ads;
using Core.Utils;
using UI;
using UnityEngine;

/// <summary>
/// The challenge map's free prize offer, shown after a set number of levels: a watched video opens
/// the XPRewardScreen with a prize that is equipped for free.
/// </summary>
public class FreePrizePopUp : BaseBehaviour
{
    private const string FREE_PRIZE_REWARD_AD = "free_prize_reward_ad";
    private const string XP_REWARD_SCREEN = "Prefabs/Screens/XPRewardScreen";

    protected override void OnEnable()
    {
        base.OnEnable();
        SaveDataManager.SetInt(BucketGameplay.NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN, 0);
    }

    public void OnWatchPressed()
    {
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, FREE_PRIZE_REWARD_AD);
    }

    public void OnClosePressed()
    {
        gameObject.SetActive(false);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        ChallengeMapScreen map = transform.parent.GetComponent<ChallengeMapScreen>();
        OnClosePressed();
        if (result == AdsManager.VideoResult.Finished)
        {
            XPRewardScreen reward = (XPRewardScreen)ScreenManager.Instance.PushScreen(XP_REWARD_SCREEN, false);
            reward.Config(() =>
            {
                ScreenManager.Instance.PopScreen();
                map.CupSelectionChanged();
            }, null, true);
        }
    }
}
