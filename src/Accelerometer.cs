/*
 * Tilts 2D physics gravity sideways from the device accelerometer's X reading. Server settings are
 * loaded once in Init and again on every settings update; each load replaces the strength and
 * maximum tilt and restores plain downward gravity. Each physics step, if interaction is allowed
 * and the current game mode has tilt enabled, gravity's x is set to the clamped tilt times the
 * force, and y keeps a magnitude of 9.8. While interaction is blocked, gravity is reset on every
 * step instead. FixedUpdate and IsAccelEnabledForGameMode read m_settings, which Init fills before
 * either can run.
 */
using Core.Utils;
using Evrario.Utils;
using SpillzServerObjects;
using UnityEngine;

public class Accelerometer : MonoSingleton<Accelerometer>
{
    /// <summary>
    /// Magnitude of the vertical gravity; both the reset path and the tilt path keep y at this
    /// size.
    /// </summary>
    private const float NORMAL_GRAVITY_SCALE = 9.8f;
    
    /// <summary>
    /// Only its x component is written, once per enabled physics step.
    /// </summary>
    private Vector2 m_dir = new Vector2();

    private SpillzGameSettings m_settings;
    private float m_inputTiltAngle;

    /// <summary>
    /// Inspector values act only as defaults, because Init immediately overwrites this and
    /// m_maxTiltDeviceAngle from settings.
    /// </summary>
    [Range(-1000.0f, 1000.0f)]
    public float m_force = 2f;

    [Range(0.0f, 1.0f)]
    public float m_maxTiltDeviceAngle = 0.9f;

    private bool m_interactionAllowed = true;

    protected override void Init ()
    {
        // Called directly so m_settings is set before the first FixedUpdate; the subscription
        // handles later updates.
        HandleRecievedGameSettings ();
        EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        GameplayEvents.SetInteraction += HandleInteraction;
    }

    protected override void OnDestroy()
    {
        // Unsubscribes from the same static events so a destroyed instance is no longer called
        // back.
        EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        GameplayEvents.SetInteraction -= HandleInteraction;
    }

    private void HandleRecievedGameSettings ()
    {
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings ();
        
        m_force = m_settings.m_accelSettings.strength;
        m_maxTiltDeviceAngle = m_settings.m_accelSettings.maxTiltDeviceAngle;

        // Clears any sideways gravity left from the previous settings.
        ResetGravity();
    }

    private void HandleInteraction (bool allowed)
    {
        m_interactionAllowed = allowed;
    }
    
    void ResetGravity ()
    {
        Physics2D.gravity = new Vector2 (0, -NORMAL_GRAVITY_SCALE);
    }

    /// <summary>
    /// Unlike FixedUpdate, this returns false in MENU mode even when tilt is enabled for a mode.
    /// </summary>
    public bool IsAccelEnabledForGameMode ()
    {
        if (LevelManager.Instance.GetGameMode () == LevelManager.GameMode.CHALLENGE && m_settings.m_accelSettings.challengeEnabled)
        {
            return true;
        }
        else if (LevelManager.Instance.GetGameMode () == LevelManager.GameMode.ENDLESS && m_settings.m_accelSettings.endlessEnabled)
        {
            return true;
        }

        return false;
    }

    private void FixedUpdate()
    {
        if (!m_interactionAllowed)
        {
            // Reset on every step while interaction is blocked, so bodies fall straight down.
            ResetGravity();
            return;
        }

        // In MENU mode, tilt works if either challenge or endless has it enabled.
        if ((LevelManager.Instance.GetGameMode () == LevelManager.GameMode.CHALLENGE && m_settings.m_accelSettings.challengeEnabled) ||
        (LevelManager.Instance.GetGameMode () == LevelManager.GameMode.ENDLESS && m_settings.m_accelSettings.endlessEnabled) ||
        (LevelManager.Instance.GetGameMode () == LevelManager.GameMode.MENU && (m_settings.m_accelSettings.challengeEnabled || m_settings.m_accelSettings.endlessEnabled)))
        {
            // clamp the device tilt to the allowed range
            m_inputTiltAngle = Mathf.Clamp(Input.acceleration.x, -m_maxTiltDeviceAngle, m_maxTiltDeviceAngle);
            // Example: a tilt of 1.2 is clamped to 0.9, and with a force of 2 this gives x = 1.8.
            m_dir.x = m_inputTiltAngle * m_force;

            //set gravity
            Vector2 gravDir = Physics2D.gravity;
            // Normalising (0, y) gives (0, ±1), which keeps the current vertical sign, so y
            // becomes ±9.8; if y is 0, Unity returns a zero vector and y stays 0.
            gravDir = Vector3.Normalize(new Vector2(0f, gravDir.y));
            Physics2D.gravity = new Vector2(m_dir.x, gravDir.y * NORMAL_GRAVITY_SCALE);
        }
    }
}
