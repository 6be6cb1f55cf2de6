using UnityEngine;
using Xunit;

/// <summary>
/// The fifth completed challenge asks for a rating (the rate-app rule); the map shows the
/// popup; a low rating leads to the feedback e-mail, and the 15th win asks again on a whole map.
/// </summary>
public class RateUsTest : JobTest
{
    [Fact]
    public void TheFifthWinAsksForARatingALowOneLeadsToFeedbackAndTheFifteenthAsksAgain()
    {
        PastTutorial();
        PlayerPrefs.SetInt(GameplayScreen.CHALLENGES_BEATEN_KEY, 4);
        Run(Plays.OpenMap);
        StartLevel(21);
        Run(Plays.Win);
        Run(Plays.QuitAfterWin);
        Assert.Contains("[RateUsPopUp(Clone)]", Commands.Show());

        Run("press RateUsPopUpSpillz.OnStarPressed 2", "wait 2");
        Assert.Contains("m_title: Thank you!", Commands.Show());

        Run("press RateUsPopUpSpillz.OnConfirmPressed", "wait 1");
        Assert.Contains(m_log, line => line.StartsWith("OpenURL mailto:"));
        Assert.DoesNotContain("RateUsPopUp", Commands.Show());

        // Closing the popup removed its copies only: the map's template makes the next one.
        PlayerPrefs.SetInt(GameplayScreen.CHALLENGES_BEATEN_KEY, 14);
        StartLevel(21);
        Run(Plays.Win);
        Run(Plays.QuitAfterWin);
        Assert.Contains("[RateUsPopUp(Clone)]", Commands.Show());
        Assert.Contains("m_uiZoneName: Zone 1", Commands.Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
