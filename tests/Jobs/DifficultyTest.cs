using UnityEngine;
using Xunit;

/// <summary>
/// Two wins in a row (difficultyMinWinCount) make the game one step harder, two fails in a
/// row (difficultyMinLoseCount) one step easier; the next level reports the level it is played at,
/// and its balls and cup carry that level's bounciness and centre of mass.
/// </summary>
public class DifficultyTest : JobTest
{
    [Fact]
    public void WinAndLoseStreaksMoveTheDifficulty()
    {
        PastTutorial();
        LevelManager levelManager = LevelManager.Instance;
        Assert.Equal(1, levelManager.CurrentDifficultyLevel());
        Run(Plays.OpenMap);
        for (int win = 0; win < 2; win++)
        {
            StartLevel(21);
            Run(Plays.Win);
            Run(Plays.QuitAfterWin);
        }
        Assert.Equal(2, levelManager.CurrentDifficultyLevel());

        m_log.Clear();
        StartLevel(21);
        Assert.Contains(m_log, line => line.Contains("spillz_challenge_started") && line.Contains("difficulty_level=2"));
        AssertBallsAndCupAt(1.2f, 0.1f);
        for (int fail = 0; fail < 2; fail++)
        {
            Run(Plays.Lose);
            Run("press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        }
        Assert.Equal(1, levelManager.CurrentDifficultyLevel());
        AssertBallsAndCupAt(1f, 0f);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// The play's balls bounce as the difficulty level says, and its cup has its centre of mass
    /// that far up.
    /// </summary>
    static void AssertBallsAndCupAt(float bounciness, float centreOfGravity)
    {
        Ball[] balls = Object.FindObjectsOfType<Ball>();
        Assert.NotEmpty(balls);
        Assert.All(balls, ball => Assert.Equal(bounciness, ball.GetComponent<Collider2D>().sharedMaterial.bounciness));
        Assert.Equal(new Vector2(0f, centreOfGravity), Object.FindObjectOfType<Cup>().GetComponent<Rigidbody2D>().centerOfMass);
    }
}
