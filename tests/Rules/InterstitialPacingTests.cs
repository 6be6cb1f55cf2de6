/*
 * Each test writes the pacing settings through Settings, sets the game mode and the play counters
 * in PlayerPrefs, and asks AdsManager for an interstitial at a location. A granted request runs
 * its callback only on the next EngineHost.Step. An interstitial or rewarded video shown earlier
 * in a test counts for the cool-downs checked after it, so the order of the requests matters.
 */
using Core.Ads;
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using Xunit;

/// <summary>
/// AdsManager.TryToShowInterstitial: an interstitial needs its location allowed, the session start
/// delay and the cool-downs passed, and enough plays of the mode since the last one.
/// </summary>
public class InterstitialPacingTests : RulesTest
{
    const string LOCATION = "interstitial_pause_quit";

    /// <summary>
    /// Only LOCATION may show; interstitial_game_over_retry is listed with canShow false. Endless
    /// needs 3 games between interstitials and challenges need 2. Each test sets one of the five
    /// timing arguments to 3600 and the rest to 0 to test that rule alone.
    /// </summary>
    static void Settings(int firstDelay, int startDelay, int globalCoolDown, int rewardCoolDown, int minChallengeTime)
    {
        ApplySettings("{ \"interstitialLocationSettings\": [ { \"location\": \"" + LOCATION + "\", \"canShow\": true },"
            + " { \"location\": \"interstitial_game_over_retry\", \"canShow\": false } ],"
            + " \"maxGamesBetweenInterstitials\": 3, \"maxChallengesBetweenInterstitials\": 2,"
            + " \"firstTimeInterstitialStartDelay\": " + firstDelay + ", \"interstitialStartDelay\": " + startDelay + ","
            + " \"interstitialGlobalCoolDown\": " + globalCoolDown + ", \"rewardAdInterstitialCooldown\": " + rewardCoolDown + ","
            + " \"minTimeBetweenInterstitialChallenges\": " + minChallengeTime + " }");
    }

    [Fact]
    public void PlaysOfTheModeAndTheLocationDecide()
    {
        Settings(0, 0, 0, 0, 3600);
        AdsManager ads = AdsManager.Instance;
        LevelManager.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);

        // Two endless games are one short of the 3 needed. With 3 games, a location that forbids
        // showing and one absent from the settings are both refused.
        PlayerPrefs.SetInt("games_since_last_interstitial", 2);
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        PlayerPrefs.SetInt("games_since_last_interstitial", 3);
        Assert.False(ads.TryToShowInterstitial("interstitial_game_over_retry"));
        Assert.False(ads.TryToShowInterstitial("interstitial_unlisted"));
        bool finished = false;
        // The callback has not run when the request returns; it runs on the next step.
        Assert.True(ads.TryToShowInterstitial(LOCATION, () => finished = true));
        Assert.False(finished);
        EngineHost.Step();
        Assert.True(finished);

        // Challenges count their own plays, and wait the minimum time since the last challenge one.
        LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
        PlayerPrefs.SetInt("challenges_since_last_interstitial", 1);
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        PlayerPrefs.SetInt("challenges_since_last_interstitial", 2);
        // With 2 challenge plays, a last challenge interstitial 3590 s ago is inside the 3600 s
        // minimum and is refused; one 3601 s ago is past it and is granted.
        GameSettingsUtils.SetInterstialTimeChallenges(Date.GetEpochTimeMills() - 3590 * 1000L);
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        GameSettingsUtils.SetInterstialTimeChallenges(Date.GetEpochTimeMills() - 3601 * 1000L);
        Assert.True(ads.TryToShowInterstitial(LOCATION));
    }

    [Fact]
    public void StartDelayAndCoolDownsHoldInterstitialsBack()
    {
        LevelManager.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);
        PlayerPrefs.SetInt("games_since_last_interstitial", 3);
        AdsManager ads = AdsManager.Instance;

        // The first interstitial ever waits the longer first-time delay into the session.
        Settings(3600, 0, 0, 0, 0);
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        PlayerPrefs.SetInt("number_of_interstitials_viewed", 1);
        Assert.True(ads.TryToShowInterstitial(LOCATION));
        EngineHost.Step();

        // A 3600 s start delay now refuses, even though an interstitial has been viewed.
        Settings(0, 3600, 0, 0, 0);
        Assert.False(ads.TryToShowInterstitial(LOCATION));

        // After an interstitial, the global cool-down.
        Settings(0, 0, 3600, 0, 0);
        Assert.False(ads.TryToShowInterstitial(LOCATION));

        // After a rewarded video, its own cool-down.
        Settings(0, 0, 0, 3600, 0);
        Assert.True(ads.TryToShowInterstitial(LOCATION));
        EngineHost.Step();
        ads.ShowUserRequestedAd(result => { }, "extra_balls");
        EngineHost.Step();
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        Settings(0, 0, 0, 0, 0);
        Assert.True(ads.TryToShowInterstitial(LOCATION));
    }

    [Fact]
    public void NoInterstitialWithoutAds()
    {
        Settings(0, 0, 0, 0, 0);
        LevelManager.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);
        PlayerPrefs.SetInt("games_since_last_interstitial", 3);
        AdsManager ads = AdsManager.Instance;

        // Each blocker is tried alone with every pacing rule met: first a no-ads purchase, then no
        // internet.
        ProductManager.Instance.SetNoAdsPurchasedForTest(true);
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        ProductManager.Instance.SetNoAdsPurchasedForTest(false);
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        Assert.False(ads.TryToShowInterstitial(LOCATION));
        EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(ads.TryToShowInterstitial(LOCATION));
        // A second request straight after the granted one, with no step in between, is refused.
        Assert.False(ads.TryToShowInterstitial(LOCATION));
    }
}
