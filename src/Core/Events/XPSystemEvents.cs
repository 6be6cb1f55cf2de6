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

        /// <summary>
        /// Raised by each award XPManager gives, with the XP and whether it levels the player up.
        /// </summary>
        public static event Action<int, bool> XPGiven;

        public static void SendDoubleXPLevelUp(bool levelUp)
        {
            if (DoubleXPLevelUp != null)
            {
                DoubleXPLevelUp(levelUp);
            }
        }

        public static void SendXPGiven(int xp, bool levelUp)
        {
            if (XPGiven != null)
            {
                XPGiven(xp, levelUp);
            }
        }
    }
}
