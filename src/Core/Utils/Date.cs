/*
 * Reads the current UTC time as epoch milliseconds, the unit AdsManager's ad pacing compares.
 */
using System;

namespace Core.Utils
{
    public static class Date
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
