using System.Collections.Generic;

namespace Core.Analytics
{
    /// <summary>
    /// Sends the game's analytics events, with their named parameters, to the analytics service.
    /// </summary>
    public static class Dispatcher
    {
        private const string AD_EVENT_PREFIX = "ad_";

        public class Param
        {
            public string name;
            public object value;

            public Param()
            { }

            public Param(string name, object value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName)
        {
            SendEvent(eventName, new Param[0]);
        }

        public static void SendEvent(string eventName, string paramName, string paramValue)
        {
            SendEvent(eventName, new[] { new Param(paramName, paramValue) });
        }

        public static void SendEvent(string eventName, Param[] parameters)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (Param param in parameters)
            {
                values[param.name] = param.value;
            }
            AnalyticsService.LogEvent(eventName, values);
        }

        /// <summary>
        /// Events kept for ad targeting; they reach the service under the ad_ prefix.
        /// </summary>
        public static void SendAdEvent(string eventName)
        {
            SendEvent(AD_EVENT_PREFIX + eventName);
        }
    }
}
