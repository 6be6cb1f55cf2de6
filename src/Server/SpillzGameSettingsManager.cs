using Core.Utils;
using Kanga;
using SpillzServerObjects;

/// <summary>
/// The game's settings: the defaults of SpillzGameSettings until S3Manager delivers the settings
/// JSON, then a fresh object mapped from it (keys the JSON lacks keep their defaults). Each set is
/// applied through the SDK's GameSettingsManager, which raises GameSettingsUpdated.
/// </summary>
public class SpillzGameSettingsManager
{
    private static SpillzGameSettingsManager s_instance;

    public static SpillzGameSettingsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new SpillzGameSettingsManager();
                s_instance.Apply(new SpillzGameSettings());
            }
            return s_instance;
        }
    }

    private SpillzGameSettings m_settings;

    private SpillzGameSettingsManager()
    {
        S3Manager.OnRecievedGameSettings += HandleRecievedGameSettings;
    }

    public SpillzGameSettings GetGameSettings()
    {
        return m_settings;
    }

    private void HandleRecievedGameSettings(string data)
    {
        SpillzGameSettings settings = new SpillzGameSettings();
        settings.ReadJson(data);
        Apply(settings);
    }

    private void Apply(SpillzGameSettings settings)
    {
        m_settings = settings;
        MonoSingleton<GameSettingsManager>.Instance.ApplyGameSettings(settings);
    }
}
