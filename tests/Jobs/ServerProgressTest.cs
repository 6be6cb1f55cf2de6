using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using KangaServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The levels and worlds come from the game server; a result is uploaded as the adventure
/// progress of the cup it was played with, and the next run downloads it.
/// </summary>
public class ServerProgressTest : JobTest
{
    [Fact]
    public void ProgressIsUploadedPerCupAndDownloadedOnTheNextRun()
    {
        PastTutorial();
        Assert.Equal(7, LevelManager.Instance.GetLevelSettings(false).Length);
        Assert.Equal(2, LevelManager.Instance.GetLevelSettings(true).Length);
        Assert.Equal(2, LevelManager.Instance.GetWorldSettings().Length);

        Run(Plays.OpenMap);
        StartLevel(21);
        Run(Plays.Win);
        JsonObject store = JsonNode.Parse(File.ReadAllText(LocalGameServer.StorePath)).AsObject();
        JsonNode uploaded = store["spillz/adventure-progress/regular"].AsObject().Single().Value;
        Assert.Equal(3, (int)uploaded["progress"][0]["max_stars"]);

        Restart();
        Run("tap", "wait 1");
        Run(Plays.OpenMap);
        Assert.Contains("m_uiStarsOwned: 3", Show());
        Assert.Equal(3, ChallengesDataManager.Instance.GetTotalStars("regular"));
        Assert.Equal(0, ChallengesDataManager.Instance.GetTotalStars("beginner"));
        Assert.Empty(EngineHost.Exceptions);
    }
}
