using Core.Ads;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stars of a finished challenge. The stars come from the balls left in the cup against the
/// level's three requirements; they are shown one after another (each star's StarAnimation reports
/// its end), and the double XP offer follows the last one.
/// </summary>
public class StarsWidget : BaseBehaviour
{
    private const int NUM_STARS = 3;
    private const int PERCENT = 100;
    private const string REWARD_DOUBLE_XP = "ChallengeRewardDoubleXP";
    private const string SFX_STAR = "star";

    [SerializeField]
    private GameObject[] m_stars = null;
    [SerializeField]
    private GameObject m_doubleXPButton = null;
    [SerializeField]
    private Text m_xpText = null;

    private Level m_level;
    private int m_numBalls;
    private int m_starsAwarded;
    private int m_xpToGive;

    public void Configure(Level level)
    {
        m_level = level;
        m_starsAwarded = 0;
        m_xpToGive = 0;
        for (int i = 0; i < m_stars.Length; i++)
        {
            m_stars[i].SetActive(false);
        }
        m_doubleXPButton.SetActive(false);
        m_xpText.text = string.Empty;
    }

    /// <summary>
    /// Awards the stars and the XP (balls divided by the XP modifier, only with a star) and starts
    /// showing the stars.
    /// </summary>
    public void SetNumStars(int numBalls)
    {
        // A retry skips the camera pan that configures the widget, so the last result goes here.
        Configure(m_level);
        m_numBalls = numBalls;
        m_starsAwarded = 0;
        for (int i = 0; i < NUM_STARS; i++)
        {
            if (numBalls >= m_level.GetStarRequirement(i))
            {
                m_starsAwarded++;
            }
        }

        KangaObjects.GameSettings.XPSystemSettings xpSettings = SpillzGameSettingsManager.Instance.GetGameSettings().xpSystemSettings;
        float xpModifier = Mathf.Approximately(xpSettings.xpModifier, 0.0f) ? 1.0f : xpSettings.xpModifier;
        m_xpToGive = (xpSettings.xpSystemOn && m_starsAwarded > 0) ? (int)(numBalls / xpModifier) : 0;
        GiveXP();

        if (m_starsAwarded > 0)
        {
            m_stars[0].SetActive(true);
        }
    }

    public void OnStarFinished(int starId)
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_STAR, CHANNEL.UI);
        if (starId + 1 < m_starsAwarded)
        {
            m_stars[starId + 1].SetActive(true);
        }
        else
        {
            ShowDoubleXPButton();
        }
    }

    public int GetStarsAwarded()
    {
        return m_starsAwarded;
    }

    public int GetNumBalls()
    {
        return m_numBalls;
    }

    public int GetXPToGive()
    {
        return m_xpToGive;
    }

    public void HideDoubleXPButton()
    {
        m_doubleXPButton.SetActive(false);
    }

    /// <summary>
    /// The ad gives the same XP a second time.
    /// </summary>
    public void OnDoubleXPPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }

        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
        {
            if (result == AdsManager.VideoResult.Finished)
            {
                GiveXP();
            }
            HideDoubleXPButton();
        }, REWARD_DOUBLE_XP);
    }

    void GiveXP()
    {
        if (m_xpToGive > 0)
        {
            MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
            m_xpText.text = string.Format(TextManager.Get("XPBar.Gained"), m_xpToGive);
        }
    }

    /// <summary>
    /// Offered by the same rule as the endless one: XP to double, below the level cap, online, an
    /// ad ready and the settings' show percentage.
    /// </summary>
    void ShowDoubleXPButton()
    {
        KangaObjects.GameSettings.XPSystemSettings xpSettings = SpillzGameSettingsManager.Instance.GetGameSettings().xpSystemSettings;
        bool show = m_xpToGive > 0
            && !MonoSingleton<XPManager>.Instance.HasUserHitLevelCap()
            && Application.internetReachability != NetworkReachability.NotReachable
            && MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(REWARD_DOUBLE_XP)
            && Random.Range(1, PERCENT) <= xpSettings.xpDoubleButtonShowPercentage;
        m_doubleXPButton.SetActive(show);
    }
}
