/*
 * Applies power-ups to the current arena and drives the shared power-up timer display. The cup lid
 * and low gravity power-ups take effect at once, but their countdown waits: each subscribes a
 * one-shot ShapePressed handler. The first shape press starts the timer, schedules its flash two
 * seconds before the end, and on expiry hides it, also cancelling low gravity on the cup.
 * Configure must be called first to supply the arena, screen and timer, and it drops any
 * first-press handlers still waiting. The depth and extra-ball power-ups act only on an
 * EndlessArena.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;

public class PowerUps : MonoSingleton<PowerUps>
{
    private const float DESCENDING_SPEED = 20f;
    private const float POWERUP_TIMER_FLASH_DURATION = 2f;

    Arena m_arena;
    PowerupTimer m_powerUpTimer;
    /// <summary>
    /// Duration passed from the activating call to the first-press handler; a later activation
    /// before the press overwrites it.
    /// </summary>
    int m_powerupDuration;
    GameplayScreen m_gamePlayScreen;

    protected override void Init()
    {
        
    }

    public void Configure(Arena arena, GameplayScreen gamePlayScreen, PowerupTimer powerupTimer)
    {
        m_arena = arena;
        m_powerUpTimer = powerupTimer;
        m_gamePlayScreen = gamePlayScreen;
        ClearShapePressedEvents();
    }

    private void ClearShapePressedEvents()
    {
        GameplayEvents.ShapePressed -= CupLidFirstBlockPopped;
        GameplayEvents.ShapePressed -= LowGravityFirstBlockPopped;
    }

    public void PowerupLid(int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowCupLidIcon();
        m_powerupDuration = duration;
        Cup cup = m_arena.cup;

        cup.ActivateLid();

        // Removed first, so a second activation before the first press subscribes it only once.
        GameplayEvents.ShapePressed -= CupLidFirstBlockPopped;
        GameplayEvents.ShapePressed += CupLidFirstBlockPopped;

        m_gamePlayScreen.RevealPowerupTimer();
    }

    private void CupLidFirstBlockPopped(Shape shapePressed)
    {
        // Removes both first-press handlers so later presses don't restart the timer.
        ClearShapePressedEvents();

        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, CupLidTimerExpired);

        Cup cup = m_arena.cup;
        cup.StartLidTimer(m_powerupDuration);

        // The flash begins two seconds before expiry: a 10-second duration flashes after 8
        // seconds.
        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    IEnumerator StartFlashingAfterADelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_gamePlayScreen.FlashPowerupTimer();
    }

    private void CupLidTimerExpired()
    {
        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupLowGravity(int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowLowGravityIcon();
        m_powerupDuration = duration;
        Cup cup = m_arena.cup;

        cup.ActivateLowGravity();

        // Removing before adding keeps a repeated activation from subscribing the handler twice.
        GameplayEvents.ShapePressed -= LowGravityFirstBlockPopped;
        GameplayEvents.ShapePressed += LowGravityFirstBlockPopped;

        m_gamePlayScreen.RevealPowerupTimer();
    }

    private void LowGravityFirstBlockPopped(Shape shapePressed)
    {
        ClearShapePressedEvents();

        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, LowGravityTimerExpired);

        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    private void LowGravityTimerExpired()
    {
        Cup cup = m_arena.cup;
        // Unity's null check also covers a cup destroyed before the timer ran out.
        if(cup)
        {
            cup.CancelLowGravity();
        }
        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupStartSomeMetresDown(int metres)
    {
        // Any other arena type ignores this power-up.
        EndlessArena endlessArena = m_arena as EndlessArena;
        if (endlessArena != null )
        {
            endlessArena.KillTheShapesDownToADepth(metres, DESCENDING_SPEED);
        }
    }

    public void PowerupAddSomeBalls(int numBalls)
    {
        EndlessArena endlessArena = m_arena as EndlessArena;
        if (endlessArena != null)
        {
            endlessArena.DeployEndlessSpout(numBalls);
        }
    }
}
