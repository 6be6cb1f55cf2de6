using Core.Utils;
using Kanga.Utils;
using SpillzServerObjects;

/// <summary>
/// Device tilt control. Whether tilt steers the play is set per game mode by the settings'
/// accelSettings.
/// </summary>
public class Accelerometer : MonoSingleton<Accelerometer>
{
    private AccelSettings m_settings;

    protected override void Init()
    {
        HandleRecievedGameSettings();
        KangaEvents.GameSettingsUpdated += HandleRecievedGameSettings;
    }

    void HandleRecievedGameSettings()
    {
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings().m_accelSettings;
    }

    /// <summary>
    /// Endless and the challenge modes (plain and daily) each have their own switch; no other mode
    /// tilts.
    /// </summary>
    public bool IsAccelEnabledForGameMode()
    {
        switch (MonoSingleton<LevelManager>.Instance.GetGameMode())
        {
            case LevelManager.GameMode.ENDLESS:
                return m_settings.endlessEnabled;
            case LevelManager.GameMode.CHALLENGE:
            case LevelManager.GameMode.DAILY_CHALLENGE:
                return m_settings.challengeEnabled;
            default:
                return false;
        }
    }
}
