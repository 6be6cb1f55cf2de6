/*
 * Holds adventure progress as a server document: a cup type plus an array of per-level records,
 * each record holding a level id, a maximum star count and a high score, all bound to server keys
 * in AddMappings.
 */
using Kanga;
using System;

namespace SpillzServerObjects
{
    public class AdventureProgress : ServerObjectDocument
    {
        public string cupType;
        public Progress[] progress;

        protected override void AddMappings()
        {
            // Runs the base document mappings before adding this type's own keys.
            base.AddMappings();
            AddMapping("cup_type", () => cupType);
            AddMapping("progress", () => progress, true);
        }

        public class Progress : ServerObjectBase
        {
            public int levelId;
            public int maxStars;
            public int highScore;

            protected override void AddMappings()
            {
                AddMapping("level_id", () => levelId, true);
                AddMapping("max_stars", () => maxStars, true);
                AddMapping("high_score", () => highScore, true);
            }
        }
    }
}
