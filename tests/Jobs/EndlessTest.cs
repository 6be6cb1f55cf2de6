using Core.Utils;
using UnityEngine;
using Xunit;

public class EndlessTest : JobTest
{
    [Fact]
    public void ARunDescendsGetsSpoutBallsEndsContinuesAndKeepsItsBest()
    {
        PastTutorial();
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press CupSelectionWidget.OnNextCupPressed");
        Assert.Contains("[EndlessCupSelectionScreen(Clone)]\n  m_cupName: beginner\n  m_title: Choose your cup\n  m_highScore: Best: 0m", Show());

        // The camera descends over the generated blocks; past 10 m the side spouts open.
        Run("press EndlessCupSelectionScreen.OnPlayPressed", "wait 20");
        Assert.Contains("m_distanceTravelled: 12m", Show());
        Assert.Contains("mode ENDLESS, level 0, cup beginner holds 30 balls", Show());
        Assert.True(GameObject.Find("LeftSpout").activeInHierarchy);
        Run("press EndlessArena.SpoutBalls LeftSpout", "wait 3", "press EndlessArena.SpoutBallsVideo RightSpout", "wait 3");
        Assert.Contains("cup beginner holds 45 balls", Show());

        // Below 20 balls the game-over countdown runs out after 3 s; a video continues the run.
        Run("trigger Cup_beginner Ball exit", "wait 4");
        Assert.Contains("m_score: 22\n  m_bestScore: 22", Show());
        Run("press GameplayScreen.OnContinuePressed", "wait 6");
        Assert.Contains("cup beginner holds 40 balls", Show());

        int xp = SaveDataManager.GetInt("xp_total", 0);
        Run("trigger Cup_beginner Ball exit", "wait 4", "press EndlessOverWidget.AnimEventGiveXP");
        Assert.Contains("m_score: 14\n  m_bestScore: 22", Show());
        Assert.Equal(xp + 7, SaveDataManager.GetInt("xp_total", 0));
        Run("press EndlessOverWidget.OnDoubleXPPressed", "wait 0.5");
        Assert.Equal(xp + 14, SaveDataManager.GetInt("xp_total", 0));
        Run("press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        Assert.Contains("HighScore: 22", Show());

        // The next run marks the best on the way down.
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1");
        Assert.Contains("m_name: Your best\n  m_distanceText: 22m", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
