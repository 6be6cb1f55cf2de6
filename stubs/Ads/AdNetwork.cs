using System;
using UnityEngine;

// Stand-in for the ad network SDK (rewarded videos, interstitials, banners): there is no ad
// network here, so ads are available while the device reports a network, an ad is shown at once
// and always plays to the end, and every request is written to the log.
public static class AdNetwork
{
    public static bool IsAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void LoadInterstitial()
    {
        EngineHost.Log("[Ads] interstitial loaded");
    }

    /// <summary>
    /// onClosed gets whether the video was watched to the end.
    /// </summary>
    public static void ShowRewardedVideo(string placement, Action<bool> onClosed)
    {
        EngineHost.Log("[Ads] rewarded video shown: " + placement);
        onClosed(true);
    }

    public static void ShowInterstitial(string placement, Action onClosed)
    {
        EngineHost.Log("[Ads] interstitial shown: " + placement);
        onClosed();
    }

    public static void ShowBanner(bool show)
    {
        EngineHost.Log("[Ads] banner " + (show ? "shown" : "hidden"));
    }
}
