using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using KangaServer;
using UnityEngine;

/// <summary>
/// Each job test starts the example's scene on a fresh data folder, as a first run of the game.
/// Restart() starts it again on the same folder, as a new run of the program would.
/// </summary>
public abstract class JobTest
{
    protected readonly string m_dataFolder = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// What the game logged: analytics events, ads, opened URLs, Android calls, haptics.
    /// </summary>
    protected readonly List<string> m_log = new List<string>();

    protected JobTest()
    {
        EngineHost.Log = m_log.Add;
        Restart();
    }

    /// <summary>
    /// Builds the scene on the data folder and lets the boot run, offline from the first frame if
    /// asked. The managers the game keeps in statics start afresh, as in a new process: the save
    /// data and the server connection are read again and the settings are the built-in ones until
    /// the download.
    /// </summary>
    protected void Restart(bool offline = false)
    {
        typeof(SpillzSaveManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SpillzServer).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(SpillzGameSettingsManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(S3Manager).GetField("OnRecievedGameSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        FtueLevel.SetFailedFirstAttempt(false);
        // The same random sequence each run, so a job's outcome does not depend on the tests before.
        UnityEngine.Random.InitState(7);
        Scene.Build(m_dataFolder);
        if (offline)
        {
            Run("offline");
        }
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// The shipped settings with the test's changes, delivered as the download delivers them.
    /// </summary>
    protected static void DownloadSettings(Action<JsonObject> change)
    {
        JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Scene.RepositoryFolder(), "src", "Server", "SpillzSettings.json"))).AsObject();
        change(settings);
        S3Manager.SendReceivedGameSettingsEvent(settings.ToJsonString());
    }

    /// <summary>
    /// Runs the example's commands in order and returns what the last one printed.
    /// </summary>
    protected static string Run(params string[] lines)
    {
        string result = null;
        foreach (string line in lines)
        {
            result = Commands.Execute(line);
        }
        return result;
    }

    protected static string Show()
    {
        return Commands.Show();
    }

    /// <summary>
    /// The first active object with the component, as the example's press finds it.
    /// </summary>
    protected static T Active<T>() where T : Component
    {
        return EngineHost.LiveObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Plays the tutorial through on a first run and restarts: a tap then shows the start screen.
    /// </summary>
    protected void PastTutorial()
    {
        Run("tap", "wait 1", "touch Shape1", "touch Shape2", "trigger Finish Cup_regular", "wait 6");
        Restart();
        Run("tap", "wait 1");
    }

    /// <summary>
    /// From the challenge map: plays the level of the cell with all balls kept and returns to the
    /// map.
    /// </summary>
    protected static void PlayLevel(int cell)
    {
        StartLevel(cell);
        FinishLevel();
    }

    /// <summary>
    /// Opens the level of the map cell and plays once the camera is at the cup.
    /// </summary>
    protected static void StartLevel(int cell)
    {
        Run("press LevelCell#" + cell + ".OnPress", "wait 0.6", "press StarRequirementPopup.OnPlayPressed", "wait 3");
    }

    /// <summary>
    /// The cup reaches the finish; once the stars are shown, back to the map.
    /// </summary>
    protected static void FinishLevel()
    {
        Run("trigger Finish Cup_regular", "wait 5.5", "press XPBar.OnLevelUpClosed", "press GameplayScreen.OnGameOverQuitPressed", "wait 1");
    }
}
