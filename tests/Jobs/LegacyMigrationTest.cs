using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Core.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// The save of the old version (save_data) is moved into the current save and progress at
/// the first run of this version, and only once.
/// </summary>
public class LegacyMigrationTest : JobTest
{
    [Fact]
    public void TheOldSaveIsMigratedOnce()
    {
        // An old install: its save holds the played tutorial and the old save_data, nothing else.
        File.WriteAllText(Path.Combine(m_dataFolder, "PlayerPrefs.json"), new JsonObject
        {
            ["ints"] = new JsonObject { ["ftue_first_play_complete"] = 1 },
            ["strings"] = new JsonObject { ["save_data"] = LegacySave(120) }
        }.ToJsonString());
        Restart();
        Run("tap", "wait 1");
        Assert.Contains("HighScore: 120", Show());
        Run(Plays.OpenMap);
        string map = Show();
        Assert.Contains("m_cupName: decagon", map);
        Assert.Contains("m_uiStarsOwned: 5", map);

        // A later run leaves the migrated data alone.
        SaveDataManager.SetString("save_data", LegacySave(500));
        Restart();
        Run("tap", "wait 1");
        Assert.Contains("HighScore: 120", Show());
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The old layout: 133 levels per cup for 8 cups in one array, 20 AR levels, a best per cup and
    /// the chosen cups by old index (2 is decagon). Decagon has 3 and 2 stars in its first levels.
    /// </summary>
    static string LegacySave(int regularBest)
    {
        JsonArray levels = new JsonArray(Enumerable.Range(0, 8 * 133).Select(i => (JsonNode)new JsonObject { ["stars"] = i == 266 ? 3 : i == 267 ? 2 : 0 }).ToArray());
        JsonArray arLevels = new JsonArray(Enumerable.Range(0, 20).Select(i => (JsonNode)new JsonObject { ["stars"] = 0 }).ToArray());
        JsonArray endless = new JsonArray(Enumerable.Range(0, 8).Select(i => (JsonNode)new JsonObject { ["highscore"] = i == 0 ? regularBest : 0 }).ToArray());
        return new JsonObject
        {
            ["levelData"] = levels, ["arLevelData"] = arLevels, ["endlessCupData"] = endless,
            ["challengesCup"] = 2, ["arCup"] = 0, ["endlessCup"] = 0, ["facebookLoggedIn"] = false
        }.ToJsonString();
    }
}
