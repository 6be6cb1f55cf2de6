/*
 * Reads one settings document and one progress document with the server objects' ReadJson, then
 * checks each field by the server key it was given under. The progress is then written back with
 * GenerateHashTable in full and in upload form. The upload form is serialised and read again to
 * show which fields survive the round trip.
 */
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using SpillzServerObjects;
using Xunit;

/// <summary>
/// The server objects read a server document through their key mappings (nested objects and
/// arrays included); progress writes back only the fields flagged for upload.
/// </summary>
public class ServerObjectMappingTests : RulesTest
{
    /// <summary>
    /// m_accelSettings repeats the field's own name with strength 1, so reading it instead of
    /// accelSettings would give 1, not 9.5. explosionVFXLifetime appears at the top (3) and inside
    /// gamePlaySettings (7), and each level must keep its own value.
    /// </summary>
    const string SETTINGS_JSON = @"{
        ""id"": ""settings"",
        ""accelSettings"": { ""strength"": 9.5, ""endlessEnabled"": true },
        ""m_accelSettings"": { ""strength"": 1 },
        ""popUpRewardSettings"": { ""helperCup"": true, ""attemptsBeforePopUpShows"": 4 },
        ""explosionVFXLifetime"": 3,
        ""gamePlaySettings"": {
            ""explosionVFXLifetime"": 7,
            ""funnelDestoryTimer"": 0.5,
            ""ballSettings"": [ { ""inCupBounciness"": 0.9 }, { ""outCupFriction"": 0.1 } ]
        },
        ""difficultySettings"": {
            ""difficultyLevels"": [ { ""bounciness"": 0.5, ""centreOfGravity"": -1 } ],
            ""difficultyLoseStep"": -2
        },
        ""endlessSettings"": { ""difficulties"": [ { ""milestone"": 50, ""probabilities"": [ 0.25, 0.75 ] } ] },
        ""interstitialLocationSettings"": [ { ""location"": ""interstitial_pause_quit"", ""canShow"": true } ],
        ""powerUpInfos"": [ { ""name"": ""lid"", ""probability"": 0.25, ""quantity"": 2 } ],
        ""xpSystemSettings"": { ""xpModifier"": 2 }
    }";

    [Fact]
    public void SettingsAreReadByTheirServerKeys()
    {
        SpillzGameSettings settings = new SpillzGameSettings();
        settings.ReadJson(SETTINGS_JSON);

        Assert.Equal("settings", settings.objectID);
        // m_accelSettings is filled from the accelSettings key, and popUpExtraBallsSettings from
        // popUpRewardSettings.
        Assert.Equal(9.5f, settings.m_accelSettings.strength);
        Assert.True(settings.m_accelSettings.endlessEnabled);
        Assert.True(settings.popUpExtraBallsSettings.helperCup);
        Assert.Equal(4, settings.popUpExtraBallsSettings.attemptsBeforePopUpShows);
        Assert.Equal(3f, settings.explosionVFXLifetime);
        Assert.Equal(7f, settings.gamePlaySettings.explosionVFXLifetime);
        Assert.Equal(0.5f, settings.gamePlaySettings.funnelDestoryTimer);
        // Each array element is read with its own fields: element 0 has only inCupBounciness and
        // element 1 only outCupFriction.
        Assert.Equal(2, settings.gamePlaySettings.ballSettings.Length);
        Assert.Equal(0.9f, settings.gamePlaySettings.ballSettings[0].inCupBounciness);
        Assert.Equal(0.1f, settings.gamePlaySettings.ballSettings[1].outCupFriction);
        Assert.Equal(0.5f, settings.difficultySettings.difficultyLevels[0].bounciness);
        Assert.Equal(-1f, settings.difficultySettings.difficultyLevels[0].centreOfGravity);
        Assert.Equal(-2, settings.difficultySettings.difficultyLoseStep);
        Assert.Equal(50, settings.endlessSettings.difficulties[0].milestone);
        Assert.Equal(new[] { 0.25f, 0.75f }, settings.endlessSettings.difficulties[0].probabilities);
        Assert.Equal("interstitial_pause_quit", settings.interstitialLocationSettings[0].location);
        Assert.True(settings.interstitialLocationSettings[0].canShow);
        Assert.Equal("lid", settings.powerUpInfos[0].name);
        Assert.Equal(0.25f, settings.powerUpInfos[0].probability);
        Assert.Equal(2, settings.powerUpInfos[0].quantity);
        Assert.Equal(2f, settings.xpSystemSettings.xpModifier);
    }

    [Fact]
    public void ProgressWritesOnlyItsFlaggedFieldsForUpload()
    {
        AdventureProgress progress = new AdventureProgress();
        // Level 1 has no high_score, which reads as 0.
        progress.ReadJson(@"{ ""id"": ""p1"", ""cup_type"": ""decagon"", ""progress"": [
            { ""level_id"": 0, ""max_stars"": 3, ""high_score"": 40 },
            { ""level_id"": 1, ""max_stars"": 1 } ] }");
        Assert.Equal("p1", progress.objectID);
        Assert.Equal("decagon", progress.cupType);
        Assert.Equal(2, progress.progress.Length);
        Assert.Equal(3, progress.progress[0].maxStars);
        Assert.Equal(40, progress.progress[0].highScore);
        Assert.Equal(1, progress.progress[1].levelId);
        Assert.Equal(0, progress.progress[1].highScore);

        // false writes every mapped field. true keeps only the fields flagged for upload, dropping
        // id and cup_type, while each progress entry keeps all three of its fields.
        Hashtable all = progress.GenerateHashTable(false);
        Assert.Equal(new[] { "cup_type", "id", "progress" }, Keys(all));

        Hashtable upload = progress.GenerateHashTable(true);
        Assert.Equal(new[] { "progress" }, Keys(upload));
        Hashtable first = (Hashtable)((ArrayList)upload["progress"])[0];
        Assert.Equal(new[] { "high_score", "level_id", "max_stars" }, Keys(first));

        AdventureProgress again = new AdventureProgress();
        // The upload form has no id or cup_type, so both read back as null, while the level ids,
        // stars and score come through.
        again.ReadJson(JsonSerializer.Serialize(upload));
        Assert.Null(again.cupType);
        Assert.Null(again.objectID);
        Assert.Equal(new[] { 3, 1 }, new[] { again.progress[0].maxStars, again.progress[1].maxStars });
        Assert.Equal(new[] { 0, 1 }, new[] { again.progress[0].levelId, again.progress[1].levelId });
        Assert.Equal(40, again.progress[0].highScore);
    }

    /// <summary>
    /// Hashtable key order is not defined, so the keys are sorted ordinally before comparing.
    /// </summary>
    static string[] Keys(Hashtable table)
    {
        string[] keys = new string[table.Count];
        table.Keys.CopyTo(keys, 0);
        System.Array.Sort(keys, System.StringComparer.Ordinal);
        return keys;
    }
}
