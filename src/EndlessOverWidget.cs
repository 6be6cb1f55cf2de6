using Core.Ads;
using Core.Analytics;
using Core.Events;
using Core.Utils;
using Core.XP;
using Kanga;
using KangaObjects;
using UnityEngine;
using UnityEngine.UI;

//EndlessOverWidget controls the animation of the score, xp and button when the player loss in endless mode.

public class EndlessOverWidget : BaseBehaviour
{
    /// <summary>
    /// The ad reward grants the base XP a second time, so the total is twice the base award.
    /// </summary>
    private const float XP_DOUBLE_REWARD = 2.0f;
    private const string ANIM_DOUBLE_XP = "XPDoublerRollOverLoop";

    private const string REWARD_DOUBLE_XP = "EndlessRewardDoubleXP";

    private const int PERCENT = 100;

    [SerializeField] private GameObject m_doubleXPButton = null;

    [SerializeField] private Text m_score = null;
    [SerializeField] private Text m_bestScore = null;

    private int m_xpToGive = 0;
    private float m_xpMultiplier;
    //Passed in from EndlessGameplayer and called back when a certain stage of the animation is reached
    private System.Action m_shareMomentCallback = null;
    private bool m_hasStartedAnimating = false;
    private bool m_hasGivenXP = false;

    //Function passed the score and best score the player has earned, plays the UI animation
    public void Configure(int score, int bestScore)
    {
        GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpsSettings = gameSettings.xpSystemSettings;
        m_xpMultiplier = XP_DOUBLE_REWARD;
        // Hides the doubler up front when XP is off, the player is at the level cap or offline.
        // AnimEventGiveXP decides the button's final state.
        if ((xpsSettings.xpSystemOn == false)
            || MonoSingleton<XPManager>.Instance.HasUserHitLevelCap()
            || Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_doubleXPButton.SetActive(false);
        }

        m_score.text = score.ToString();
        m_bestScore.text = bestScore.ToString();

        float xpModifier = xpsSettings.xpModifier;

        if (Mathf.Approximately(xpModifier, 0.0f))
        {//Check if xp modifier is 0 and if set it to 1
            xpModifier = 1.0f;
        }

        // The result is truncated toward zero. For example, score 45 with modifier 2 gives 22 XP.
        // A zero modifier is treated as 1 so this never divides by zero.
        m_xpToGive = (int)(score / xpModifier);

        // The events are cumulative and the thresholds are strict. Score 20 sends only the first
        // event; score 50 sends the _20, _40 and _80 events.
        Dispatcher.SendAdEvent("game_over_score_range_20");
        if(score > 20)
        {
            Dispatcher.SendAdEvent("game_over_score_range_40");
        }
        if (score > 40)
        {
            Dispatcher.SendAdEvent("game_over_score_range_80");
        }

        if (score > 80)
        {
            Dispatcher.SendAdEvent("game_over_score_range_150");
        }

        if (score > 150)
        {
            Dispatcher.SendAdEvent("game_over_score_range_max");
        }
        // Clears the once-only flags so the widget can be configured again for the next game over.
        m_hasStartedAnimating = false;
        m_hasGivenXP = false;
    }

    //Called by ScoreAnimationHelper exposes the score to give to the player.
    public int GetXPToGive()
    {
        return m_xpToGive;
    }

    //Called by ScoreAnimationHelper resets the score to give to the player.
    public void ResetXPToGive()
    {
        m_xpToGive = 0;
    }

    //Can skip is called when the player tops the starting animation of the panel sliding. This will give the player their xp and set the alpha of the items to full visibility.
    public bool CanSkip()
    {
        GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpsSettings = gameSettings.xpSystemSettings;

        // With XP on, skipping is allowed only after AnimEventGiveXP has run. With XP off, it is
        // always allowed.
        if(xpsSettings.xpSystemOn == true)
        {
            return m_hasStartedAnimating;
        }

        return true;
    }

    public void InterruptAnim()
    {
        AnimEventGiveXP();
    }

     //Registered on the Score animation "ScoreUpdate" to add the xp the player has gained.
    public void AnimEventGiveXP()
    {
        // Awards XP once only, whether the animation event or InterruptAnim arrives first.
        if(m_hasGivenXP == false)
        {
            m_hasGivenXP = true;
            m_hasStartedAnimating = true;
            GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
            GameSettings.XPSystemSettings xpsSettings = gameSettings.xpSystemSettings;

            if (xpsSettings.xpSystemOn == true && MonoSingleton<XPManager>.Instance.HasUserHitLevelCap() == false)
            {
                // Computed before the zero check, for example 7 XP gives 14. Odd results round up.
                int xpToGiveifDoubled = Mathf.CeilToInt(m_xpToGive * XP_DOUBLE_REWARD);
                // With no XP to award, the button is left as Configure set it and no level-up
                // event is sent.
                if (m_xpToGive <= 0)
                {
                    return;
                }
                // Both checks run before GiveXP, so they compare against the player's XP before
                // this award.
                bool levelUpIfNotDoubled = MonoSingleton<XPManager>.Instance.WillLevelUp(m_xpToGive);
                bool levelUpIfDoubled = MonoSingleton<XPManager>.Instance.WillLevelUp(xpToGiveifDoubled);

                MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
                // Offline or no ad available: the button stays hidden even if doubling would level
                // the player up.
                if ((Application.internetReachability == NetworkReachability.NotReachable) ||
                    (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(REWARD_DOUBLE_XP) == false))
                {
                    m_doubleXPButton.SetActive(false);
                }
                else if(levelUpIfNotDoubled == true)
                {
                    //Dont show button since you will level up anyway
                    m_doubleXPButton.SetActive(false);
                    XPSystemEvents.SendDoubleXPLevelUp(false); // There is a levelup. There will be packages.
                }
                else
                {
                    // A random roll decides whether the button appears, so the same game over can
                    // show it or not.
                    bool show = CanShowDoubleXPButton();
                    m_doubleXPButton.SetActive(show);

                    SendDoubleXPAnalytics();
                    if(levelUpIfDoubled == true)
                    {
                        if(show == true)
                        {
                            //Play flashing jazz since you can level up by pressing the button
                            Animator animator = m_doubleXPButton.GetComponent<Animator>();
                            animator.Play(ANIM_DOUBLE_XP);
                            XPSystemEvents.SendDoubleXPLevelUp(true); // doubling the multiplier will level you up. There will be a package button shown
                        }
                    }
                    else
                    {
                        XPSystemEvents.SendDoubleXPLevelUp(false); // doubling the multiplier will not level you up. There won't be a package button shown
                    }
                }
            }
        }
    }

    //Check the game settings if your random number is less than the max chance.
    public bool CanShowDoubleXPButton()
    {
        GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpsSettings = gameSettings.xpSystemSettings;
        // The integer max is exclusive, so roll is 1 to 99. A percentage of 0 never shows the
        // button; 99 or more always does.
        int roll = Random.Range(1, PERCENT);
        if (roll <= xpsSettings.xpDoubleButtonShowPercentage)
        {
            return true;
        }

        return false;
    }

    //Double XP analytics
    private void SendDoubleXPAnalytics()
    {
        Dispatcher.SendEvent("double_xp_displayed");
    }

    private void SendDoubleXPPressedAnalytics()
    {
        Dispatcher.SendEvent("double_xp_accepted");
    }

    //Called when the Xp button is pressed, will try to offer an optional video ad. If one fails to warn the player they wont
    //receive double xp. This should be unpossible with the current game configuration. But may be changed with SB.
    public void OnDoubleXPPressed()
    {
        // Offline presses show the no-connection prompt, send no analytics and leave the button
        // visible.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }

        SendDoubleXPPressedAnalytics();
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(OnAdFinished, REWARD_DOUBLE_XP);
    }

    //Hide the double xp button
    public void HideDoubleXPButton()
    {
        m_doubleXPButton.SetActive(false);
    }

    //If an ad has been watched then give the Xp again, this causes a level up.
    private void OnAdFinished(AdsManager.VideoResult result)
    {
        // Only a finished video grants XP. Any other result still hides the button below.
        if (result == AdsManager.VideoResult.Finished)
        {
            //re-give the xp.
            if (m_xpToGive > 0)
            {
                MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
            }
        }
        m_doubleXPButton.SetActive(false);
    }

    //Registered on the Score animation "ShareMoment" to trigger the share moment event
    public void AnimEventShareMoment()
    {
        // With no callback registered, the share moment does nothing. Passing nothing to
        // SetShareMomentCallback clears it.
        if (m_shareMomentCallback != null)
        {
            m_shareMomentCallback(); // Register to this callback when you want something to happen at a certain point in the animation
        }
    }

    //Called by ResultsScreen provides the share moment callback.
    public void SetShareMomentCallback(System.Action callback = null)
    {
        m_shareMomentCallback = callback; 
    }
}
