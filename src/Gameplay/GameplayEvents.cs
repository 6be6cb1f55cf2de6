using System;

/// <summary>
/// Static hub for the events of a play. Listeners must remove their handlers when destroyed,
/// because the events hold on to them.
/// </summary>
public static class GameplayEvents
{
    public static event Action<bool> GamePaused;
    public static event Action LevelFinished;
    public static event Action LevelRetry;
    public static event Action PlayableGameplayFinished;
    public static event Action<bool> SetInteraction;
    public static event Action<Shape> ShapePressed;
    public static event Action<bool> ShowNoConnection;

    public static void SendGamePausedEvent(bool paused)
    {
        if (GamePaused != null)
        {
            GamePaused(paused);
        }
    }

    /// <summary>
    /// Raised by the finish trigger when the cup reaches it.
    /// </summary>
    public static void SendLevelFinishedEvent()
    {
        if (LevelFinished != null)
        {
            LevelFinished();
        }
    }

    public static void SendLevelRetryEvent()
    {
        if (LevelRetry != null)
        {
            LevelRetry();
        }
    }

    /// <summary>
    /// Raised once the play can no longer change its result: time over or the balls counted.
    /// </summary>
    public static void SendPlayableGameplayFinishedEvent()
    {
        if (PlayableGameplayFinished != null)
        {
            PlayableGameplayFinished();
        }
    }

    /// <summary>
    /// Turns shape taps (and the other interactive parts of the arena) on or off.
    /// </summary>
    public static void SendShapeInteractionEvent(bool allow)
    {
        if (SetInteraction != null)
        {
            SetInteraction(allow);
        }
    }

    public static void SendShapePressedEvent(Shape shape)
    {
        if (ShapePressed != null)
        {
            ShapePressed(shape);
        }
    }

    public static void SendShowNoConnection(bool show)
    {
        if (ShowNoConnection != null)
        {
            ShowNoConnection(show);
        }
    }
}
