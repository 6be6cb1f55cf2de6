using Core.Utils;
using UnityEngine;

/// <summary>
/// The object the scene starts with. Once every scene object is awake it brings up the managers
/// (settings download, server login, which requests the levels and worlds, challenge progress and
/// the legacy save migration) and shows the splash screen.
/// </summary>
public class SpillzBootstrap : MonoSingleton<SpillzBootstrap>
{
    [SerializeField]
    private Canvas m_rootCanvas;

    public bool slowDevice;

    public Canvas GetRootCanvas()
    {
        return m_rootCanvas;
    }

    private void Start()
    {
        // Reading Instance creates each manager and runs its Init once. The settings manager
        // listens before the download starts, and LevelManager listens for the new player before
        // the login announces one; the login then requests the levels.
        SpillzGameSettingsManager settings = SpillzGameSettingsManager.Instance;
        LevelManager levels = LevelManager.Instance;
        S3Manager download = S3Manager.Instance;
        SpillzServer.Instance.Login();
        ChallengesDataManager progress = ChallengesDataManager.Instance;
        LegacySaveSystem legacySave = LegacySaveSystem.Instance;

        SpillzScreenManager.ReplaceScreen(ScreenID.SPLASH_SCREEN, false);
    }
}
