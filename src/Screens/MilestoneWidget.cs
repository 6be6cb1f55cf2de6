using Core.Localisation;
using Core.Utils;
using KangaObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A distance marker of endless: a leaderboard entry, or the player's own best. The gameplay
/// screen places it by its distance.
/// </summary>
public class MilestoneWidget : BaseBehaviour
{
    [SerializeField]
    private Text m_name = null;
    [SerializeField]
    private Text m_distanceText = null;
    [SerializeField]
    private GameObject m_leaderIcon = null;

    private float m_distance;

    /// <summary>
    /// The first entry is the leader of the board.
    /// </summary>
    public void Configure(HighScoreObject score, bool first)
    {
        Show(score.name, score.score);
        m_leaderIcon.SetActive(first);
    }

    public void Configure(int distance)
    {
        Show(TextManager.Get("Milestone.YourBest"), distance);
        m_leaderIcon.SetActive(false);
    }

    public float GetDistance()
    {
        return m_distance;
    }

    void Show(string name, int distance)
    {
        m_distance = distance;
        m_name.text = name;
        m_distanceText.text = distance + "m";
    }
}
