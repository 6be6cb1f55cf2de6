using Core.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Once a challenge is beaten the start screen offers today's challenge; its result is
/// ranked on the daily leaderboard, shown on the end panel and kept in the rank history.
/// </summary>
public class DailyChallengeTest : JobTest
{
    [Fact]
    public void TodaysChallengeIsPlayedRankedAndRecorded()
    {
        PastTutorial();
        Assert.DoesNotContain("PopUpDailyChallenge", Commands.Show());
        PlayerPrefs.SetInt(GameplayScreen.CHALLENGES_BEATEN_KEY, 1);
        Restart();
        Run("tap", "wait 1");
        Assert.Contains("[PopUpDailyChallenge(Clone)]", Commands.Show());

        Run("press PopUpDailyChallenge.OnGoNowPressed", "wait 1");
        Assert.Contains("m_title: Daily challenge", Commands.Show());
        Assert.Equal(LevelManager.GameMode.DAILY_CHALLENGE, LevelManager.Instance.GetGameMode());

        // All 30 balls beat the best other score on the leaderboard (28).
        Run("press DailyChallengeStart.OnStartPressed", "wait 2", "trigger Finish Cup_regular", "wait 4");
        string end = Commands.Show();
        Assert.Contains("m_balls: Balls: 30", end);
        Assert.Contains("m_rank: Rank: 1", end);

        Run("press DailyChallengeEnd.OnHistoryPressed", "wait 1");
        Assert.Contains("m_top5: 1", Commands.Show());

        // Leaving it counts neither as a won nor as a lost level for the difficulty.
        Run("press PopupDailyChallengeHistory.ClosePopup", "press DailyChallengeEnd.OnContinuePressed", "wait 1");
        Assert.Equal(0, SaveDataManager.GetInt("win_lose_count_", 0));
        string start = Commands.Show();
        Assert.Contains("[StartScreen(Clone)]", start);
        Assert.DoesNotContain("PopUpDailyChallenge", start);
        Assert.Empty(EngineHost.Exceptions);
    }
}
