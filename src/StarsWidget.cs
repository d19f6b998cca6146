/*
 * Shows the end-of-level stars and hands out XP after the star animations, with an optional
 * rewarded-video button that doubles it. SetNumStars counts the stars earned, staggers their fill
 * animations and works out the XP; OnStarFinished for the last earned star, or a fixed delay when
 * none were earned, leads to GiveXP, which grants XP, decides whether the double-XP button shows
 * and saves the star count. IsAnimating stays true from SetNumStars until that delayed GiveXP
 * finishes. An XP-reward-closed event marks the widget so that the next enable replays the earned
 * stars' looping animation.
 */
using Assets.ProFlares;
using Beebyte.Obfuscator;
using Core;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Backend;
using Core.Events;
using Core.Utils;
using Core.XP;
using DigitalOpus.MB.Core;
using DigitalOpus.MB.Core.SceneStitcher;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UI.InGameUIPachinko.Popups;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Application = UnityEngine.Application;


public class StarsWidget : BaseBehaviour
{
    private const float XP_DOUBLE_REWARD = 2f;

    private const string REWARD_DOUBLE_XP = "RewardDoubleXP";
    private const string ANIM_DOUBLE_XP = "XPDoublerRollOverLoop";

    private const string ANIM_STAR_IN = "CCStarFill";
    private const string ANIM_STAR_EMPTY = "CCStarEmpty";
    private const string ANIM_STAR_LOOP = "FilledLoop";
    private const string ANIM_END_STATE = "ChallengeEndFinishedState";

    private const float XP_WAIT_TIME = 0.5f;
    private const float STAR_DELAY = 0.2f;
    private const float XP_DELAY = 1.2f;

    private const string SFX_DOUBLE_XP = "DoubleXPButton";

    [SerializeField] private Text[] m_starRequirements;
    [SerializeField] private GameObject m_doubleXPButton;
    [SerializeField] private Animator[] m_starAnimators;
    [SerializeField] private GameObject m_popUpNoConnection;
    private Level m_level;
    private int m_starsAwarded;
    private int m_ballCount;
    private int m_xpToGive;
    private float m_xpMultiplier;
    private bool m_playStarsOnEnable;
    private bool m_isAnimating;

    protected override void Start()
    {
        base.Start();
        // Subscribed in Start and removed in OnDestroy, so the flag can be set even while the
        // widget is inactive.
        UIEvents.XPRewardClosed += PlayStarAnims;
    }

    protected override void  OnDestroy()
    {
        base.OnDestroy();
        UIEvents.XPRewardClosed -= PlayStarAnims;
    }

    public void Configure(Level level)
    {
        m_level = level;

        // Assumes the level defines a requirement for every index of the text array.
        for(int i = 0; i < m_starRequirements.Length; ++i)
        {
            m_starRequirements[i].text = level.GetStarRequirement(i).ToString();
        }
    }

    /// Use this to get the XP number for Game_End, which gets sent immediately. If we give the XP immediately after, the animation for XP getting awarded looks buggy.
	/// This way if the player exits before we give the XP at the AdManager, then they don't get the XP for beating the level.
    public int GetXPToGive()
    {
        return m_xpToGive;
    }

    public void OnDoubleXPPressed()
    {

        // The button is hidden a tenth of a second after the press, whether or not the network
        // check below passes.
        StartCoroutine(BTSetActive(.1f));
        UnityEngine.Debug.LogError(gameObject.name + "   StarsWidget ");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_DOUBLE_XP);

        SendDoubleXPPressedAnalytics();
        // The using block disposes the Java class handle after the activity's showVideo method is
        // called with this object's name.
        using (AndroidJavaClass androidClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var activity = androidClass.GetStatic<AndroidJavaObject>("currentActivity");

            activity.Call("showVideo", gameObject.name);
        }
        
    }

    [SkipRename]
    public void GiveXP()
    {
        // Hidden first; XPToGiveCalculation may switch it back on.
        m_doubleXPButton.SetActive(false);

        if (!MonoSingleton<LevelManager>.Instance.GetCurrentLevelIsAR())
        {
            EvrarioObjects.GameSettings.XPSystemSettings settings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;
            m_xpMultiplier = XP_DOUBLE_REWARD;
            // With XP off or the user at the level cap, no XP is granted here.
            if (!settings.xpSystemOn || MonoSingleton<XPManager>.Instance.HasUserHitLevelCap())
            {
                m_doubleXPButton.SetActive(false);
            }
            else
            {
                XPToGiveCalculation(XP_DOUBLE_REWARD);
            }
        }

        string cupIdentifier = MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
        int levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();
        
		// Set the saved stars in case player quit before it reached the assignment of stars earlier.
        MonoSingleton<ChallengesDataManager>.Instance.SetLevelStars(cupIdentifier, levelIndex, (int)PlayerHandler.ChallengesCompletedSource.Challenge, m_starsAwarded);
    }

    public void SetNumStars(int numBalls)
    {
        m_isAnimating = true;

        var amountOfStars = 0;
        m_ballCount = numBalls;

        var cupIdentifier = MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
        var levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();

        // At the level cap m_xpToGive is not recomputed and keeps its previous value.
        if (!MonoSingleton<XPManager>.Instance.HasUserHitLevelCap())
        {
            m_xpToGive = MonoSingleton<SpillzXPData>.Instance.XPToGive(cupIdentifier, levelIndex, m_ballCount);

            if (m_xpToGive <= 0)
            {
                m_doubleXPButton.SetActive(false);               
            }
        }

        for(int i = 0; i < m_starAnimators.Length; ++i)
        {
            // A star is earned when the ball count reaches its threshold, e.g. thresholds 10, 20,
            // 30 and 25 balls give 2 stars, animating stars 0 and 1 and emptying star 2.
            if(numBalls >= m_level.GetStarRequirement(i))
            {
                StartCoroutine(StartStarInAnim(i));
                ++amountOfStars;
            }
            else
            {
                m_starAnimators[i].Play(ANIM_STAR_EMPTY);
            }
        }

        m_starsAwarded = amountOfStars;

        // With 0 starts, we will not hear the earned sfx or see the anims, so just give the XP early.
        if (m_starsAwarded <= 0)
        {
            MonoSingleton<CoroutineHelper>.Instance.StartCoroutine(GiveXPAfterDelay(XP_DELAY));
        }
    }

    IEnumerator StartStarInAnim(int index)
    {
        // Each star starts 0.3 s after the previous one: index 0 at 0 s, 1 at 0.3 s, 2 at 0.6 s.
        yield return new WaitForSeconds(index * 0.3f);
        m_starAnimators[index].Play(ANIM_STAR_IN);
    }

    void XPToGiveCalculation(float multiplier)
    {
        // Rounded up, e.g. 15 XP at a multiplier of 2 gives 30.
        int xpToGiveMultiplied = Mathf.CeilToInt(m_xpToGive * multiplier);

        if (m_xpToGive <= 0)
        {
            return;
        }

        // Both level-up checks run before GiveXP so they use the XP total from before this reward.
        bool willLevelUp = MonoSingleton<XPManager>.Instance.WillLevelUp(m_xpToGive);
        bool willMultiplyLevelUp = MonoSingleton<XPManager>.Instance.WillLevelUp(xpToGiveMultiplied);

        // We've completed the level, give out the XP
        MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);

        // Don't wanna overcomplicate things
        if (MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE())
        {
            return;
        }

        // The button stays off without a network or an available rewarded ad.
        if (Application.internetReachability == NetworkReachability.NotReachable || !MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(REWARD_DOUBLE_XP))
        {
            m_doubleXPButton.SetActive(false);
        }
        else if(willLevelUp)
        {
            m_doubleXPButton.SetActive(false);
            XPSystemEvents.SendDoubleXPLevelUp(false);
            return;
        }
        else
        {
            bool showDoubleXPButton = CanShowDoubleXPButton();
            m_doubleXPButton.SetActive(showDoubleXPButton);
            SendDoubleXPAnalytics();

            // The roll-over animation and the true event happen only when the doubled amount would
            // level up and the random check showed the button.
            if (willMultiplyLevelUp)
            {
                if (showDoubleXPButton)
                {
                    // Play completed anim
                    m_doubleXPButton.GetComponent<Animator>().Play(ANIM_DOUBLE_XP);
                    XPSystemEvents.SendDoubleXPLevelUp(true);
                }
            }
            else
            {
                XPSystemEvents.SendDoubleXPLevelUp(false);
            }
        }
    }

    public bool CanShowDoubleXPButton()
    {
        EvrarioObjects.GameSettings.XPSystemSettings settings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;

        // Check the frequency of the double XP button
        int randomNumber = UnityEngine.Random.Range(1, 100);     

        if (randomNumber <= settings.xpDoubleButtonShowPercentage)
        {
            return true;
        }

        return false;
    }

    private void SendDoubleXPAnalytics()
    {
        Dispatcher.SendEvent("double_xp_displayed");
    }

    private void SendDoubleXPPressedAnalytics()
    {
        Dispatcher.SendEvent("double_xp_accepted");
    }

    public int GetStarsAwarded()
    {
        return m_starsAwarded;
    }

    public void HideDoubleXPButton()
    {
        m_doubleXPButton.SetActive(false);
    }

    protected override void OnEnable()
    {
        // The flag is set by the XP-reward-closed event, so a later enable shows stars already
        // filled.
        if (m_playStarsOnEnable)
        {
            for (int i = 0; i < m_starAnimators.Length; ++i)
            {
                if (i < m_starsAwarded)
                {
                    // Starting each loop at normalized time 0, 0.2 and 0.4 puts the looping stars
                    // out of phase with one another.
                    m_starAnimators[i].Play(ANIM_STAR_LOOP, -1, STAR_DELAY * i);
                }
            }

            // The end-state animation is played only if this object has its own Animator.
            Animator anim = gameObject.GetComponent<Animator>();
            if(anim != null)
            {
                anim.Play(ANIM_END_STATE);
            }
        }
    }

    private void PlayStarAnims()
    {
        m_playStarsOnEnable = true;
    }

    private IEnumerator GiveXPAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        GiveXP();
        // Cleared only after GiveXP has finished.
        m_isAnimating = false;
    }

    public void OnStarFinished(int index)
    {
        // Only the last earned star starts the XP timer, e.g. with 2 stars awarded only index 1
        // triggers it; with 0 stars no index matches.
        if(index == m_starsAwarded - 1)
        {
            StartCoroutine(GiveXPAfterDelay(XP_WAIT_TIME));
        }
    }

    public bool IsAnimating()
    {
        return m_isAnimating;
    }

    private void OnAdFinished()
    {
        UnityEngine.Debug.LogError("DoubleXp");
        HideDoubleXPButton();
        MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
    }

    public IEnumerator BTSetActive(float time)
    {
        yield return new WaitForSeconds(time);
        m_doubleXPButton.SetActive(false);
    }

}
