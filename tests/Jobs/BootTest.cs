/*
 * Drives one boot through the job harness. After the bootstrap, the splash shows with the
 * downloaded settings, a player ID and seven levels. A tap then opens the tutorial gameplay. Once
 * the first-play flag is stored and the game is restarted, the same tap opens the start screen
 * instead, and no exception is raised throughout.
 */
using UnityEngine;
using Xunit;

public class BootTest : JobTest
{
    [Fact]
    public void SplashTapGoesToTheTutorialOnAFirstRunElseToTheStartScreen()
    {
        // The bootstrap downloaded the settings, logged in, got the levels and shows the splash.
        Assert.Contains("[SplashScreen(Clone)]\n  TapToPlay: Tap to play", Show());
        Assert.Equal(3, SpillzGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.numberOfLevelsBeforeFreePrizeIsShown);
        Assert.False(string.IsNullOrEmpty(SpillzServer.Instance.AuthDetails.playerID));
        Assert.Equal(7, LevelManager.Instance.GetLevelSettings(false).Length);

        Run("tap", "wait 1");
        Assert.Contains("[GameplayScreen(Clone)]", Show());
        Assert.Contains("mode FTUE", Show());

        PlayerPrefs.SetInt("ftue_first_play_complete", 1);
        Restart();
        Run("tap", "wait 1");
        Assert.Contains("[StartScreen(Clone)]", Show());
        Assert.DoesNotContain("SplashScreen", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
