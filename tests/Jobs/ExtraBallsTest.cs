using UnityEngine;
using Xunit;

/// <summary>
/// After a failed attempt the retry offers the helper cup (or extra balls) for a video.
/// </summary>
public class ExtraBallsTest : JobTest
{
    [Fact]
    public void TheRetryAfterAFailOffersTheHelperCupForAVideo()
    {
        PastTutorial();
        // Only the helper cup offer, so the test does not depend on the random pick between the two.
        DownloadSettings(settings => settings["popUpRewardSettings"]["extraBalls"] = false);
        Run(Plays.OpenMap);
        StartLevel(21);
        Assert.DoesNotContain("bumper cup", Commands.Show());

        Run(Plays.Lose);
        Run("press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        Assert.Contains("m_helperCupTitle: Bumper cup", Commands.Show());

        Run("press PopUpExtraBalls.OnHelperCupPressed", "wait 1");
        string shown = Commands.Show();
        Assert.DoesNotContain("Bumper cup", shown);
        Assert.Contains("cup helper holds 30 balls", shown);

        // Each new attempt reports its own cup, and spout balls only when it took them.
        Run("trigger Cup_helper Ball exit", "trigger Finish Cup_helper", "wait 6", "press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        Run("press GameplayScreen.OnSpoutVideoButtonPressed", "wait 3");
        m_log.Clear();
        Run(Plays.Lose);
        Assert.Contains(m_log, line => line.Contains("spillz_challenge_stats") && line.Contains("cup_type=regular") && line.Contains("extra_balls_taken=10"));
        Run("press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        m_log.Clear();
        Run(Plays.Lose);
        Assert.Contains(m_log, line => line.Contains("spillz_challenge_stats") && line.Contains("extra_balls_taken=0"));
        Assert.Empty(EngineHost.Exceptions);
    }
}

/// <summary>
/// The example's command lines for a challenge play, shared by the job tests.
/// </summary>
static class Plays
{
    public static readonly string[] OpenMap = { "press StartScreen.OnChallengesPressed", "wait 1" };
    // In level 1 (StartLevel(21)): the cup reaches the finish full, the balls are counted after 3 s and the end panel animates.
    public static readonly string[] Win = { "touch Shape1", "trigger Finish Cup_regular", "wait 6" };
    // Every ball leaves the cup before it reaches the finish.
    public static readonly string[] Lose = { "touch Shape1", "trigger Cup_regular Ball exit", "trigger Finish Cup_regular", "wait 6" };
    // From the end panel of a win (share moment popup, level-up) back to the map.
    public static readonly string[] QuitAfterWin = { "press PopupShareMomentSpillz.OnClosePressed", "press XPBar.OnLevelUpClosed", "press GameplayScreen.OnGameOverQuitPressed", "wait 1" };
}
