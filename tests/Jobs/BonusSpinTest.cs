using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The second endless play (numEndlessPlaysBeforeFirstBonusSpin is 1) offers a bonus spin
/// for a video; the spin picks one of the settings' powerUpInfos and applies it: the lid closes the
/// cup and opens again once its time, counted from the first popped shape, has run out.
/// </summary>
public class BonusSpinTest : JobTest
{
    [Fact]
    public void TheSecondEndlessPlayOffersASpinThatAppliesAPowerUp()
    {
        PastTutorial();
        // Only the lid (10 s, the first power-up), so the test does not depend on the random pick.
        DownloadSettings(settings => settings["powerUpInfos"] = new JsonArray(settings["powerUpInfos"][0].DeepClone()));

        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1");
        Assert.DoesNotContain("to spin", Show());
        // Game over, no continue, and the second tap of retry (the first cuts the animation short).
        Run("trigger Cup_regular Ball exit", "wait 8", "press GameplayScreen.OnNoThanksPressed", "wait 2",
            "press GameplayScreen.OnGameOverRetryPressed", "press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        Assert.Contains("m_label: Watch a video to spin", Show());

        Run("press GameplayScreen.OnBonusSpinPressed", "wait 2.5");
        Assert.Contains("m_result: A lid keeps the balls in the cup", Show());
        Assert.True(Lid().activeSelf);

        Run("touch ThemeShape", "wait 5");
        Assert.Contains("m_timeText: 5", Show());
        Run("wait 5.5");
        Assert.False(Lid().activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StartingDeeperTakesTheBallsDownWithTheCup()
    {
        PastTutorial();
        // The shipped settings with start deeper the only power-up the spin can pick.
        DownloadSettings(settings => settings["powerUpInfos"] = new JsonArray(settings["powerUpInfos"][2].DeepClone()));

        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1",
            "trigger Cup_regular Ball exit", "wait 8", "press GameplayScreen.OnNoThanksPressed", "wait 2",
            "press GameplayScreen.OnGameOverRetryPressed", "press GameplayScreen.OnGameOverRetryPressed", "wait 1");
        float ballAboveCup = Active<Ball>().transform.position.y - Active<Cup>().transform.position.y;
        Run("press GameplayScreen.OnBonusSpinPressed", "wait 2.5");
        Assert.Contains("m_result: Start some metres down", Show());
        // The shapes under the cup are smashed as the cup goes down; the balls go with it.
        Run("wait 2");
        Assert.Equal(ballAboveCup, Active<Ball>().transform.position.y - Active<Cup>().transform.position.y, 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    static GameObject Lid()
    {
        return EngineHost.LiveObjects().Single(go => go.name == "Lid" && go.transform.parent.GetComponent<Cup>().isActiveAndEnabled);
    }
}
