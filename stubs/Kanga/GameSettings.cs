// Stands in for the backend SDK's game settings: the settings every game shares (XP system,
// ratings), the manager that holds the applied settings, and the leaderboard score object.
using Core.Utils;
using Kanga;
using Kanga.Utils;

namespace KangaObjects
{
    public class GameSettings : ServerObjectDocument
    {
        public XPSystemSettings xpSystemSettings = new XPSystemSettings();
        public RatingsSettings ratingsSettings = new RatingsSettings();

        public class XPSystemSettings : ServerObjectBase
        {
            public bool xpSystemOn;
            /// <summary>
            /// Score points per XP point.
            /// </summary>
            public float xpModifier = 1;
            public int xpDoubleButtonShowPercentage;

            protected override void AddMappings()
            {
                AddMapping("xpSystemOn", () => xpSystemOn);
                AddMapping("xpModifier", () => xpModifier);
                AddMapping("xpDoubleButtonShowPercentage", () => xpDoubleButtonShowPercentage);
            }
        }

        public class RatingsSettings : ServerObjectBase
        {
            /// <summary>
            /// A rating above this many stars leads to the store review, else to feedback.
            /// </summary>
            public int ratingReviewThreshold = 3;

            protected override void AddMappings()
            {
                AddMapping("ratingReviewThreshold", () => ratingReviewThreshold);
            }
        }

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("xpSystemSettings", () => xpSystemSettings);
            AddMapping("ratingsSettings", () => ratingsSettings);
        }
    }

    /// <summary>
    /// One entry of a leaderboard: a player's score (endless distance, or balls in the cup for a
    /// daily challenge, with its time).
    /// </summary>
    public class HighScoreObject : ServerObjectDocument
    {
        public string playerID;
        public string name;
        public int score;
        public float time;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("player_id", () => playerID, true);
            AddMapping("name", () => name, true);
            AddMapping("score", () => score, true);
            AddMapping("time", () => time, true);
        }
    }
}

namespace Kanga
{
    /// <summary>
    /// Holds the game settings in force. The game applies its own settings object here (defaults
    /// first, then each download), so every caller gets that same object.
    /// </summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        private static KangaObjects.GameSettings s_gameSettings = new KangaObjects.GameSettings();

        public KangaObjects.GameSettings GetGameSettings()
        {
            return s_gameSettings;
        }

        public void ApplyGameSettings(KangaObjects.GameSettings settings)
        {
            s_gameSettings = settings;
            KangaEvents.SendGameSettingsUpdated();
        }
    }
}
