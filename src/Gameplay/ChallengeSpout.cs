using Core.Ads;
using Core.Analytics;
using Core.Utils;
using Kanga.Market;
using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// The central spout of a challenge. After numFailsForChallengeSpout fails on a level, and at most
/// once every challengesBetweenSpouts challenges, it comes down above the cup with a video button
/// that pours numBallsInChallengeSpout extra balls. The extra balls popup pours through it too.
/// </summary>
public class ChallengeSpout : CentralSpout
{
    // Shared PlayerPrefs key with EndlessCentralSpout: challenges started since the spout was
    // last offered.
    private const string CHALLENGES_AFTER_SPOUT_SHOWN = "challenges_after_spout_shown";
    private const string LEVEL_FAILS_KEY = "level_fails_";
    private const string AD_LOCATION = "ChallengeSpout";
    private const float CHALLENGE_SPOUT_OFFSET = 8.0f;

    private Transform m_cupContainer;

    /// <summary>
    /// A retry is the same challenge again, so it does not count towards challengesBetweenSpouts.
    /// </summary>
    public void Configure(SpillzGameSettings settings, Transform cupContainer, BallSpawner spawner, bool isRetry)
    {
        Configure(settings, spawner);

        m_cupContainer = cupContainer;
        m_isDisplaying = false;
        m_wasDisplaying = false;
        m_ballsTaken = false;

        int challengesSinceSpout = PlayerPrefs.GetInt(CHALLENGES_AFTER_SPOUT_SHOWN, settings.challengesBetweenSpouts);
        if (!isRetry)
        {
            challengesSinceSpout++;
            PlayerPrefs.SetInt(CHALLENGES_AFTER_SPOUT_SHOWN, challengesSinceSpout);
        }

        string level = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex().ToString();
        int fails = SaveDataManager.GetInt(LEVEL_FAILS_KEY, level, 0);

        if (fails >= settings.numFailsForChallengeSpout && challengesSinceSpout >= settings.challengesBetweenSpouts
            && (IsFree() || AdsManager.Instance.CanShowUserRequestedAd(AD_LOCATION)))
        {
            PlayerPrefs.SetInt(CHALLENGES_AFTER_SPOUT_SHOWN, 0);
            m_wasDisplaying = true;
            Display();
            m_videoButton.SetActive(true);
        }
    }

    /// <summary>
    /// The video button. Offline shows the no-connection popup; a no-ads purchase can make the
    /// balls free; otherwise they come only for a finished video.
    /// </summary>
    public void OnSpoutPressed(int stars)
    {
        if (!m_isDisplaying || m_ballsTaken)
        {
            return;
        }

        Dispatcher.SendEvent("challenge_spout_pressed", new Dispatcher.Param[] { new Dispatcher.Param("stars", stars) });

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
        }
        else if (IsFree())
        {
            PourExtraBalls();
        }
        else
        {
            AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
            {
                if (result == AdsManager.VideoResult.Finished && !m_ballsTaken)
                {
                    PourExtraBalls();
                }
            }, AD_LOCATION);
        }
    }

    /// <summary>
    /// The popup has already shown its video, so the balls pour at once.
    /// </summary>
    public void OnExtraBallsPopUpPressed()
    {
        if (m_ballSpawner == null || m_ballsTaken)
        {
            return;
        }

        if (!m_isDisplaying)
        {
            Display();
        }

        PourExtraBalls();
    }

    bool IsFree()
    {
        return m_gameSettings.noAdsGivesFreeChallengeSpout && MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds();
    }

    void Display()
    {
        m_isDisplaying = true;
        transform.position = m_cupContainer.position + Vector3.up * CHALLENGE_SPOUT_OFFSET;
        m_spoutContainer.SetActive(true);
        m_spoutObject.PlayAnimation(ANIM_TOPSPOUTIN);
    }

    /// <summary>
    /// The spout goes back up once the balls have poured.
    /// </summary>
    void PourExtraBalls()
    {
        m_ballsTaken = true;
        m_videoButton.SetActive(false);
        SpoutBalls(m_gameSettings.numBallsInChallengeSpout, m_ballSpawner, Die);
    }
}
