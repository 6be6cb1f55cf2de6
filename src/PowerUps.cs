using Core.Analytics;
using Core.Utils;
using UnityEngine;
using System.Collections;
using Core.Audio;

///Handles the lid, low gravity, depth and extra ball power ups
public class PowerUps : MonoSingleton<PowerUps>
{
    /// <summary>
    /// This is passed as the speed to KillTheShapesDownToADepth when starting deeper.
    /// </summary>
    const float DESCENDING_SPEED = 20.0f;
    const float POWERUP_TIMER_FLASH_DURATION = 2.0f;

    private Arena m_arena;
    private PowerupTimer m_powerUpTimer;
    private int m_powerupDuration;
    private GameplayScreen m_gamePlayScreen;

    protected override void Init()
    {
    }

    /// <summary>
    /// Handlers left from an earlier configuration are removed, so a stale first-pop handler cannot
    /// start a timer.
    /// </summary>
    public void Configure(Arena arena, GameplayScreen gamePlayScreen, PowerupTimer powerupTimer)
    {
        m_arena = arena;
        m_powerUpTimer = powerupTimer;
        m_gamePlayScreen = gamePlayScreen;

        ClearShapePressedEvents();
    }

    /// <summary>
    /// Removing a handler that was never added has no effect in C#, so both can always be cleared.
    /// </summary>
    void ClearShapePressedEvents()
    {
        GameplayEvents.ShapePressed -= CupLidFirstBlockPopped;
        GameplayEvents.ShapePressed -= LowGravityFirstBlockPopped;
    }

    public void PowerupLid( int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowCupLidIcon();
        m_powerupDuration = duration;

        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.ActivateLid();

        // The lid countdown does not start on activation; it waits for the first popped shape.
        GameplayEvents.ShapePressed += CupLidFirstBlockPopped;

        // Fade in the powerup timer (we'll flash it when we're 2s away)
        m_gamePlayScreen.RevealPowerupTimer();
    }

    void CupLidFirstBlockPopped(Shape shapePressed)
    {
        // Unsubscribing first means only the first pop starts the timers.
        ClearShapePressedEvents();
        // Start the visual timer
        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, CupLidTimerExpired);

        // Start the scripted timer
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.StartLidTimer(m_powerupDuration);

        // Wait until the timer is n seconds left to start flashing
        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    /// <summary>
    /// The delay is the duration minus 2 seconds. With 10 seconds the timer flashes at 8 seconds;
    /// shorter than 2 seconds it flashes on the next frame.
    /// </summary>
    IEnumerator StartFlashingAfterADelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        m_gamePlayScreen.FlashPowerupTimer();
    }

    void CupLidTimerExpired()
    {
        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupLowGravity(int duration)
    {
        m_powerUpTimer.InitTimer();
        m_powerUpTimer.ShowLowGravityIcon();
        m_powerupDuration = duration;

        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();
        cup.ActivateLowGravity();

        GameplayEvents.ShapePressed += LowGravityFirstBlockPopped;

        // Fade in the powerup timer (we'll flash it when we're 2s away)
        m_gamePlayScreen.RevealPowerupTimer();
    }

    void LowGravityFirstBlockPopped(Shape shapePressed)
    {
        ClearShapePressedEvents();
        // Start the visual timer
        m_powerUpTimer.gameObject.SetActive(true);
        m_powerUpTimer.StartTimer(m_powerupDuration, LowGravityTimerExpired);

        // Wait until the timer is n seconds left to start flashing
        StartCoroutine(StartFlashingAfterADelay(m_powerupDuration - POWERUP_TIMER_FLASH_DURATION));
    }

    void LowGravityTimerExpired()
    {
        Cup cup = m_arena.cup.gameObject.GetComponent<Cup>();

        // This is Unity's destroyed-object check, since the cup may be gone by the time the timer
        // expires.
        if(cup)
        {
            cup.CancelLowGravity();
        }

        m_gamePlayScreen.HidePowerupTimer();
    }

    public void PowerupStartSomeMetresDown( int metres)
    {
        // Depth and extra-ball power-ups act only in an EndlessArena; in other arenas they do
        // nothing.
        EndlessArena endlessArena = m_arena as EndlessArena;
        if(endlessArena != null)
        {
            endlessArena.KillTheShapesDownToADepth(metres, DESCENDING_SPEED);
        }
    }

    public void PowerupAddSomeBalls( int numBalls)
    {
        EndlessArena endlessArena = m_arena as EndlessArena;
        if (endlessArena != null)
        {
            endlessArena.DeployEndlessSpout(numBalls);
        }
    }
}
