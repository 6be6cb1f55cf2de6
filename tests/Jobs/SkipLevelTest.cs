using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// After failsBeforeSkip (3 in the settings) fails of a level, the retry shows the skip
/// button; a watched video skips the level and goes back to the map.
/// </summary>
public class SkipLevelTest : JobTest
{
    [Fact]
    public void TheThirdFailOffersASkipForAVideo()
    {
        PastTutorial();
        Run(Plays.OpenMap);
        StartLevel(21);
        for (int fail = 0; fail < 3; fail++)
        {
            Assert.False(SkipButton().activeSelf);
            Run(Plays.Lose);
            Run("press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        }
        Assert.True(SkipButton().activeSelf);

        Run("press SkipLevel.OnSkipLevelPressed", "wait 1");
        Assert.Contains("[ChallengeMapScreen(Clone)]", Commands.Show());
        Assert.Contains("m_uiStarsOwned: 1", Commands.Show());
        Assert.Equal(1, ChallengesDataManager.Instance.GetLevelStars("regular", 0));
        Assert.Empty(EngineHost.Exceptions);
    }

    static GameObject SkipButton()
    {
        SkipLevel skip = Object.FindObjectOfType<SkipLevel>();
        return (GameObject)typeof(SkipLevel).GetField("m_button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(skip);
    }
}
