using System.Collections.Generic;
using Core.Utils;

/// <summary>
/// Watches the player's milestones and asks RateAppManager for a rating on good moments: the
/// FIRST-th time a trigger's count is reached and every EVERY-th time after.
/// </summary>
public class MenuObserver
{
    public enum Triggers
    {
        TIMES_HIGHSCORE_BEATEN,
        COMPLETED_CHALLENGE
    }

    private static readonly Dictionary<Triggers, int> FIRST = new Dictionary<Triggers, int>
    {
        { Triggers.TIMES_HIGHSCORE_BEATEN, 3 },
        { Triggers.COMPLETED_CHALLENGE, 5 }
    };

    private static readonly Dictionary<Triggers, int> EVERY = new Dictionary<Triggers, int>
    {
        { Triggers.TIMES_HIGHSCORE_BEATEN, 5 },
        { Triggers.COMPLETED_CHALLENGE, 10 }
    };

    private static MenuObserver s_instance;

    public static MenuObserver Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new MenuObserver();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// value is the trigger's running count, for example the third challenge completed.
    /// </summary>
    public void FireTrigger(Triggers trigger, int value)
    {
        int first = FIRST[trigger];

        if (value >= first && (value - first) % EVERY[trigger] == 0)
        {
            MonoSingleton<RateAppManager>.Instance.RequestRateApp();
        }
    }
}
