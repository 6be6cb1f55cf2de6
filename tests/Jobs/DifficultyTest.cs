using UnityEngine;
using Xunit;

/// <summary>
/// Job 17: two wins in a row (difficultyMinWinCount) make the game one step harder, two fails in a
/// row (difficultyMinLoseCount) one step easier; the next level reports the level it is played at.
/// </summary>
public class DifficultyTest : JobTest
{
    [Fact]
    public void WinAndLoseStreaksMoveTheDifficulty()
    {
        PastTutorial();
        LevelManager levels = LevelManager.Instance;
        Assert.Equal(1, levels.CurrentDifficultyLevel());
        Run(Plays.OpenMap);
        for (int win = 0; win < 2; win++)
        {
            StartLevel(21);
            Run(Plays.Win);
            Run(Plays.QuitAfterWin);
        }
        Assert.Equal(2, levels.CurrentDifficultyLevel());

        m_log.Clear();
        StartLevel(21);
        Assert.Contains(m_log, line => line.Contains("spillz_challenge_started") && line.Contains("difficulty_level=2"));
        for (int fail = 0; fail < 2; fail++)
        {
            Run(Plays.Lose);
            Run("press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        }
        Assert.Equal(1, levels.CurrentDifficultyLevel());
        Assert.Empty(EngineHost.Exceptions);
    }
}
