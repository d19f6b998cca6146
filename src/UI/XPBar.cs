/*
 * Shows the player's level and XP progress from XPManager every frame and detects a level-up by
 * comparing XPManager's level with the last level the bar saw. On a rise it pushes the reward
 * screen. While that screen is open, the bar stops checking for more level-ups and holds any
 * InterruptBar call back until the screen's close call back pops it.
 */
using System;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The XP bar of a screen. When the player reaches a new level it opens the reward screen over
    /// the current one; GetHasLeveledUp stays true until that screen closes.
    /// </summary>
    public class XPBar : BaseBehaviour
    {
        private const float TOOLTIP_SECONDS = 3f;
        private const string XP_REWARD_SCREEN = "Prefabs/Screens/XPRewardScreen";

        [SerializeField] private Text m_levelText;
        [SerializeField] private Text m_xpText;
        [SerializeField] private Image m_fill;
        [SerializeField] private GameObject m_toolTip;

        private int m_level;
        private bool m_hasLeveledUp;
        private Action m_onInterrupted;

        protected override void Start()
        {
            // The level is read at Start, so a level reached before the bar existed opens no
            // reward screen.
            m_level = XPManager.Instance.GetLevel();
            Refresh();
        }

        protected override void Update()
        {
            if (!m_hasLeveledUp && XPManager.Instance.GetLevel() > m_level)
            {
                m_hasLeveledUp = true;
                // m_level jumps straight to the current level, so rising several levels at once
                // opens only one reward screen.
                m_level = XPManager.Instance.GetLevel();
                XPRewardScreen reward = (XPRewardScreen)MonoSingleton<ScreenManager>.Instance.PushScreen(XP_REWARD_SCREEN, false);
                reward.Config(OnRewardClosed);
            }
            Refresh();
        }

        private void Refresh()
        {
            int xp = XPManager.Instance.GetXP();
            int next = XPManager.Instance.GetXPForNextLevel();
            m_levelText.text = m_level.ToString();
            m_xpText.text = xp + "/" + next;
            // The fill is xp/next clamped to 0..1, so 30/120 gives 0.25. When next is zero or
            // less, the bar shows full rather than dividing by zero.
            m_fill.transform.localScale = new Vector3(next > 0 ? Mathf.Clamp((float)xp / next, 0f, 1f) : 1f, 1f, 1f);
        }

        private void OnRewardClosed()
        {
            MonoSingleton<ScreenManager>.Instance.PopScreen();
            m_hasLeveledUp = false;
            Action onInterrupted = m_onInterrupted;
            m_onInterrupted = null;
            if (onInterrupted != null)
            {
                onInterrupted();
            }
        }

        /// <summary>
        /// The bar shows its values at once, so only a level-up flow in progress delays the call back.
        /// </summary>
        public void InterruptBar(Action onFinished, bool skip)
        {
            if (m_hasLeveledUp)
            {
                // A second call while the reward screen is open replaces the earlier call back,
                // and that earlier one then never runs.
                m_onInterrupted = onFinished;
            }
            else if (onFinished != null)
            {
                onFinished();
            }
        }

        public bool GetHasLeveledUp()
        {
            return m_hasLeveledUp;
        }

        public void ShowToolTip()
        {
            m_toolTip.SetActive(true);
            Invoke(() => m_toolTip.SetActive(false), TOOLTIP_SECONDS);
        }
    }
}
