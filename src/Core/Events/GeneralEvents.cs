using System;

namespace Core.Events
{
    public static class GeneralEvents
    {
        /// <summary>
        /// The device's back button was pressed.
        /// </summary>
        public static event Action SystemBackPressed;
        /// <summary>
        /// A different social account signed in.
        /// </summary>
        public static event Action FacebookAccountSwapped;

        public static void SendSystemBackPressed()
        {
            if (SystemBackPressed != null)
            {
                SystemBackPressed();
            }
        }

        public static void SendFacebookAccountSwapped()
        {
            if (FacebookAccountSwapped != null)
            {
                FacebookAccountSwapped();
            }
        }
    }
}
