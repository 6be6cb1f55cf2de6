using System;
using System.Collections;
using Core.Events;
using Core.Utils;
using Kanga.Market;
using SpillzServerObjects;
using UnityEngine;

namespace Core.Ads
{
    /// <summary>
    /// Rewarded videos the player asks for, interstitials at the locations the settings allow,
    /// and the banner, all through the ad network. Times are epoch milliseconds; the settings'
    /// delays and cool-downs are seconds. An ad plays until the next frame, between
    /// AdEvents.AdStartedShow and AdEvents.AdShown.
    /// </summary>
    public class AdsManager : MonoSingleton<AdsManager>
    {
        public enum VideoResult
        {
            Finished,
            Skipped,
            Failed
        }

        // Kept by GameplayScreen: interstitials ever viewed, and plays of each mode since the
        // last interstitial.
        private const string KEY_INTERSTITIALS_VIEWED = "number_of_interstitials_viewed";
        private const string KEY_GAMES_SINCE_INTERSTITIAL = "games_since_last_interstitial";
        private const string KEY_CHALLENGES_SINCE_INTERSTITIAL = "challenges_since_last_interstitial";
        private const long MILLIS_PER_SECOND = 1000;

        private long m_sessionStartTime;
        private long m_lastInterstitialTime;
        private long m_lastRewardedTime;
        private bool m_adsAvailable;
        private bool m_adShowing = false;

        protected override void Init()
        {
            m_sessionStartTime = Date.GetEpochTimeMills();
            m_adsAvailable = AreAdsAvailable();
        }

        /// <summary>
        /// Announces each change of whether ads can be shown (network and no-ads purchase).
        /// </summary>
        private void Update()
        {
            bool available = AreAdsAvailable();
            if (available != m_adsAvailable)
            {
                m_adsAvailable = available;
                AdEvents.SendAdsAvailability(available);
            }
        }

        public bool CanShowUserRequestedAd(string location)
        {
            return !m_adShowing && AdNetwork.IsAvailable();
        }

        /// <summary>
        /// Shows a rewarded video; callback gets Finished when it was watched to the end.
        /// </summary>
        public void ShowUserRequestedAd(Action<VideoResult> callback, string location)
        {
            if (!CanShowUserRequestedAd(location))
            {
                callback(VideoResult.Failed);
                return;
            }
            StartCoroutine(PlayAd(location, true, watched =>
            {
                m_lastRewardedTime = Date.GetEpochTimeMills();
                callback(watched ? VideoResult.Finished : VideoResult.Skipped);
            }));
        }

        public void LoadInterstitial()
        {
            AdNetwork.LoadInterstitial();
        }

        /// <summary>
        /// Shows an interstitial when the pacing allows one at the location; onFinished runs when
        /// it closes. Returns whether one is shown; when not, onFinished is not called.
        /// </summary>
        public bool TryToShowInterstitial(string location, Action onFinished = null)
        {
            if (!CanShowInterstitial(location))
            {
                return false;
            }
            m_lastInterstitialTime = Date.GetEpochTimeMills();
            StartCoroutine(PlayAd(location, false, watched =>
            {
                if (onFinished != null)
                {
                    onFinished();
                }
            }));
            return true;
        }

        public void EnableBannerAds(bool enable)
        {
            AdNetwork.ShowBanner(enable && AreAdsAvailable());
        }

        private bool AreAdsAvailable()
        {
            return AdNetwork.IsAvailable() && !MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds();
        }

        /// <summary>
        /// Interstitials need ads available, the location allowed by the settings, the session's
        /// start delay passed (a longer one before the first interstitial ever), the cool-downs
        /// after any interstitial and after a rewarded video, and enough plays of the current mode
        /// since the last one; a challenge also needs the minimum time since the last challenge
        /// interstitial, whose time the game saves (GameSettingsUtils).
        /// </summary>
        private bool CanShowInterstitial(string location)
        {
            if (m_adShowing || !AreAdsAvailable() || !IsLocationAllowed(location))
            {
                return false;
            }
            SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
            long now = Date.GetEpochTimeMills();
            bool first = PlayerPrefs.GetInt(KEY_INTERSTITIALS_VIEWED, 0) == 0;
            if (now - m_sessionStartTime < (first ? settings.firstTimeInterstitialStartDelay : settings.interstitialStartDelay) * MILLIS_PER_SECOND
                || now - m_lastInterstitialTime < settings.interstitialGlobalCoolDown * MILLIS_PER_SECOND
                || now - m_lastRewardedTime < settings.rewardAdInterstitialCooldown * MILLIS_PER_SECOND)
            {
                return false;
            }
            if (MonoSingleton<LevelManager>.Instance.IsCurrentLevelEndless())
            {
                return PlayerPrefs.GetInt(KEY_GAMES_SINCE_INTERSTITIAL, 0) >= settings.maxGamesBetweenInterstitials;
            }
            long lastChallengeInterstitial = long.Parse(SaveDataManager.GetString(GameSettingsUtils.KEY_INTERSTITIAL_TIME_CHALLENGES, "0"));
            return PlayerPrefs.GetInt(KEY_CHALLENGES_SINCE_INTERSTITIAL, 0) >= settings.maxChallengesBetweenInterstitials
                && now - lastChallengeInterstitial >= settings.minTimeBetweenInterstitialChallenges * MILLIS_PER_SECOND;
        }

        private bool IsLocationAllowed(string location)
        {
            InterstitialLocation[] locations = SpillzGameSettingsManager.Instance.GetGameSettings().interstitialLocationSettings;
            if (locations != null)
            {
                foreach (InterstitialLocation interstitialLocation in locations)
                {
                    if (interstitialLocation.location == location)
                    {
                        return interstitialLocation.canShow;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The ad starts now and the network shows it on the next frame; onClosed gets whether it
        /// was watched to the end.
        /// </summary>
        private IEnumerator PlayAd(string location, bool rewarded, Action<bool> onClosed)
        {
            m_adShowing = true;
            AdEvents.SendAdStartedShow();
            yield return null;
            if (rewarded)
            {
                AdNetwork.ShowRewardedVideo(location, watched => OnAdClosed(watched, onClosed));
            }
            else
            {
                AdNetwork.ShowInterstitial(location, () => OnAdClosed(true, onClosed));
            }
        }

        private void OnAdClosed(bool watched, Action<bool> onClosed)
        {
            m_adShowing = false;
            AdEvents.SendAdShown();
            onClosed(watched);
        }
    }
}
