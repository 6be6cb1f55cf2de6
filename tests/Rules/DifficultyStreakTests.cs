using Xunit;

/// <summary>
/// LevelManager.RecordWonLevel / RecordFailedLevel: a streak of difficultyMinWinCount wins or
/// difficultyMinLoseCount losses moves the difficulty by its step, clamped to the levels.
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
}
