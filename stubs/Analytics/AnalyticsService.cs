using System.Collections.Generic;
using System.Linq;

// Stand-in for the analytics service the game reports its events to: there is no service here,
// so each event is written to the log with its parameters.
public static class AnalyticsService
{
    public static void LogEvent(string eventName, IDictionary<string, object> parameters)
    {
        string values = string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        UnityEngine.EngineHost.Log("[Analytics] " + eventName + (values.Length > 0 ? " {" + values + "}" : ""));
    }
}
