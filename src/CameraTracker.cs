/*
 * Moves the camera along y only, once per frame in LateUpdate. A pan started by LerpToPosition
 * comes first; otherwise, when following or in endless mode, it tracks the cup of the active
 * Arena. That arena is found again whenever the cached one is missing or inactive.
 */
using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The game camera: follows the current arena's cup (in endless always, and only downwards), pans to a
/// position, and switches its on-screen and off-screen triggers.
/// </summary>
public class CameraTracker : BaseBehaviour
{
    private const float LERP_TIME = 2f;
    private const float AUDIO_RANGE = 20f;

    [SerializeField] private GameObject m_onScreen;
    [SerializeField] private GameObject m_offScreen;

    private bool m_follow;
    private bool m_endless;
    private bool m_lerping;
    private float m_lerpTimer;
    private Vector3 m_lerpFrom;
    private Vector3 m_lerpTarget;
    private Action m_onArrived;
    private Arena m_arena;

    public void SetEndless(bool endless)
    {
        m_endless = endless;
    }

    public void SetOnScreenEnabled(bool enabled)
    {
        m_onScreen.SetActive(enabled);
    }

    public void SetOffScreenEnabled(bool enabled)
    {
        m_offScreen.SetActive(enabled);
    }

    public void SetFollow(bool follow)
    {
        m_follow = follow;
    }

    public void SnapToCup()
    {
        Cup cup = GetCup();
        if (cup != null)
        {
            MoveToY(cup.transform.position.y);
        }
    }

    /// <summary>
    /// Pans over LERP_TIME seconds; onArrived runs once at the end unless the pan is cancelled.
    /// </summary>
    public void LerpToPosition(Vector3 target, Action onArrived)
    {
        m_lerpFrom = transform.position;
        m_lerpTarget = target;
        m_lerpTimer = 0f;
        m_onArrived = onArrived;
        m_lerping = true;
    }

    public void SetLerpToPosition(bool lerp)
    {
        m_lerping = lerp;
    }

    public bool GetLerping()
    {
        return m_lerping;
    }

    /// <summary>
    /// Full volume at the camera's height, silent AUDIO_RANGE away.
    /// </summary>
    public float AudioDistanceAttenuation(Vector3 worldPos)
    {
        // For example, a sound 10 units above or below the camera plays at 0.5, and one 20 or more
        // away plays at 0.
        return Mathf.Clamp01(1f - Mathf.Abs(worldPos.y - transform.position.y) / AUDIO_RANGE);
    }

    private void LateUpdate()
    {
        if (m_lerping)
        {
            m_lerpTimer += Time.deltaTime;
            // Panning from y 10 to y 0, after one second t is 0.5 and the camera is at y 5; the
            // target's x and z are ignored.
            float t = Mathf.Clamp01(m_lerpTimer / LERP_TIME);
            MoveToY(Mathf.Lerp(m_lerpFrom.y, m_lerpTarget.y, t));
            if (t >= 1f)
            {
                m_lerping = false;
                // The callback is cleared before it runs, so it can start another pan without
                // being lost or run twice. SetLerpToPosition(false) stops a pan without running
                // it.
                Action onArrived = m_onArrived;
                m_onArrived = null;
                onArrived?.Invoke();
            }
        }
        else if (m_follow || m_endless)
        {
            Cup cup = GetCup();
            if (cup != null && cup.gameObject.activeInHierarchy)
            {
                float y = cup.transform.position.y;
                // In endless mode the camera never rises: it follows the cup down and holds still
                // when the cup goes up.
                MoveToY(m_endless ? Mathf.Min(y, transform.position.y) : y);
            }
        }
    }

    private Cup GetCup()
    {
        if (m_arena == null || !m_arena.gameObject.activeInHierarchy)
        {
            // FindObjectOfType skips inactive objects, so an arena that was switched off is
            // replaced by the active one.
            m_arena = FindObjectOfType<Arena>();
        }
        return m_arena != null ? m_arena.cup : null;
    }

    private void MoveToY(float y)
    {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }
}
