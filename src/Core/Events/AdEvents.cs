using System;

namespace Core.Events
{
    public static class AdEvents
    {
        /// <summary>
        /// Raised with whether ads can be shown, each time that changes.
        /// </summary>
        public static event Action<bool> AdsAvailability;
        /// <summary>
        /// Raised when an ad starts, and AdShown when it has been shown and closed.
        /// </summary>
        public static event Action AdStartedShow;
        public static event Action AdShown;

        public static void SendAdsAvailability(bool available)
        {
            if (AdsAvailability != null)
            {
                AdsAvailability(available);
            }
        }

        public static void SendAdStartedShow()
        {
            if (AdStartedShow != null)
            {
                AdStartedShow();
            }
        }

        public static void SendAdShown()
        {
            if (AdShown != null)
            {
                AdShown();
            }
        }
    }
}
