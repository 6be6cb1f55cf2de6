using System.IO;
using Core.Utils;
using Kanga;
using SpillzServerObjects;

/// <summary>
/// The game's settings: the built-in settings JSON shipped inside the game
/// (Server/SpillzSettings.json) until S3Manager delivers the downloaded one; each is mapped onto a
/// fresh object (keys the JSON lacks keep their defaults) and applied through the SDK's
/// GameSettingsManager, which raises GameSettingsUpdated.
/// </summary>
public class SpillzGameSettingsManager
{
    private const string BUILT_IN_SETTINGS = "Server.SpillzSettings.json";

    private static SpillzGameSettingsManager s_instance;

    public static SpillzGameSettingsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new SpillzGameSettingsManager();
                using (StreamReader reader = new StreamReader(typeof(SpillzGameSettingsManager).Assembly.GetManifestResourceStream(BUILT_IN_SETTINGS)))
                {
                    s_instance.HandleRecievedGameSettings(reader.ReadToEnd());
                }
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
