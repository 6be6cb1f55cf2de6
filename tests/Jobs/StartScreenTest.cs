using System;
using UnityEngine;
using Xunit;

public class StartScreenTest : JobTest
{
    [Fact]
    public void ShowsTheBestAndTheCupAndItsButtonsOpenWhatTheyName()
    {
        SpillzSaveManager.Instance.SetEndlessScore(42, "regular");
        PastTutorial();
        Assert.Contains("[StartScreen(Clone)]\n  m_currentCupText: regular", Show());
        Assert.Contains("HighScore: 42", Show());

        Run("press StartScreen.OnSettingsPressed", "press StartScreen.OnNoAdsPressed", "press StartScreen.OnRankingPressed", "press StartScreen.OnRateUsPressed");
        Assert.Contains("Title: No ads\n  Title: Settings\n  Title: Ranking", Show());
        Assert.Contains(m_log, line => line.StartsWith("OpenURL market://"));
        // No-ads is bought in the store alone: press reaches no stand-in's test setter.
        Assert.Throws<ArgumentException>(() => Run("press ProductManager.SetNoAdsPurchasedForTest true"));

        // The back button sends the game to the background when nothing covers the screen.
        Run("back");
        Assert.Contains(m_log, line => line.EndsWith("moveTaskToBack(True)"));
        m_log.Clear();

        // AR asks for the camera; the answer opens the AR challenge list.
        Run("press StartScreen.OnARPressed", "press DeviceCamera.OnCameraAuthorised true", "wait 1");
        Assert.Contains("[ChallengeScreen(Clone)]", Show());
        // Back on the start screen, the back button is heard again.
        Run("press ChallengeScreen.OnBackPressed", "wait 1", "back");
        Assert.Contains(m_log, line => line.EndsWith("moveTaskToBack(True)"));
        Run("press StartScreen.OnEndlessModePressed", "wait 1");
        Assert.Contains("[EndlessCupSelectionScreen(Clone)]", Show());
        Run("press EndlessCupSelectionScreen.OnBackPressed", "wait 1", "press StartScreen.OnChallengesPressed", "wait 1");
        Assert.Contains("[ChallengeMapScreen(Clone)]", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
