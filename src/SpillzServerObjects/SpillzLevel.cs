/*
 * Server document for one level, holding its names, category, type, star thresholds, ball type,
 * boss settings block and a timer, all bound to server keys in AddMappings. Levels compare by
 * levelNumber through CompareTo, so sorting a list of levels puts them in level-number order.
 */
using Kanga;
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class SpillzLevel : ServerObjectDocument, IComparable<SpillzLevel>
    {
        public const string BOSS_LEVEL_TYPE = "boss";

        public string name;
        public string prefabName;
        public string categoryID;
        public string levelType;
        public int[] starThresholds;
        public int starPlayRequirement;
        public int levelNumber;

        public string ballType;

        public BossSettings bossSettings;


        public int challengeTimer;

        [System.Serializable]
        public class BossSettings : ServerObjectBase
        {
            public float cooldown;
            public float cooldownRandomisation;
            public float speed;
            public float[] destroyBlockProbabilities;

            protected override void AddMappings()
            {
                // The server keys use hand naming while the fields do not: hand_delay binds to
                // cooldown and hand_speed binds to speed.
                AddMapping("hand_delay", () => cooldown);
                AddMapping("hand_delay_randomisation_factor", () => cooldownRandomisation);
                AddMapping("hand_speed", () => speed);
                AddMapping("destroy_block_probabilities", () => destroyBlockProbabilities);
            }
        }

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("name", () => name);
            AddMapping("prefab_name", () => prefabName);
            AddMapping("category_id", () => categoryID);
            AddMapping("star_thresholds", () => starThresholds);
            AddMapping("star_play_requirement", () => starPlayRequirement);
            AddMapping("level_number", () => levelNumber);
            AddMapping("ball_type", () => ballType);
            AddMapping("boss_settings", () => bossSettings);
            // The key here is timer, while the field is challengeTimer.
            AddMapping("timer", () => challengeTimer);
            AddMapping("level_type", () => levelType);
        }

        public int CompareTo(SpillzLevel otherLevel)
        {
            // A null level counts as smaller, so nulls sort before every level.
            if (otherLevel == null)
            {
                return 1;
            }

            // Example: level 3 compared with level 7 gives a negative result, so level 3 sorts
            // first.
            return this.levelNumber.CompareTo(otherLevel.levelNumber);
        }
    }
}
