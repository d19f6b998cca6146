/*
 * InitTimer clears the icons, the text and any armed callback. StartTimer arms a countdown, and
 * Update ticks it down each frame while a callback is armed. The text shows whole seconds rounded
 * up, and the callback fires once when the time reaches zero.
 */
using System;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Power-up panel: the icon of the active power-up and its countdown in whole seconds.
/// </summary>
public class PowerupTimer : BaseBehaviour
{
    [SerializeField] private GameObject m_cupLidIcon;
    [SerializeField] private GameObject m_lowGravityIcon;
    [SerializeField] private Text m_timerText;

    private float m_timeLeft;
    private Action m_onExpired;

    public void ShowPowerUpPanel(bool show)
    {
        gameObject.SetActive(show);
    }

    public void InitTimer()
    {
        // Clearing the callback stops Update from continuing a previous countdown.
        m_onExpired = null;
        m_timerText.text = string.Empty;
        m_cupLidIcon.SetActive(false);
        m_lowGravityIcon.SetActive(false);
    }

    public void ShowCupLidIcon()
    {
        m_cupLidIcon.SetActive(true);
    }

    public void ShowLowGravityIcon()
    {
        m_lowGravityIcon.SetActive(true);
    }

    public void StartTimer(int seconds, Action onExpired)
    {
        m_timeLeft = seconds;
        m_onExpired = onExpired;
        m_timerText.text = seconds.ToString();
    }

    protected override void Update()
    {
        base.Update();
        // A null callback is the disarmed state, so calling StartTimer with null never counts
        // down.
        if (m_onExpired == null)
        {
            return;
        }
        m_timeLeft -= Time.deltaTime;
        // Rounding up shows 3 with 2.1 seconds left, and the clamp shows 0 instead of a negative
        // number once time passes zero.
        m_timerText.text = Mathf.CeilToInt(Mathf.Max(0f, m_timeLeft)).ToString();
        if (m_timeLeft <= 0f)
        {
            Action onExpired = m_onExpired;
            // The field is cleared before the call, so the callback runs only once and can call
            // StartTimer to arm a new countdown without that countdown being wiped.
            m_onExpired = null;
            onExpired();
        }
    }
}
