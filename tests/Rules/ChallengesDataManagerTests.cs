using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Core.Utils;
using KangaServer;
using Xunit;

/// <summary>
/// SetLevelStars / GetLevelStars: the progress array grows with one-star entries for the levels
/// skipped over, keeps the best results, counts fails only for unrecorded levels, and every
/// recorded result is uploaded.
/// </summary>
public class ChallengesDataManagerTests : RulesTest
{
    const string CUP = "regular";

    public ChallengesDataManagerTests()
    {
        BuildCups(CUP, "beginner");
    }

    [Fact]
    public void RecordingALevelPadsTheSkippedOnesAndKeepsBestResults()
    {
        ChallengesDataManager data = ChallengesDataManager.Instance;
        Assert.Equal(0, data.GetCompletedLevelCount(CUP));

        data.SetLevelStars(CUP, 3, 500, 2);
        Assert.Equal(new[] { 1, 1, 1, 2 }, Stars(data));
        Assert.Equal(new[] { 0, 1, 2, 3 }, data.GetLevelsInfo(CUP).Select(p => p.levelId));
        Assert.Equal(500, data.GetLevelsInfo(CUP)[3].highScore);

        data.SetLevelStars(CUP, 3, 400, 1);
        data.SetLevelStars(CUP, 1, 900, 3);
        Assert.Equal(new[] { 1, 3, 1, 2 }, Stars(data));
        Assert.Equal(500, data.GetLevelsInfo(CUP)[3].highScore);
        Assert.Equal(900, data.GetLevelsInfo(CUP)[1].highScore);
        Assert.Equal(0, data.GetLevelStars(CUP, -1));
        Assert.Equal(0, data.GetLevelStars(CUP, 4));
        Assert.Equal(7, data.GetTotalStars(CUP));
        Assert.Equal(3, data.GetTotalStarsInRange(CUP, 2, 10));
        Assert.Equal(0, data.GetCompletedLevelCount("beginner"));

        // The last result is on the server, keyed by cup, with the progress entries only.
        JsonObject store = JsonNode.Parse(File.ReadAllText(LocalGameServer.StorePath)).AsObject();
        JsonObject saved = (JsonObject)((JsonObject)store["spillz/adventure-progress/" + CUP]).Single().Value;
        Assert.Equal(CUP, (string)saved["cup_type"]);
        JsonArray progress = saved["progress"].AsArray();
        Assert.Equal(new[] { 1, 3, 1, 2 }, progress.Select(p => (int)p["max_stars"]));
        Assert.Equal(900, (int)progress[1]["high_score"]);
    }

    [Fact]
    public void FailsCountOnlyForUnrecordedLevelsAndASkipRecordsTheLevel()
    {
        ChallengesDataManager data = ChallengesDataManager.Instance;

        data.SetLevelStars(CUP, 0, 0, 0);
        data.SetLevelStars(CUP, 2, 0, 0);
        data.SetLevelStars(CUP, 2, 0, 0);
        Assert.Equal(1, Fails(0));
        Assert.Equal(2, Fails(2));
        Assert.Equal(0, data.GetCompletedLevelCount(CUP));

        data.SetLevelStars(CUP, 0, 120, 2);
        Assert.Equal(0, Fails(0));
        data.SetLevelStars(CUP, 0, 0, 0);
        Assert.Equal(0, Fails(0));
        Assert.Equal(new[] { 2 }, Stars(data));

        // A negative level is neither counted nor recorded.
        data.SetLevelStars(CUP, -1, 10, 3);
        Assert.Equal(0, Fails(-1));
        Assert.Equal(new[] { 2 }, Stars(data));

        // A skip with no stars still records the level, as the one-star padding.
        data.SetLevelStars(CUP, 2, 0, 0, true);
        Assert.Equal(new[] { 2, 1, 1 }, Stars(data));
        Assert.Equal(0, Fails(2));
    }

    static int[] Stars(ChallengesDataManager data)
    {
        return data.GetLevelsInfo(CUP).Select(p => p.maxStars).ToArray();
    }

    static int Fails(int level)
    {
        return SaveDataManager.GetInt("level_fails_", level.ToString(), 0);
    }
}
