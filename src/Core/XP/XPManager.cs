using Core.Events;
using Core.Utils;

namespace Core.XP
{
    /// <summary>
    /// The player's XP, kept in the save data, and the XP level it gives. Each level above the
    /// first unlocks one item; XP stops at the last level's threshold, the level cap, where every
    /// item is unlocked.
    /// </summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        private const string KEY_XP = "xp_total";

        /// <summary>
        /// Total XP needed for each level, from level 1 up.
        /// </summary>
        private static readonly int[] LEVEL_THRESHOLDS = { 0, 100, 250, 450, 700, 1000, 1400, 1900, 2500, 3200, 4000 };

        private int GetXP()
        {
            return SaveDataManager.GetInt(KEY_XP, 0);
        }

        private int GetLevel()
        {
            return GetLevelForXP(GetXP());
        }

        public bool HasUserHitLevelCap()
        {
            return GetLevel() >= LEVEL_THRESHOLDS.Length;
        }

        public bool HasUnlockedAllItems()
        {
            return HasUserHitLevelCap();
        }

        /// <summary>
        /// Whether giving this XP would take the player to a higher level.
        /// </summary>
        public bool WillLevelUp(int xp)
        {
            return GetLevelForXP(GetXP() + xp) > GetLevel();
        }

        /// <summary>
        /// The XP still needed for the next level, below the level cap.
        /// </summary>
        public int GetXPToNextLevel()
        {
            return LEVEL_THRESHOLDS[GetLevel()] - GetXP();
        }

        /// <summary>
        /// Saves the award and tells the XP bar.
        /// </summary>
        public void GiveXP(int xp)
        {
            bool levelUp = WillLevelUp(xp);
            int total = System.Math.Min(GetXP() + xp, LEVEL_THRESHOLDS[LEVEL_THRESHOLDS.Length - 1]);
            SaveDataManager.SetInt(KEY_XP, total);
            XPSystemEvents.SendXPGiven(xp, levelUp);
        }

        private static int GetLevelForXP(int xp)
        {
            int level = 0;
            while (level < LEVEL_THRESHOLDS.Length && xp >= LEVEL_THRESHOLDS[level])
            {
                level++;
            }
            return level;
        }
    }
}
