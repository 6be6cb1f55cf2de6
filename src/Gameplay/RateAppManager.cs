using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Asks for a rating when MenuObserver's rule says so. The request waits until a menu screen
/// listens to ShowRateApp, as the game screen that fires the rule does not show the popup itself.
/// A review (or a low rating) stops the asking; a high rating with "not now" skips the next
/// NOT_NOW_SKIPS requests.
/// </summary>
public class RateAppManager : MonoSingleton<RateAppManager>
{
    private const string KEY_REVIEWED = "rate_app_reviewed";
    private const string KEY_SKIPS = "rate_app_skips";
    private const int NOT_NOW_SKIPS = 2;
    private const string STORE_URL = "market://details?id=" + EmbededCoreConfig.ANDROID_PACKAGE_NAME;

    private static Action s_showRateApp;
    private static bool s_pending;

    /// <summary>
    /// A listener that subscribes while a request is waiting is called at once.
    /// </summary>
    public static event Action ShowRateApp
    {
        add
        {
            s_showRateApp += value;
            if (s_pending)
            {
                s_pending = false;
                value();
            }
        }
        remove
        {
            s_showRateApp -= value;
        }
    }

    public void RequestRateApp()
    {
        if (SaveDataManager.GetBool(KEY_REVIEWED, false) || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        int skips = SaveDataManager.GetInt(KEY_SKIPS, 0);
        if (skips > 0)
        {
            SaveDataManager.SetInt(KEY_SKIPS, skips - 1);
        }
        else if (s_showRateApp != null)
        {
            s_showRateApp();
        }
        else
        {
            s_pending = true;
        }
    }

    public void GoToRateUsPage()
    {
        Application.OpenURL(STORE_URL);
        SetAppReviewed();
    }

    public void SetAppRatedPositiveNotNow()
    {
        SaveDataManager.SetInt(KEY_SKIPS, NOT_NOW_SKIPS);
    }

    public void SetAppReviewed()
    {
        SaveDataManager.SetBool(KEY_REVIEWED, true);
    }
}
