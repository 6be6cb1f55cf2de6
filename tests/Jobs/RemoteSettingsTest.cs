using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The settings JSON is downloaded from the settings host, mapped onto SpillzGameSettings
/// and applied: a changed value on the host shows in the next play. Until a download arrives the
/// game plays on the settings it ships.
/// </summary>
public class RemoteSettingsTest : JobTest
{
    [Fact]
    public void TheDownloadedSettingsShowInPlay()
    {
        PastTutorial();
        // The shipped settings say 20 (SpillzGameSettings' own default is 30).
        Assert.Equal(20, SpillzGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.minBallsEndless);

        string host = Path.Combine(m_dataFolder, "host");
        string file = Path.Combine("Spillz", "SpillzConfig-" + S3Manager.GetApplicationVersion() + ".json");
        Directory.CreateDirectory(Path.Combine(host, "Spillz"));
        string json = File.ReadAllText(Path.Combine(Scene.RepositoryFolder(), "stubs", "SettingsHost", file));
        File.WriteAllText(Path.Combine(host, file), json.Replace("\"minBallsEndless\": 20", "\"minBallsEndless\": 12"));
        EngineHost.MapHost("settings.example", host);
        S3Manager.Instance.RequestGameSettings();
        Run("wait 0.5");

        // The endless play tells the player the least number of balls to keep.
        Run("press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 1");
        Assert.Contains("m_dontDropTextFirstLine: Don't drop below 12 balls", Show());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void WithoutADownloadTheGamePlaysOnItsBuiltInSettings()
    {
        // Offline from the start: the levels come from the first run's cache, no settings arrive.
        PastTutorial();
        Restart(true);
        Run("tap", "wait 1");
        Run(Plays.OpenMap);
        for (int win = 0; win < 2; win++)
        {
            StartLevel(21);
            Run(Plays.Win);
            Run(Plays.QuitAfterWin);
        }
        Assert.Contains("m_uiStarsOwned: 3", Show());

        Run("press ChallengeMapScreen.OnBackClicked", "wait 1", "press StartScreen.OnEndlessModePressed", "wait 1", "press EndlessCupSelectionScreen.OnPlayPressed", "wait 3");
        Run("trigger Cup_regular Ball exit", "wait 8");
        Assert.Contains("Don't drop below 20 balls", Show());
        Assert.Contains("m_bestScore:", Show());
        Assert.Empty(EngineHost.Exceptions);
    }
}
