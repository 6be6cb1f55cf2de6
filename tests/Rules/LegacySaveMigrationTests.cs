/*
 * Builds a legacy save_data document in the old layout, stores it, and creates LegacySaveSystem
 * through Instance; the assertions that follow expect the merge to be done by then. The first test
 * mixes old values lower and higher than progress already saved. It checks the local progress,
 * endless scores, chosen cups, sign-in flag and the local game server's store file. The second
 * test checks a start with no old save.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Core.Utils;
using KangaServer;
using UnityEngine;
using Xunit;

/// <summary>
/// LegacySaveSystem moves the old save_data (stars per cup in one flat array, endless best per
/// cup, chosen cups, sign-in) into the current progress once, only ever raising what is there.
/// </summary>
public class LegacySaveMigrationTests : RulesTest
{
    /// <summary>
    /// The order gives each old cup its index, used both for its block of 133 levels in the flat
    /// array and for the chosen-cup numbers.
    /// </summary>
    static readonly string[] OLD_CUPS = { "regular", "beginner", "decagon", "slim_jim", "star", "circular", "duo_decagon", "hexagon" };

    static string LegacySave(int decagonLevel5Stars)
    {
        // One entry per level of every cup: cup i's level n sits at i * 133 + n. So index 2 is
        // regular level 2, and 2 * 133 + 5 is decagon level 5.
        JsonArray levels = new JsonArray(Enumerable.Range(0, 8 * 133).Select(i => (JsonNode)new JsonObject { ["stars"] = 0, ["viewedUnlocked"] = false }).ToArray());
        levels[0]["stars"] = 1;
        levels[2]["stars"] = 2;
        levels[2 * 133 + 5]["stars"] = decagonLevel5Stars;
        // Old AR levels have stars only on level 1 (2 stars). Old endless bests are 120 for
        // regular and 150 for beginner.
        JsonArray arLevels = new JsonArray(Enumerable.Range(0, 20).Select(i => (JsonNode)new JsonObject { ["stars"] = i == 1 ? 2 : 0 }).ToArray());
        JsonArray endless = new JsonArray(Enumerable.Range(0, 8).Select(i => (JsonNode)new JsonObject { ["highscore"] = i == 0 ? 120 : i == 1 ? 150 : 0 }).ToArray());
        return new JsonObject
        {
            ["levelData"] = levels, ["arLevelData"] = arLevels, ["endlessCupData"] = endless,
            ["challengesCup"] = 2, ["arCup"] = 0, ["endlessCup"] = 3, ["facebookLoggedIn"] = true
        }.ToJsonString();
    }

    [Fact]
    public void TheLegacySaveIsMergedIntoTheProgressOnce()
    {
        BuildCups(OLD_CUPS);
        ChallengesDataManager data = ChallengesDataManager.Instance;
        // Progress before the merge: regular level 0 has 3 stars and a score of 300, and the
        // endless bests are 50 for regular and 200 for beginner.
        data.SetLevelStars("regular", 0, 300, 3);
        SpillzSaveManager.Instance.SetEndlessScore(50, "regular");
        SpillzSaveManager.Instance.SetEndlessScore(200, "beginner");
        SaveDataManager.SetString("save_data", LegacySave(3));

        LegacySaveSystem migration = LegacySaveSystem.Instance;

        // Regular level 0 keeps its 3 stars and 300 score, and level 2 gets its 2. Levels with 0
        // old stars that lie before a starred level are expected at 1: regular level 1 and decagon
        // levels 0 to 4.
        Assert.Equal(new[] { 3, 1, 2 }, data.GetLevelsInfo("regular").Select(p => p.maxStars));
        Assert.Equal(300, data.GetLevelsInfo("regular")[0].highScore);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 3 }, data.GetLevelsInfo("decagon").Select(p => p.maxStars));
        Assert.Equal(0, data.GetCompletedLevelCount("beginner"));
        Assert.Equal(new[] { 1, 2 }, data.GetLevelsInfo(LevelManager.AR_DEFAULT_CUP).Select(p => p.maxStars));
        // The old 120 beats 50 and replaces it; 150 is below 200 and is dropped.
        Assert.Equal(120, SpillzSaveManager.Instance.GetEndlessScore("regular"));
        Assert.Equal(200, SpillzSaveManager.Instance.GetEndlessScore("beginner"));
        // challengesCup 2 picks decagon and endlessCup 3 picks slim_jim; the AR choice is expected
        // at the default AR cup.
        Assert.Equal("decagon", SpillzSaveManager.Instance.GetActiveCup(false, false));
        Assert.Equal("slim_jim", SpillzSaveManager.Instance.GetActiveCup(false, true));
        Assert.Equal(LevelManager.AR_DEFAULT_CUP, SpillzSaveManager.Instance.GetActiveCup(true, false));
        Assert.True(SaveDataManager.GetBool(StartScreen.FB_LOGGED_IN_KEY, false));

        // The merged progress is on the server.
        JsonObject store = JsonNode.Parse(File.ReadAllText(LocalGameServer.StorePath)).AsObject();
        // The single decagon progress entry in the store holds all six migrated levels.
        JsonObject decagon = (JsonObject)((JsonObject)store["spillz/adventure-progress/decagon"]).Single().Value;
        Assert.Equal(6, decagon["progress"].AsArray().Count);

        // A later launch with other old data changes nothing.
        SaveDataManager.SetString("save_data", LegacySave(0).Replace("\"stars\":0", "\"stars\":3"));
        Object.DestroyImmediate(migration.gameObject);
        LegacySaveSystem later = LegacySaveSystem.Instance;
        Assert.Equal(new[] { 3, 1, 2 }, data.GetLevelsInfo("regular").Select(p => p.maxStars));
        Assert.Equal(6, data.GetCompletedLevelCount("decagon"));
    }

    [Fact]
    public void WithoutALegacySaveOnlyTheFlagIsSet()
    {
        BuildCups(OLD_CUPS);
        LegacySaveSystem migration = LegacySaveSystem.Instance;
        // With no save_data, the migrated flag is still set and progress and the chosen cup stay
        // at their defaults.
        Assert.True(SaveDataManager.GetBool("save_data_migrated", false));
        Assert.Equal(0, ChallengesDataManager.Instance.GetCompletedLevelCount("regular"));
        Assert.Equal(LevelManager.DEFAULT_CUP, SpillzSaveManager.Instance.GetActiveCup(false, false));
    }
}
