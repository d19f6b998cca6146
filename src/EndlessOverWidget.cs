/*
 * Shows the endless-mode game-over score, grants XP derived from it, and offers an optional ad
 * that doubles the XP. Configure sets the scores and XP and sends score-range ad events. An
 * animation event, or InterruptAnim when skipped, then grants the XP once and decides whether the
 * double-XP button appears. OnDoubleXPPressed starts a video through the Android activity, and
 * OnAdFinished grants the same amount again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvrarioObjects.GameSettings;
using Core.Audio;
using Core.Utils;
using Core.Platform;
using Application = UnityEngine.Application;

public class EndlessOverWidget : BaseBehaviour
{
	private const float XP_DOUBLE_REWARD = 2f;
	private const string ANIM_DOUBLE_XP = "XPDoublerRollOverLoop";
	private const string REWARD_DOUBLE_XP = "EndlessRewardDoubleXP";

	[SerializeField] private GameObject m_doubleXPButton;
	[SerializeField] private Text m_score;
	[SerializeField] private Text m_bestScore;

	private int m_xpToGive;
	private float m_xpMultiplier;
    private Action m_shareMomentCallback;

	private bool m_hasStartedAnimating;
	private bool m_hasGivenXP;

	public void Configure(int score, int bestScore)
	{
		EvrarioObjects.GameSettings.XPSystemSettings xpSettings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.
            Instance.GetGameSettings().xpSystemSettings;
		// A zero modifier is replaced by 1 so the division cannot fail. For example, a score of 45
		// with a modifier of 3 gives 15 XP.
		m_xpMultiplier = XP_DOUBLE_REWARD;
		
		if (!xpSettings.xpSystemOn || Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.HasUserHitLevelCap() ||
            Application.internetReachability == NetworkReachability.NotReachable)
			m_doubleXPButton.SetActive(false);
		
		m_score.text = score.ToString();
		m_bestScore.text = bestScore.ToString();

		float modifier = xpSettings.xpModifier;
		if (Mathf.Approximately(modifier,0f))
		{
			modifier = 1;
		}

		m_xpToGive = (int)(score/modifier);

		// Range events add up: every score sends the first one, and each threshold passed adds
		// another. For example, a score of 45 sends three events.
		Core.Analytics.Dispatcher.SendAdEvent("game_over_score_range_20");
		if (score > 20)
		{
			Core.Analytics.Dispatcher.SendAdEvent("game_over_score_range_40");
		}
		if (score > 40)
		{
			Core.Analytics.Dispatcher.SendAdEvent("game_over_score_range_80");
		}
		if (score > 80)
		{
			Core.Analytics.Dispatcher.SendAdEvent("game_over_score_range_150");
		}
		if (score > 150)
		{
			Core.Analytics.Dispatcher.SendAdEvent("game_over_score_range_max");
		}

		m_hasStartedAnimating = false;
		m_hasGivenXP = false;
	}

	public int GetXPToGive()
	{
		return m_xpToGive;
	}

	public void ResetXPToGive()
	{
		m_xpToGive = 0;
	}

	public bool CanSkip()
	{
		// Skipping is allowed when the XP system is off or when XP has already been granted.
		return !(Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings.xpSystemOn) || m_hasStartedAnimating;
	}

	public void InterruptAnim()
	{
		AnimEventGiveXP();
	}

	public void AnimEventGiveXP()
	{
		// This guard makes the grant happen once, whether it comes from the animation event or
		// from InterruptAnim. Both flags are set before the early out, so CanSkip returns true
		// even when there is nothing to give.
		if (!m_hasGivenXP)
		{
			m_hasGivenXP = true;
			m_hasStartedAnimating = true;

			XPSystemSettings settings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.
                Instance.GetGameSettings().xpSystemSettings;
			if (settings.xpSystemOn && !Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.HasUserHitLevelCap())
			{
				// Rounds up after doubling, so 15 becomes 30. Both level-up checks must run before
				// GiveXP changes the player's total.
				int doubleValue = (Mathf.CeilToInt(m_xpToGive * XP_DOUBLE_REWARD));

				if (m_xpToGive <= 0)
				{
					// early out if there is nothing to give
					return;
				}

				// Will the player level up with and without the doubled XP? Used to decide whether the button is shown
				bool willLevelUpWithoutDouble = Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.WillLevelUp(m_xpToGive);
				bool willLevelUpWithDouble = Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.WillLevelUp(doubleValue);

				Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.GiveXP(m_xpToGive);

				// Show or hide button and play animation if needed
				if (Application.internetReachability == NetworkReachability.NotReachable ||
                    !Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.CanShowUserRequestedAd(REWARD_DOUBLE_XP))
				{
					m_doubleXPButton.SetActive(false);
				}
				else
				{
					// If the player levels up anyway, doubling adds nothing visible, so the button
					// stays hidden.
					if (willLevelUpWithoutDouble)
					{
						m_doubleXPButton.SetActive(false);
						Core.Events.XPSystemEvents.SendDoubleXPLevelUp(false);
					}
					else
					{
						bool show = CanShowDoubleXPButton();
						m_doubleXPButton.SetActive(show);
                        SendDoubleXPAnalytics();

                        if (willLevelUpWithDouble)
						{
							if (show)
							{
								m_doubleXPButton.GetComponent<Animator>().Play(ANIM_DOUBLE_XP);
								Core.Events.XPSystemEvents.SendDoubleXPLevelUp(true);
							}
						}
						else
						{
							Core.Events.XPSystemEvents.SendDoubleXPLevelUp(false);
						}
					}
				}
			}
		}
    }

	public bool CanShowDoubleXPButton()
	{
		XPSystemSettings settings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;
		// The integer Range excludes its upper bound, so the roll is 1 to 99. A setting of 30
		// shows the button on 30 of 99 rolls, a setting of 99 or more always shows it, and 0 never
		// does.
		int randomValue = UnityEngine.Random.Range(1, 100);
		return randomValue <= settings.xpDoubleButtonShowPercentage;
	}

    private void SendDoubleXPAnalytics()
    {
        Core.Analytics.Dispatcher.SendEvent("double_xp_displayed");
    }

    private void SendDoubleXPPressedAnalytics()
    {
        Core.Analytics.Dispatcher.SendEvent("double_xp_accepted");
    }

    public void OnDoubleXPPressed()
	{
		Debug.LogError(transform.name + "      EndlessOverWidget ");

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GameplayEvents.SendShowNoConnection(true);
		}
		else
		{
			SendDoubleXPPressedAnalytics();

			// The using blocks release the Java references after the call. The activity's
			// showVideo method receives this object's name.
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				activity.Call("showVideo", gameObject.name);
			}
		}
	}

	public void HideDoubleXPButton()
	{
		m_doubleXPButton.SetActive(false);
	}

    public void AnimEventShareMoment()
    {
        if (m_shareMomentCallback != null)
        {
            m_shareMomentCallback();
        }
    }

    public void SetShareMomentCallback(Action callback = null)
    {
        m_shareMomentCallback = callback;
    }

    public void OnAdFinished()
    {
        // The amount was already granted once in AnimEventGiveXP, so granting it again doubles the
        // total. The button is hidden afterwards.
        Core.Utils.MonoSingleton<Core.XP.XPManager>.Instance.GiveXP(m_xpToGive);
        m_doubleXPButton.SetActive(false);
    }
}
