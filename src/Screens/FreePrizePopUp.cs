using Core.Ads;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge map's free prize popup. Claiming plays the free prize video; watched to the end,
/// it gives the XP that takes the player to the next XP level, which unlocks the next item. Claimed
/// or closed, the count of levels towards the next free prize starts again and the popup hides.
/// </summary>
public class FreePrizePopUp : BaseBehaviour
{
    private const string FREE_PRIZE_REWARD_AD = "free_prize_reward_ad";
    private const string KEY_LEVELS_SINCE_FREE_PRIZE = "number_of_levels_since_free_prize_shown";

    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text m_message = null;
    [SerializeField]
    private Text m_claimText = null;
    [SerializeField]
    private Text m_closeText = null;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_title.text = TextManager.Get("FreePrize.Title");
        m_message.text = TextManager.Get("FreePrize.Message");
        m_claimText.text = TextManager.Get("FreePrize.Claim");
        m_closeText.text = TextManager.Get("FreePrize.Close");
    }

    /// <summary>
    /// A video not watched to the end (offline, none available, skipped) gives nothing and the
    /// popup stays.
    /// </summary>
    public void OnClaimPressed()
    {
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
        {
            if (result == AdsManager.VideoResult.Finished)
            {
                XPManager xpManager = MonoSingleton<XPManager>.Instance;
                xpManager.GiveXP(xpManager.GetXPToNextLevel());
                Hide();
            }
        }, FREE_PRIZE_REWARD_AD);
    }

    public void OnClosePressed()
    {
        Hide();
    }

    void Hide()
    {
        SaveDataManager.SetInt(KEY_LEVELS_SINCE_FREE_PRIZE, 0);
        gameObject.SetActive(false);
    }
}
