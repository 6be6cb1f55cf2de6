/*
 * Holds build settings as public string constants in one static class: store package identifiers,
 * an app store id, a content host, a share link, an attribution key, ad unit identifiers and
 * per-store app keys. Nothing here reads or chooses among them; callers pick the constant they
 * need.
 */
namespace Core.Utils
{
    /// <summary>
    /// Being const, each value is copied into every referencing assembly at compile time, so an
    /// edit takes effect there only after those assemblies are rebuilt.
    /// </summary>
    public static class EmbededCoreConfig
    {
        public const string IOS_PACKAGE_NAME = "com.ellavio.spillz";
        public const string ITUNES_APP_ID = "<ITUNES_APP_ID>";
        public const string CLOUDFRONT_URL = "cdn.example";
        public const string ANDROID_PACKAGE_NAME = "com.ellavio.spillz";
        public const string NATIVE_SHARE_LINK = "http://gallery.example/";
        public const string APPSFLYER_DEV_KEY = "<APPSFLYER_DEV_KEY>";
        /// <summary>
        /// Ad unit identifiers form LIVE and QA sets, each covering banner, interstitial and reward
        /// formats on Android and iOS.
        /// </summary>
        public const string LIVE_ADMOB_AD_UNIT_BANNER_ANDROID = "<ADMOB_AD_UNIT_BANNER_ANDROID>";
        public const string QA_ADMOB_AD_UNIT_INTERSTITIAL_IOS = "<ADMOB_AD_UNIT_INTERSTITIAL_IOS>";
        public const string QA_ADMOB_AD_UNIT_BANNER_ANDROID = "<ADMOB_AD_UNIT_BANNER_ANDROID>";
        public const string LIVE_ADMOB_AD_UNIT_BANNER_IOS = "<ADMOB_AD_UNIT_BANNER_IOS>";
        public const string LIVE_ADMOB_AD_UNIT_INTERSTITIAL_IOS = "<ADMOB_AD_UNIT_INTERSTITIAL_IOS>";
        public const string QA_ADMOB_AD_UNIT_BANNER_IOS = "<ADMOB_AD_UNIT_BANNER_IOS>";
        public const string LIVE_ADMOB_AD_UNIT_REWARD_ANDROID = "<ADMOB_AD_UNIT_REWARD_ANDROID>";
        public const string SUPERSONIC_APP_KEY_ANDROID = "<SUPERSONIC_APP_KEY_ANDROID>";
        public const string QA_ADMOB_AD_UNIT_REWARD_ANDROID = "<ADMOB_AD_UNIT_REWARD_ANDROID>";
        public const string QA_ADMOB_AD_UNIT_INTERSTITIAL_ANDROID = "<ADMOB_AD_UNIT_INTERSTITIAL_ANDROID>";
        public const string QA_ADMOB_AD_UNIT_REWARD_IOS = "<ADMOB_AD_UNIT_REWARD_IOS>";
        public const string LIVE_ADMOB_AD_UNIT_REWARD_IOS = "<ADMOB_AD_UNIT_REWARD_IOS>";
        public const string SUPERSONIC_APP_KEY_AMAZON = "";
        public const string LIVE_ADMOB_AD_UNIT_INTERSTITIAL_ANDROID = "<ADMOB_AD_UNIT_INTERSTITIAL_ANDROID>";
        public const string SUPERSONIC_APP_KEY_IOS = "<SUPERSONIC_APP_KEY_IOS>";
    }
}
