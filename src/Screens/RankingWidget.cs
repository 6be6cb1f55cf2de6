using System.Collections;
using System.Collections.Generic;
using Core.Localisation;
using Core.Utils;
using KangaObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The endless leaderboard of the start screen, shown to a logged-in player: one row per entry,
/// best first.
/// </summary>
public class RankingWidget : BaseBehaviour, LeaderboardServer.IDelegate
{
    private const string LEADERBOARD_ID = "endless";

    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text[] m_rows = null;

    private LeaderboardServer m_leaderboardServer;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_title.text = TextManager.Get("Ranking.Title");
        if (m_leaderboardServer == null)
        {
            m_leaderboardServer = new LeaderboardServer(this);
        }
        m_leaderboardServer.RequestLeaderboard(LEADERBOARD_ID);
    }

    /// <summary>
    /// Empties the rows, e.g. when another account logs in.
    /// </summary>
    public void CleanUp()
    {
        for (int i = 0; i < m_rows.Length; i++)
        {
            m_rows[i].text = string.Empty;
        }
    }

    public void LeaderboardSuccess(List<HighScoreObject> scores)
    {
        CleanUp();
        for (int i = 0; i < m_rows.Length && i < scores.Count; i++)
        {
            m_rows[i].text = string.Format(TextManager.Get("Ranking.Row"), i + 1, scores[i].name, scores[i].score);
        }
    }

    public void LeaderboardFail(Hashtable error)
    {
        CleanUp();
        m_rows[0].text = TextManager.Get("Ranking.Unavailable");
    }
}
