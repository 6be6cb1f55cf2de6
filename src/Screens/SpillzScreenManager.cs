using Core.Utils;
using UI;
using UnityEngine;

/// <summary>
/// The game's screens. The prefab of each is loaded from "Prefabs/Screens/" plus its class name,
/// in the order of this enum.
/// </summary>
public enum ScreenID
{
    SPLASH_SCREEN,
    START_SCREEN,
    CHALLENGES_MAP_SCREEN,
    CHALLENGES_SCREEN,
    GAMEPLAY_SCREEN,
    ENDLESS_CUP_SELECTION_SCREEN
}

/// <summary>
/// Opens the game's screens by id through the framework's ScreenManager.
/// </summary>
public static class SpillzScreenManager
{
    const string SCREENS_PATH = "Prefabs/Screens/";

    static readonly string[] s_screenNames =
    {
        "SplashScreen",
        "StartScreen",
        "ChallengeMapScreen",
        "ChallengeScreen",
        "GameplayScreen",
        "EndlessCupSelectionScreen"
    };

    static UI.Screen GetScreenPrefab(ScreenID id)
    {
        GameObject prefab = Resources.Load(SCREENS_PATH + s_screenNames[(int)id]) as GameObject;
        return prefab.GetComponent<UI.Screen>();
    }

    public static UI.Screen PushScreen(ScreenID id, bool overlay)
    {
        return MonoSingleton<ScreenManager>.Instance.PushScreen(GetScreenPrefab(id), overlay);
    }

    public static UI.Screen ReplaceScreen(ScreenID id, bool overlay)
    {
        return MonoSingleton<ScreenManager>.Instance.ReplaceScreen(GetScreenPrefab(id), overlay);
    }

    /// <summary>
    /// Closes every open screen, the ones pushed underneath included, and opens the given one.
    /// </summary>
    public static void ReplaceAllScreens(ScreenID id)
    {
        MonoSingleton<ScreenManager>.Instance.ReplaceAllScreens(GetScreenPrefab(id), false);
    }
}
