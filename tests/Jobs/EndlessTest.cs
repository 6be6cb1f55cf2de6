using System.IO;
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

    [Fact]
    public void AContinueWaitsForTheNextLossTheBarShowsTheXPAndAShorterRunKeepsTheBest()
    {
        PastTutorial();
        // Endless plays and their pause retries leave the last challenge level's counts alone.
        int plays = SaveDataManager.GetInt("extra_balls_level_played_", "0", 0);
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1", "press GameplayScreen.OnPausePressed", "press GameplayScreen.OnPauseRetryPressed false");
        Assert.Equal(plays, SaveDataManager.GetInt("extra_balls_level_played_", "0", 0));
        Assert.Equal(0, SaveDataManager.GetInt("level_fails_", "0", 0));
        Run("wait 3", "trigger Cup_regular Ball exit", "wait 4");

        // After a continue the countdown starts only when the new cup loses its balls: the panel
        // comes back after the grace second, not sooner.
        Run("press GameplayScreen.OnContinuePressed", "wait 1", "trigger Cup_regular Ball exit", "wait 0.5");
        Assert.Null(Active<EndlessOverWidget>());
        Run("wait 3.5");
        Assert.Contains("m_score: 6\n  m_bestScore: 6", Show());

        // The endless award reaches the bar, with the level-up panel when it levels up.
        SaveDataManager.SetInt("xp_total", 99);
        Run("press EndlessOverWidget.AnimEventGiveXP", "wait 2");
        Assert.Contains("m_levelUpText: Level up!\n  m_xpText: +3 XP", Show());
        Run("press GameplayScreen.OnGameOverQuitPressed", "press XPBar.OnLevelUpClosed", "wait 1");

        // A run that ends one shown metre short, though more than 6 m down, leaves the best alone.
        int timesBeaten = SaveDataManager.GetInt("TIMES_BEATEN", 0);
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 8", "trigger Cup_regular Ball exit", "wait 4");
        Assert.Contains("m_highScoreText: Best: 6m", Show());
        Assert.Contains("m_score: 5\n  m_bestScore: 6", Show());
        Run("press EndlessOverWidget.AnimEventGiveXP", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
        Assert.Contains("HighScore: 6", Show());
        Assert.Equal(timesBeaten, SaveDataManager.GetInt("TIMES_BEATEN", 0));
        Restart();
        Assert.Contains("HighScore: 6", Run("tap", "wait 1", "show"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithNoTapTheHandShowsAfterTheDelayAndTheTiltTutorialStaysItsTime()
    {
        PastTutorial();
        // The shipped settings with a 2 s hint delay and a 5 s tilt tutorial, tilt on in endless.
        DownloadSettings(settings =>
        {
            settings["gamePlaySettings"]["timeDelayShowSmashShapeHint"] = 2;
            settings["accelSettings"]["endlessEnabled"] = true;
            settings["accelSettings"]["tiltFTUEDuration"] = 5;
        });
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1.9");
        Assert.Null(Active<FtueHand>());
        Assert.Contains("m_message: Tilt your phone to steer the balls", Show());

        // The hand shows over a shape; with no animation playback the prompt ends, and the hand
        // goes, a frame later, so the frames are stepped one by one.
        FtueHand hand = null;
        for (int frame = 0; frame < 6 && hand == null; frame++)
        {
            EngineHost.Step();
            hand = Active<FtueHand>();
        }
        Assert.NotNull(hand);
        Vector3 pointed = hand.transform.Find("Hand").position;
        Assert.Contains(Object.FindObjectsOfType<Shape>(), shape => shape.transform.position.x == pointed.x && shape.transform.position.y == pointed.y);

        Run("wait 2.9");
        Assert.Contains("Tilt your phone", Show());
        Run("wait 0.2");
        Assert.DoesNotContain("Tilt your phone", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
