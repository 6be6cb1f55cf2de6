/*
 * Moves progress from an older single JSON save into the current managers, once per install. Init
 * checks a migrated flag and parses the old save. MigrateData then copies endless high scores, the
 * selected cups, per-level stars for regular and AR cups, and the Facebook login flag, keeping the
 * larger of the old and existing values. Afterwards ChallengesDataManager.SaveAllProgress pushes
 * the merged stars, the flag is set, and SpillzSaveManager saves.
 */
using System;
using Core.Utils;
using UnityEngine;

public class LegacySaveSystem : MonoSingleton<LegacySaveSystem>
{
    const string KEY_SAVE = "save_data";
    const string KEY_SAVE_MIGRATED = "save_data_migrated";
    /// <summary>
    /// Levels per cup in the old flat levelData array; arLevelData uses OLD_AR_LEVEL_NUMBER the
    /// same way.
    /// </summary>
    const int OLD_LEVEL_NUMBER = 133;
    const int OLD_AR_LEVEL_NUMBER = 20;

    [Serializable]
    class SaveData
    {
        [Serializable]
        public class LevelData
        {
            public int stars;
            public bool viewedUnlocked;
        }

        [Serializable]
        public class EndlessCup
        {
            public int highscore;
        }

        public LevelData[] levelData;
        public LevelData[] arLevelData;
        public EndlessCup[] endlessCupData;

        public int challengesCup;
        public int arCup;
        public int endlessCup;
        public bool facebookLoggedIn;
    }

    /// <summary>
    /// Old cup names in old index order: position i matches endlessCupData[i], the saved cup
    /// indices and the i-th block of levelData.
    /// </summary>
    static string[] s_migration = new[]
    {
        "regular",
        "beginner",
        "decagon",
        "slim_jim",
        "star",
        "circular",
        "duo_decagon",
        "hexagon"
    };

    SaveData m_saveData;
    string[] m_arMigration = new[] { "ar_regular" };

    protected override void Init()
    {
        bool migrated = SaveDataManager.GetBool(KEY_SAVE_MIGRATED, false);

        if (!migrated)
        {
            var json = SaveDataManager.GetString(KEY_SAVE, string.Empty);

            if (!string.IsNullOrEmpty(json))
            {
                m_saveData = JsonUtility.FromJson<SaveData>(json);

                MigrateData();

                ChallengesDataManager.Instance.SaveAllProgress();
            }

            // Set even when no old save exists, so later launches skip the parse.
            SaveDataManager.SetBool(KEY_SAVE_MIGRATED, true);

            SpillzSaveManager.Instance.Save(true);
        }
    }

    void Save()
    {
        var json = JsonUtility.ToJson(m_saveData);

        SaveDataManager.SetString(KEY_SAVE, json);
    }

    void MigrateData()
    {
        Cup[] challengeCups = LevelManager.Instance.GetCups();

        for (int i = 0; i < s_migration.Length; i++)
        { 
            string id = s_migration[i];

            int highscore = m_saveData.endlessCupData[i].highscore;
            int existingScore = SpillzSaveManager.Instance.GetEndlessScore(id);

            int newScore = highscore > existingScore ? highscore : existingScore;

            // The larger score is written under the current cup at the same position i in
            // GetCups().
            SpillzSaveManager.Instance.SetEndlessScore(newScore, challengeCups[i].Identifier);
        }

        // The saved cup fields are indices into these name arrays.
        SpillzSaveManager.Instance.SetActiveCup(true, false, m_arMigration[m_saveData.arCup]);
        SpillzSaveManager.Instance.SetActiveCup(false, true, s_migration[m_saveData.endlessCup]);
        SpillzSaveManager.Instance.SetActiveCup(false, false, s_migration[m_saveData.challengesCup]);


        for (int cup = 0; cup < s_migration.Length; cup++)
        {
            string id = s_migration[cup];

            for (int level = 0; level < OLD_LEVEL_NUMBER; level++)
            {
                // Cups are stored back to back, so cup 2, level 5 reads index 2 * 133 + 5 = 271.
                int index = cup * OLD_LEVEL_NUMBER + level;

                var save = m_saveData.levelData[index];
                var existing = ChallengesDataManager.Instance.GetLevelStars(id, level);

                // Stars only go up. Passing score 0 leaves the existing high score in
                // SetLevelStars, which extends the cup's array if the level is new and saves that
                // cup.
                if (save.stars > existing)
                    ChallengesDataManager.Instance.SetLevelStars(id, level, 0, save.stars, false);
            }
        }

        for (int arCup = 0; arCup < m_arMigration.Length; arCup++)
        {
            string id = m_arMigration[arCup];

            for (int level = 0; level < OLD_AR_LEVEL_NUMBER; level++)
            {
                int index = arCup * OLD_AR_LEVEL_NUMBER + level;

                var save = m_saveData.arLevelData[index];
                var existing = ChallengesDataManager.Instance.GetLevelStars(id, level);

                if (save.stars > existing)
                    ChallengesDataManager.Instance.SetLevelStars(id, level, 0, save.stars, false);
            }
        }

        if (m_saveData.facebookLoggedIn)
            SpillzSaveManager.Instance.SetFacebookLoggedIn();
    }
}
