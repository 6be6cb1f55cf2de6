using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end panel of the daily challenge: time, balls, today's rank and the best rank, with the
/// rank history popup.
/// </summary>
public class DailyChallengeEnd : BaseBehaviour
{
    [SerializeField]
    private Text m_time = null;
    [SerializeField]
    private Text m_balls = null;
    [SerializeField]
    private Text m_rank = null;
    [SerializeField]
    private Text m_bestRank = null;

    private GameplayScreen m_screen;

    public void Configure(float time, int balls, GameplayScreen screen)
    {
        m_screen = screen;
        DailyChallenges dailyChallenges = MonoSingleton<DailyChallenges>.Instance;
        m_time.text = string.Format(TextManager.Get("DailyChallenge.Time"), time.ToString("F1"));
        m_balls.text = string.Format(TextManager.Get("DailyChallenge.Balls"), balls);
        m_rank.text = string.Format(TextManager.Get("DailyChallenge.Rank"), dailyChallenges.GetRank(time, balls));
        m_bestRank.text = string.Format(TextManager.Get("DailyChallenge.BestRank"), dailyChallenges.GetCurrentRank());
    }

    public void OnHistoryPressed()
    {
        PopupBase.ShowPopup<PopupDailyChallengeHistory>(PopupDailyChallengeHistory.PREFAB_NAME);
    }

    /// <summary>
    /// Leaves the way the gameplay screen's quit does, back to the start screen.
    /// </summary>
    public void OnContinuePressed()
    {
        m_screen.OnGameOverQuitPressed();
    }
}
