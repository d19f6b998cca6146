/*
 * Runs the XP reward popup. Config picks the item, either the one passed in or one calculated by
 * the XP manager, fills in its image, name and rarity text, and plays a reveal animation.
 * m_isUnlockAnimPlaying is an input lock: it is set while an animation or ad runs and cleared by
 * animation-end callbacks, and the button handlers check it. Opening the box lays out either a
 * one-screen flow (equip, later, perhaps reroll) or a two-screen flow (reroll and no thanks
 * first). Closing or equipping grants the item, sends analytics, plays the exit animation and then
 * calls the caller's close callback. OnAdFinished1 swaps in a rerolled item and replays the
 * reveal.
 */
using System;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.XP;
using UI;
using Core.Localisation;
using Core.Notifications;
using Core.Analytics;
using Evrario;
using Evrario.Market;
using Core.Audio;
using Core.Ads;
using XPSystemSettings = EvrarioObjects.GameSettings.XPSystemSettings;
using Application = UnityEngine.Application;

public class XPRewardScreen : UI.Screen
{
    private const string INVENTORY = "inventory";
  
    private const string REWARD_REROLL = "RewardReroll";
    private const string REWARD_SCREEN_EQUIP_REWARD_AD = "customise_screen_equip_reward_ad";

    private const string ANIM_XPREWARDSEQUENCEREVEAL = "XPRewardSequenceReveal";
    private const string ANIM_XPBOXATTRACTLOOP = "XPBoxAttractLoop";
    private const string ANIM_REWARDOPEN = "RewardOpen";
    private const string ANIM_XPREWARDSEQUENCEEXIT = "XPRewardSequenceExit";
    private const string ANIM_REWARDOPENEDLOOP = "RewardOpenedLoop";

    private const string ANIM_DEFAULT = "Default";

    private const string AUDIO_REROLL_PRESSED = "AUDIO_XP_REROLL";
    private const string AUDIO_EQUIP_PRESSED = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
    private const string AUDIO_BACK = "AUDIO_XP_AUDIO_BACK";
    private const string AUDIO_SELECT = "AUDIO_SFX_CONFIRM";
    private const string AUDIO_NO_THANKS = "AUDIO_NO_THANKS";
    private const string GIFT_BOX_FALLS = "GIFT_BOX_FALLS";
    private const string GIFT_BOX_SQUEEZE = "GIFT_BOX_SQUEEZE";
    private const string GIFT_BOX_OPEN = "GIFT_BOX_OPEN";

    private const float DELAY_AFTER_REROLL_BUTTON_PRESSED = 0.5f;


    [SerializeField]
    private Text m_cupName;

    [SerializeField]
    private Image m_cupImage;

    [SerializeField]
    private Text m_chanceText;
    
    [SerializeField]
    private GameObject m_rerollButton;

    [SerializeField]
    private GameObject m_laterButton;

    [SerializeField]
    private GameObject m_noThanksButton;

    [SerializeField]
    private GameObject m_equipButton;

    [SerializeField]
    private GameObject m_equipButtonVideoIcon;

    [SerializeField]
    private GameObject m_buttonsGroup;

    private Action m_closeCallback;

    private InventoryItem m_item;

    private InventoryItemAccessor m_itemInfo;

    /// <summary>
    /// Allows at most one reroll per screen. Once set, TryShowReRoll keeps the button hidden and
    /// CloseCallback sends the reroll event.
    /// </summary>
    private bool m_rerolled = false;

    private bool m_didEquip = false;

    /// <summary>
    /// Input lock shared by the handlers. It is set for the reveal, open and exit animations and
    /// for the equip ad, and cleared by IntroAnimFinished, RewardOpenLoop or a skipped ad.
    /// </summary>
    private bool m_isUnlockAnimPlaying = false;

    /// <summary>
    /// Set when the box is opened and cleared on reroll, so the rerolled box can be opened again.
    /// </summary>
    private bool m_hasOpened = false;

    /// <summary>
    /// Records whether Later was shown; it gates the watch-to-equip ad and is reported in
    /// analytics.
    /// </summary>
    private bool m_wasEquipLaterShown = false;

    /// <summary>
    /// ID of the item before the reroll, kept for the reroll event; it stays empty when there was
    /// no reroll.
    /// </summary>
    private string m_oldClientIDOfReward = string.Empty;
    private bool m_watchVideoToEquip = false;
    private bool m_shouldEquipBeFree = false;
    private bool m_shouldShowReollButton = false;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// When itemToGivePlayer is null the XP manager chooses the item. If that also yields null, the
    /// popup still animates but the item text and image are not set, and closing skips the grant.
    /// </summary>
    public void Config(Action closeScreenCallBack, InventoryItem itemToGivePlayer = null, bool shouldEquipBeFree = false, bool showRerollButton = true)
    {
        XPSystemSettings xpSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;
        m_watchVideoToEquip = xpSettings.watchVideoToEquip;
        m_shouldEquipBeFree = shouldEquipBeFree;
        // Runs before the item is known and again in ConfigPopUp, so the icon state is set even
        // when no item is found.
        TryShowVideoEquipIcon();

        m_closeCallback = closeScreenCallBack;
        m_shouldShowReollButton = showRerollButton;   
        MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_FALLS, (int)AudioManager.AudioIndex.SFX, 1f);
        UIEvents.SendXPRewardOpened();

        if(itemToGivePlayer == null)
        {
            m_item = MonoSingleton<XPManager>.Instance.CalculateItemToUnlock();
        }
        else
        {
            m_item = itemToGivePlayer;
        }
        
        if(m_item != null) 
        {
            m_itemInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(m_item);
            ConfigPopUp(shouldEquipBeFree);
        }

        // The reveal keeps input locked until IntroAnimFinished starts the attract loop and
        // releases the lock.
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL, IntroAnimFinished);
        m_isUnlockAnimPlaying = true; //ends when player interacts with popup
    }

    private void TryShowLaterButton()
    {
        XPSystemSettings xpSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;
        // Level minus one counts the levels gained past the first. With delayLaterButtonForXLevels
        // at 2, Later first appears at XP level 4 (4 - 1 = 3 > 2).
        int nonInitialXPLevel = MonoSingleton<XPManager>.Instance.GetLevel() - 1;

        if(nonInitialXPLevel > xpSettings.delayLaterButtonForXLevels)
        {
            SetLaterButtonActive(true);
            m_wasEquipLaterShown = true;
        }
        else
        {
            SetLaterButtonActive(false);
            m_wasEquipLaterShown = false;

            // Without Later the video icon is hidden too, which matches OnEquipPressed: it only
            // asks for the ad when Later was shown.
            if (m_equipButtonVideoIcon != null)
            {
                m_equipButtonVideoIcon.SetActive(false);
            }
        }
    }

    private void SetLaterButtonActive(bool active)
    {
        if (m_laterButton != null)
        {
            m_laterButton.SetActive(active);
        }
    }

    private void TryShowVideoEquipIcon()
    {
        if (m_equipButtonVideoIcon != null)
        {
            // The icon shows only when settings require a video, this equip is not free and the
            // player has not bought ad removal.
            if (m_watchVideoToEquip && !m_shouldEquipBeFree)
            {
                if (MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds())
                {
                    m_equipButtonVideoIcon.SetActive(false);
                }
                else
                {
                    m_equipButtonVideoIcon.SetActive(true);
                }
            }
            else
            {
                m_equipButtonVideoIcon.SetActive(false);
            }
        }
    }

    private void ConfigPopUp(bool shouldEquipBeFree)
    {
        m_cupImage.sprite = m_itemInfo.displayImage;

        m_cupName.text = TextManager.Get(m_itemInfo.localisationKey);
        
        ItemRarity itemRarity = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemRarietyWithClientID(m_itemInfo.clientID);

        // The rarity and category names are localised first and then inserted into the localised
        // format string.
        string itemRarityAndCategory = string.Format(TextManager.Get("XPRewardScreen.RarityItem"), TextManager.Get(itemRarity.name),
        TextManager.Get(m_itemInfo.categoryLocalisationKey));

        m_chanceText.text = itemRarityAndCategory;
        TryShowVideoEquipIcon();
    }

    public void OnRerollPressed()
    {
        // The offline check comes before the lock check, so the no-connection popup appears even
        // while input is locked.
        if(Application.internetReachability == NetworkReachability.NotReachable) // if we ahve no internet
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        if (!m_rerolled && !m_isUnlockAnimPlaying)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_REROLL_PRESSED, (int)AudioManager.AudioIndex.SFX, 1f);

            // Flags are set at once so that repeated taps during the 0.5 s delay cannot start a
            // second reroll, and so the new box can be opened.
            m_rerolled = true;

            m_hasOpened = false;

            Invoke(ShowRerollAd, DELAY_AFTER_REROLL_BUTTON_PRESSED);
        }
    }

    //show the reroll video through the android activity
    private void ShowRerollAd()
    {
        Debug.LogError(this.gameObject.name + "      XPRewardScreen");

        // Gets the current Android activity through Unity's player class and calls its showVideo
        // method with this object's name.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("showVideo", new object[] { this.gameObject.name });    
    }

    private bool TryShowReRoll()
    {
        if (!m_shouldShowReollButton) //if test says so
        {
            m_rerollButton.SetActive(false);
            return false;
        }

        // A reroll needs more than one item left to unlock, no earlier reroll and a connection,
        // and then the ad manager decides. Returns whether the button ended up visible, which
        // InitButtons uses to choose the flow.
        if(MonoSingleton<XPManager>.Instance.NumberOfItemsLeftToUnlock() > 1 && !m_rerolled && Application.internetReachability != NetworkReachability.NotReachable)
        {
            bool canShowUserAd = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(REWARD_REROLL);
            m_rerollButton.SetActive(canShowUserAd);

            return canShowUserAd;
        }

        m_rerollButton.SetActive(false);

        return false;
    }

    private void InitButtons()
    {
        // The two-screen flow is used only when settings enable it and a reroll can actually be
        // offered; in every other case the one-screen flow is used.
        if (!MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings.twoStageUnlockReroll)
        {
            SetButtonsToOneScreenFlow();
            return;
        }

        if (TryShowReRoll())
        {
            SetButtonsToTwoScreenFlow();
            return;
        }

        SetButtonsToOneScreenFlow();
    }

    private void SetButtonsToOneScreenFlow()
    {
        if (m_noThanksButton != null)
        {
            m_noThanksButton.SetActive(false);
        }

        TryShowLaterButton();

        if (m_equipButton != null)
        {
            m_equipButton.SetActive(true);
        }

        // In the one-screen flow reroll sits beside equip and later whenever TryShowReRoll allows
        // it.
        TryShowReRoll();

        if (m_buttonsGroup != null)
        {
            m_buttonsGroup.SetActive(true);
        }
    }

    private void SetButtonsToTwoScreenFlow()
    {
        // First step of the two-screen flow: no thanks and reroll are visible, and
        // OnNoThanksPressed moves on to the equip step.
        m_noThanksButton.SetActive(true);

        m_equipButton.SetActive(false);

        m_laterButton.SetActive(false);
    }

    public void OnUnlockItemPressed()
    {
        if (!m_isUnlockAnimPlaying && !m_hasOpened)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_SQUEEZE, (int)AudioManager.AudioIndex.SFX, 1f);
            // Both flags are set before the open animation. RewardOpenLoop clears only the lock,
            // so m_hasOpened stops a second tap from reopening the box.
            m_hasOpened = true;
            m_isUnlockAnimPlaying = true;       
            m_uiAnimator.PlayAnimation(ANIM_REWARDOPEN, RewardOpenLoop);
            // Buttons are laid out while the open animation runs, but presses are ignored until it
            // ends.
            InitButtons();
        }
    }

    private void SendRewardAnalytics(string clientID, bool equip, bool wasLaterShown)
    {
        XPSystemSettings xpSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;

        // Five parameters in a fixed order. Booleans are sent as 1 or 0, and unlock_offered is
        // two_step when the two-stage setting is on and default otherwise.
        Dispatcher.Param[] param = new Dispatcher.Param[5];

        param[0] = new Dispatcher.Param
        {
            name = "xp_level",
            value = MonoSingleton<XPManager>.Instance.GetLevel()
        };

        param[1] = new Dispatcher.Param
        {
            name = "product_id",
            value = clientID
        };

        param[2] = new Dispatcher.Param
        {
            name = "equip",
            value = equip ? 1 : 0
        };

        param[3] = new Dispatcher.Param
        {
            name = "later_shown",
            value = wasLaterShown ? 1 : 0
        };

        string unlockOffered = "default";
        if(xpSettings.twoStageUnlockReroll)
        {
            unlockOffered = "two_step";
        }

        param[4] = new Dispatcher.Param
        {
            name = "unlock_offered",
            value = unlockOffered
        };


        Dispatcher.SendEvent("prize_awarded", param);
    }


    private void SendRerollAnalyticEvents(string clientIDOld, string clientIDNew, bool equip)
    {
        XPSystemSettings xpSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings().xpSystemSettings;

        // Same encoding as the reward event, with the old and new product IDs and no XP level or
        // later flag.
        Dispatcher.Param[] param = new Dispatcher.Param[4];

        param[0] = new Dispatcher.Param
        {
            name = "product_id_new",
            value = clientIDNew
        };

        param[1] = new Dispatcher.Param
        {
            name = "product_id_old",
            value = clientIDOld
        };

        param[2] = new Dispatcher.Param
        {
            name = "equip",
            value = equip ? 1 : 0
        };

        string unlockOffered = "default";
        if (xpSettings.twoStageUnlockReroll)
        {
            unlockOffered = "two_step";
        }

        param[3] = new Dispatcher.Param
        {
            name = "unlock_offered",
            value = unlockOffered
        };

        Dispatcher.SendEvent("prize_reroll", param);

    }


    public void OnNoThanksPressed()
    {
        if (!m_isUnlockAnimPlaying)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_NO_THANKS, (int)AudioManager.AudioIndex.SFX, 1f);

            //hide stuff
            m_rerollButton.SetActive(false);
            m_noThanksButton.SetActive(false);
            
            //show stuff
            TryShowLaterButton();
            m_equipButton.SetActive(true);
            m_buttonsGroup.SetActive(true);
        }
    }

    public void OnClosePressed()
    {
        if (!m_isUnlockAnimPlaying)
        {
            m_isUnlockAnimPlaying = true; // gets switched off on CloseCallback

            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_BACK, (int)AudioManager.AudioIndex.SFX, 1f);

            // Closing keeps the item for later: it is granted but not equipped, and a local
            // notification is sent for it with the inventory key.
            m_didEquip = false;

            if (m_item != null)
            {
                SendRewardAnalytics(m_itemInfo.clientID, m_didEquip, m_wasEquipLaterShown);
                MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(m_item.code, InventoryEvents.GET);
                MonoSingleton<NotificationRefresher>.Instance.SendLocalNotification(m_item.clientID, INVENTORY);
            }
            m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT, CloseCallback);
        }
    }

    private void CloseCallback()
    {
        // Runs at the end of the exit animation, whether it started from close or from equip, so
        // the reroll event can report whether the final item was equipped.
        UIEvents.SendXPRewardClosed();

        //send rerooll analytics event
        if(m_rerolled)
        {
            SendRerollAnalyticEvents(m_oldClientIDOfReward, m_item.clientID, m_didEquip);
        }

        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
    }

    public void OnEquipPressed()
    {
        if (!m_isUnlockAnimPlaying)
        {
            m_isUnlockAnimPlaying = true; //ends when popup closes or the equip video is skipped

            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_EQUIP_PRESSED, (int)AudioManager.AudioIndex.SFX, 1f);

            bool hasPurchasedNoAds = MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds();
            // Any value other than NotReachable counts as online.
            bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

            // A video is requested only when settings ask for one, Later was shown, ads were not
            // removed and the device is online. In any other case, or when no ad can be shown or
            // the equip is free, the item is equipped at once.
            if (m_watchVideoToEquip && m_wasEquipLaterShown && !hasPurchasedNoAds && hasInternet) 
            {
                //watch video to equip
                if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(REWARD_SCREEN_EQUIP_REWARD_AD) && !m_shouldEquipBeFree)
                {
                    //if true play ad then continue
                    MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnVideoToEquipAdFinished, REWARD_SCREEN_EQUIP_REWARD_AD);
                }
                else //just equip
                {
                    EquipItem();
                }
           
            }
            else //just equip
            {
                EquipItem();
            }

            
        }
    }

    /// <summary>
    /// Failed and unknown results still equip, so an ad error does not cost the reward. Skipped
    /// equips nothing and gives the buttons back, so the player can equip again or keep it for later.
    /// </summary>
    private void OnVideoToEquipAdFinished(AdsManager.VideoResult result)
    {
        switch (result)
        {
            case AdsManager.VideoResult.Skipped:
                m_isUnlockAnimPlaying = false;
                break;
            case AdsManager.VideoResult.Failed:
            default:
                EquipItem();
                break;
            case AdsManager.VideoResult.Finished:
                EquipItem();
                break;
        }  
    }

    /// <summary>
    /// Grants and equips the item, starts the exit animation whose end runs CloseCallback, and
    /// reports both the equip and the cosmetics change.
    /// </summary>
    private void EquipItem()
    {
        m_didEquip = true;
        SendRewardAnalytics(m_itemInfo.clientID, m_didEquip, m_wasEquipLaterShown);
        
        MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(m_item.code, InventoryEvents.GET);
        MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(m_item);
        
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT, CloseCallback);
        UIEvents.SendXPRewardEquip(m_itemInfo.category);

        Dispatcher.SendEvent("costmetics_changed", "location", "game");
    }

    public void RewardOpenLoop()
    {
        m_uiAnimator.PlayAnimation(ANIM_REWARDOPENEDLOOP);
        // Releases the open-animation lock so the newly laid-out buttons respond.
        m_isUnlockAnimPlaying = false;
    }

    public void IntroAnimFinished()
    {
        m_uiAnimator.PlayAnimation(ANIM_XPBOXATTRACTLOOP);
        m_isUnlockAnimPlaying = false;
    }


    //called when ad is finished and reroll should be allowed
    public void OnAdFinished1()
    {
        Debug.LogError(0);
        // The old ID is saved for the reroll event and then passed, with true, to
        // CalculateItemToUnlock to pick the replacement.
        m_oldClientIDOfReward = m_item.clientID;

        string clientIdForRerollCalc = m_item.clientID;
        //get new reward & display
        m_item = MonoSingleton<XPManager>.Instance.CalculateItemToUnlock(clientIdForRerollCalc, true);
        m_itemInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(m_item);

        // Refreshes the image, name and rarity text for the new item.
        ConfigPopUp(true);
        // Input stays locked while the reveal replays; IntroAnimFinished unlocks it at the end.
        m_isUnlockAnimPlaying = true;
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL, IntroAnimFinished);
        // Hidden for good; m_rerolled stays true, so TryShowReRoll will not show it again.
        m_rerollButton.SetActive(false);
        Debug.LogError(1);
    }

}
