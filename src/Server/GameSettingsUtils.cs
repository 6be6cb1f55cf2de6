using Core.Utils;
using Kanga.Market;
using SpillzServerObjects;

/// <summary>
/// Settings rules that depend on the player: what the no-ads purchase gives for free, and the time
/// of the last challenge interstitial.
/// </summary>
public static class GameSettingsUtils
{
    /// <summary>
    /// Save data key of the last challenge interstitial's time, epoch milliseconds as a string.
    /// </summary>
    public const string KEY_INTERSTITIAL_TIME_CHALLENGES = "interstitial_time_challenges";

    private static bool HasNoAds()
    {
        return MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds();
    }

    private static SpillzGameSettings Settings
    {
        get { return SpillzGameSettingsManager.Instance.GetGameSettings(); }
    }

    public static bool ShouldGiveFreeSpout()
    {
        return Settings.noAdsGivesFreeSpout && HasNoAds();
    }

    public static bool ShouldGiveFreeContinue()
    {
        return Settings.noAdsGivesFreeContinue && HasNoAds();
    }

    public static bool ShouldGiveFreeBonusSpin()
    {
        return Settings.noAdsGivesFreeBonusSpin && HasNoAds();
    }

    public static void SetInterstialTimeChallenges(long time)
    {
        SaveDataManager.SetString(KEY_INTERSTITIAL_TIME_CHALLENGES, time.ToString());
    }
}
