using System;

namespace Core.Events
{
    public static class XPSystemEvents
    {
        /// <summary>
        /// Raised at the endless game over: true when watching the double XP video would level the
        /// player up.
        /// </summary>
        public static event Action<bool> DoubleXPLevelUp;

        public static void SendDoubleXPLevelUp(bool levelUp)
        {
            if (DoubleXPLevelUp != null)
            {
                DoubleXPLevelUp(levelUp);
            }
        }
    }
}
