using UnityEngine;
using Xunit;

/// <summary>
/// LevelManager.RecordWonLevel / RecordFailedLevel: a streak of difficultyMinWinCount wins or
/// difficultyMinLoseCount losses moves the difficulty by its step, clamped to the levels. The level
/// in force shapes the balls and the cup of challenge levels, and of endless when the settings
/// say so.
/// </summary>
public class DifficultyStreakTests : RulesTest
{
    [Theory]
    // Three losses step down, two wins step up; a result against the streak restarts the count.
    [InlineData("LLWLLL WLWW", "222221 1112")]
    // Clamped at the top (4) and the bottom (0).
    [InlineData("WWWWWW", "233444")]
    [InlineData("LLLLLLLLL", "221110000")]
    public void StreaksMoveTheDifficultyByTheirStep(string results, string levels)
    {
        ApplySettings(@"{ ""difficultySettings"": {
            ""difficultyLevels"": [ {}, {}, {}, {}, {} ],
            ""difficultyLevelDefault"": 2,
            ""difficultyMinWinCount"": 2,
            ""difficultyMinLoseCount"": 3 } }");
        LevelManager levelManager = LevelManager.Instance;
        Assert.Equal(2, levelManager.CurrentDifficultyLevel());

        string expected = string.Empty;
        string actual = string.Empty;
        for (int i = 0; i < results.Length; i++)
        {
            if (results[i] == ' ')
            {
                continue;
            }
            if (results[i] == 'W')
            {
                levelManager.RecordWonLevel();
            }
            else
            {
                levelManager.RecordFailedLevel();
            }
            expected += levels[i];
            actual += levelManager.CurrentDifficultyLevel();
        }
        Assert.Equal(expected, actual);
    }

    [Theory]
    [InlineData(LevelManager.GameMode.ENDLESS, true, true)]
    [InlineData(LevelManager.GameMode.ENDLESS, false, false)]
    [InlineData(LevelManager.GameMode.DAILY_CHALLENGE, true, false)]
    public void TheLevelInForceShapesBallsAndCupOutsideChallengesOnlyInEndlessWhenSet(LevelManager.GameMode mode, bool useInEndless, bool shaped)
    {
        ApplySettings(@"{ ""difficultySettings"": {
            ""difficultyLevels"": [ { ""bounciness"": 0.5, ""centreOfGravity"": -0.2 }, { ""bounciness"": 1.5, ""centreOfGravity"": 0.3 } ],
            ""difficultyLevelDefault"": 1,
            ""difficultyUseChallengeSettingsInEndless"": " + (useInEndless ? "true" : "false") + " } }");
        LevelManager.Instance.SetGameMode(mode);
        GameObject cup = new GameObject("Cup");
        Rigidbody2D cupBody = cup.AddComponent<Rigidbody2D>();
        cup.AddComponent<Cup>();
        GameObject ball = new GameObject("Ball");
        Collider2D ballCollider = ball.AddComponent<CircleCollider2D>();
        ball.AddComponent<Ball>();
        EngineHost.Step();

        Assert.Equal(shaped ? 1.5f : (float?)null, ballCollider.sharedMaterial?.bounciness);
        Assert.Equal(shaped ? new Vector2(0f, 0.3f) : Vector2.zero, cupBody.centerOfMass);
    }
}
