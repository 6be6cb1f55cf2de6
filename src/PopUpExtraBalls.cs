using Core.Analytics;
using Core.Ads;
using Core.Audio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using Core.Utils;

///This pop up offers a video for either an extra balls powerup
///or a bumper cup
public class PopUpExtraBalls : SpillzBaseBehaviour
{
    /// <summary>
    /// RANDOM only lasts until TryShowPopUp resolves it to EXTRA_BALLS or HELPER_CUP, so later code
    /// never sees it.
    /// </summary>
    enum PopUpState
    {
        OFF,
        EXTRA_BALLS,
        HELPER_CUP,
        RANDOM,
        NUM
    };

    private const string EXTRA_BALLS_REWARD = "extra_balls";
    private const string HELPER_CUP_REWARD = "helper_cup";

    private const string SELECTED_AUDIO = "buttonClick";

    [SerializeField]
    private List<GameObject> m_extraBallsVisuals;

    [SerializeField]
    private List<GameObject> m_helperCupVisuals;

    [SerializeField]
    private Text m_helperCupButtonText;

    [SerializeField]
    private Text m_extraBallsButtonText;

    [SerializeField]
    private Text m_extraBallsTitle;

    [SerializeField]
    private Text m_helperCupTitle;

    private PopUpState m_popUpState = PopUpState.OFF;
    private System.Action m_onHelperCupPressedCallback = null;
    private System.Action m_onExtraBallsPressedCallback = null;

    private bool m_watchedVideo = false;

    protected override void Start()
    {
        base.Start();
    }

    // We show the pop up if we are on the first attempt or if it's due
    bool TryShowBasedOnLevelPlays(int levelIndex)
    {
        //level is number of plays
        int levelPlayed = SaveDataManager.GetInt("extra_balls_level_played_", levelIndex.ToString());

        // The play count is stored per level index and compared against server settings fetched on
        // each call.
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        SpillzServerObjects.SpillzGameSettings.PopUpExtraBallsSettings extraBallsSettings = settings.popUpExtraBallsSettings;

        // Check to see if this is the attempt the pop up first shows on
        if (levelPlayed == extraBallsSettings.attemptsBeforePopUpShows)
        {
            // The first offer comes on exactly the play that equals attemptsBeforePopUpShows.
            return true;
        }
        // How far back from first attempt are we?
        if (levelPlayed - extraBallsSettings.attemptsBeforePopUpShows > 0
            && (levelPlayed - extraBallsSettings.attemptsBeforePopUpShows) % extraBallsSettings.showAfterEveryXAttempts == 0)
        {
            // Repeats need showAfterEveryXAttempts to be non-zero, or the modulo throws once the
            // first clause holds. With attempts 2 and every 3, the pop up shows on plays 2, 5, 8,
            // 11.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true only when the pop up is actually shown. The callbacks are stored before the
    /// later checks, so a refused show still replaces the previous ones.
    /// </summary>
    public bool TryShowPopUp(int levelIndex,System.Action onHelperCupPressed, System.Action onExtraBallsPressed)
    {
        if(!TryShowBasedOnLevelPlays(levelIndex))
        {
            return false;
        }

        m_onHelperCupPressedCallback = onHelperCupPressed;
        m_onExtraBallsPressedCallback = onExtraBallsPressed;
        m_watchedVideo = false;

        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        SpillzServerObjects.SpillzGameSettings.PopUpExtraBallsSettings extraBallsSettings = settings.popUpExtraBallsSettings;

        bool extraBalls = extraBallsSettings.extraBalls;
        bool helperCup = extraBallsSettings.helperCup;

        // With both offers disabled the object's active state is left as it was.
        if (!helperCup && !extraBalls)
        {
            m_popUpState = PopUpState.OFF;
            return false;
        }

        // If they are both on, pick at random
        if (helperCup && !extraBalls)
        {
            m_popUpState = PopUpState.HELPER_CUP;
        }
        else if (!helperCup && extraBalls)
        {
            m_popUpState = PopUpState.EXTRA_BALLS;
        }
        else
        {
            m_popUpState = PopUpState.RANDOM;
        }

        // Random.value lies in [0, 1], so each offer gets about half the shows.
        if (m_popUpState == PopUpState.RANDOM)
        {
            float value = Random.value;

            if (value < 0.5f)
            {
                m_popUpState = PopUpState.EXTRA_BALLS;
            }
            else
            {
                m_popUpState = PopUpState.HELPER_CUP;
            }
        }

        // Only the chosen offer's ad is checked. If it is unavailable, the pop up hides rather
        // than falling back to the other offer.
        bool isNetworkAvailable = Application.internetReachability != NetworkReachability.NotReachable;

        // Next we check if rewarded ads are available
        bool canShowAd = false;

        if (m_popUpState == PopUpState.HELPER_CUP)
            canShowAd = AdsManager.Instance.CanShowUserRequestedAd(HELPER_CUP_REWARD);
        else
            canShowAd = AdsManager.Instance.CanShowUserRequestedAd(EXTRA_BALLS_REWARD);

        if (!isNetworkAvailable || !canShowAd)
        {
            gameObject.SetActive(false);
            return false;
        }

        // Set the visual state of the popup
        SetVisualState();
        return true;
    }

    /// <summary>
    /// OFF and any unlisted state hide the pop up instead of showing an empty panel.
    /// </summary>
    void SetVisualState()
    {
        switch(m_popUpState)
        {
            case PopUpState.EXTRA_BALLS:
                ExtraBallsSetUp(); 
            break;
            case PopUpState.HELPER_CUP:
                HelperCupSetUp();
            break;
            case PopUpState.OFF:
            default:
                gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// Both visual sets are toggled because the same pop up can be reused for either offer.
    /// </summary>
    void ExtraBallsSetUp()
    {
        foreach (GameObject obj in m_extraBallsVisuals)
        {
            obj.SetActive(true);
        }

        foreach (GameObject obj in m_helperCupVisuals)
        {
            obj.SetActive(false);
        }

        gameObject.SetActive(true);
        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // The localised text is a format string, and its placeholder takes the spout ball count.
        m_extraBallsButtonText.text = string.Format(TextManager.Get("Powerup.StartWithMoreBalls"), gameSettings.numBallsInChallengeSpout);
        m_extraBallsTitle.text = TextManager.Get("ExtraBallsPopUp.ExtraBalls");
    }

    void HelperCupSetUp()
    {
        foreach (GameObject obj in m_extraBallsVisuals)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in m_helperCupVisuals)
        {
            obj.SetActive(true);
        }

        gameObject.SetActive(true);
        m_helperCupButtonText.text = TextManager.Get("ExtraBallsPopUp.BumperCupButton");
        m_helperCupTitle.text = TextManager.Get("ExtraBallsPopUp.BumperCup");
    }

    public void OnHelperCupPressed()
    {
        AudioManager.Instance.PlayOneShot(SELECTED_AUDIO, (int)GameAudioGroups.UI);

        bool isNetworkAvailable = Application.internetReachability != NetworkReachability.NotReachable;

        if (isNetworkAvailable)
        {
            // The reward is chosen from m_popUpState in HandleAdFinished, not from which button
            // started the ad.
            AdsManager.Instance.ShowUserRequestedAd(OnAdFinished, HELPER_CUP_REWARD);
        }
        else
        {
            ShowNoConnection();
        }
    }

    public void OnExtraBallPressed()
    {
        bool isNetworkAvailable = Application.internetReachability != NetworkReachability.NotReachable;

        if (isNetworkAvailable)
        {
            // Show the video ad
            AdsManager.Instance.ShowUserRequestedAd(OnAdFinished, EXTRA_BALLS_REWARD);
        }
        else
        {
            ShowNoConnection();
        }
    }

    private void ShowNoConnection()
    {
        GameplayEvents.SendShowNoConnection(true);
    }

    /// <summary>
    /// Any result other than Finished returns early, so the pop up stays open and no reward is
    /// given.
    /// </summary>
    private void OnAdFinished(AdsManager.VideoResult result)
    {
        if(result != AdsManager.VideoResult.Finished)
        {
            return;
        }

        HandleAdFinished();
    }

    private void HandleAdFinished()
    {
        // This is set before Close so the analytics event sent from Close reports "watch_vid".
        m_watchedVideo = true;
        switch (m_popUpState)
        {
            case PopUpState.EXTRA_BALLS:
                if(m_onExtraBallsPressedCallback != null)
                {
                    m_onExtraBallsPressedCallback();
                }
            break;
            case PopUpState.HELPER_CUP:
                if (m_onHelperCupPressedCallback != null)
                {
                    m_onHelperCupPressedCallback();
                }
            break;
        }

        // Close it
        Close();
    }

    public void NoThanks()
    {
        // Close it
        Close();
    }

    /// <summary>
    /// In the OFF state no analytic is sent.
    /// </summary>
    void SendAnalytics()
    {
        switch (m_popUpState)
        {
            case PopUpState.EXTRA_BALLS:
                SendExtraBallsAnalytic();
                break;
            case PopUpState.HELPER_CUP:
                SendHelperCupAnalytic();
                break;
        }
    }

    void SendHelperCupAnalytic()
    {
        Dispatcher.Param[] analyticParams = new Dispatcher.Param[1];
        string choice = m_watchedVideo ? "watch_vid" : "no_thanks";

        analyticParams[0] = new Dispatcher.Param
        {
            name = "choice",
            value = choice
        };

        Dispatcher.SendEvent("helper_cup_popup", analyticParams);
    }

    void SendExtraBallsAnalytic()
    {
        Dispatcher.Param[] analyticParams = new Dispatcher.Param[1];
        string choice = m_watchedVideo ? "watch_vid" : "no_thanks";

        analyticParams[0] = new Dispatcher.Param
        {
            name = "choice",
            value = choice
        };

        Dispatcher.SendEvent("extra_balls_offered_popup", analyticParams);
    }

    void Close()
    {
        // Analytics go first, while m_popUpState still says which offer was shown.
        SendAnalytics();

        GameplayEvents.SendShapeInteractionEvent(true);
        gameObject.SetActive(false);
    }
}
