using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using KangaObjects;
using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// Today's challenge: one of the challenge levels, chosen by the day, played in DAILY_CHALLENGE
/// mode. A result is ranked against the other players' scores on the daily challenge leaderboard
/// (more balls first, then less time). The save data keeps today's best rank, the best rank ever
/// ("best_rank") and how many days reached the top 5, 10, 100 and 1000 ("top_5" ...).
/// </summary>
public class DailyChallenges : MonoSingleton<DailyChallenges>, LeaderboardServer.IDelegate
{
    private const string LEADERBOARD_ID = "daily_challenge";
    private const long MILLISECONDS_PER_DAY = 24L * 60 * 60 * 1000;

    private const string KEY_DAY = "daily_challenge_day";
    private const string KEY_TODAYS_RANK = "daily_challenge_rank";
    private const string KEY_BEST_RANK = "best_rank";
    private const string KEY_TOP = "top_";
    private static readonly int[] TOP_RANKS = { 5, 10, 100, 1000 };

    private LeaderboardServer m_server;

    /// <summary>
    /// The other players' scores, best first, as last downloaded.
    /// </summary>
    private List<HighScoreObject> m_scores = new List<HighScoreObject>();

    protected override void Init()
    {
        m_server = new LeaderboardServer(this);
    }

    /// <summary>
    /// Refreshes the leaderboard, then loads today's level on the gameplay screen.
    /// </summary>
    public void PlayTodaysChallenge()
    {
        m_server.RequestLeaderboard(LEADERBOARD_ID);

        LevelManager levelManager = MonoSingleton<LevelManager>.Instance;
        SpillzLevel[] levels = levelManager.GetLevelSettings(false);
        int level = (int)(GetToday() % levels.Length);

        GameplayScreen screen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
        Arena arena = levelManager.LoadChallengeLevel(level, levelManager.GetCurrentCupIndex(), false);
        levelManager.SetGameMode(LevelManager.GameMode.DAILY_CHALLENGE);
        screen.Configure(arena, false, false, false, false);
    }

    /// <summary>
    /// The rank of this result, 1 plus the players ahead of it. A result better than today's best
    /// is recorded and posted; the same result asked again changes nothing.
    /// </summary>
    public int GetRank(float time, int score)
    {
        int rank = 1;
        for (int i = 0; i < m_scores.Count; i++)
        {
            if (m_scores[i].score > score || (m_scores[i].score == score && m_scores[i].time < time))
            {
                rank++;
            }
        }

        int todaysRank = GetCurrentRank();
        if (todaysRank == -1 || rank < todaysRank)
        {
            RecordRank(rank, todaysRank);
            m_server.PostScore(LEADERBOARD_ID, MonoSingleton<PlayerHandler>.Instance.GetPlayerID(), score, time);
        }

        return rank;
    }

    /// <summary>
    /// Today's best rank, -1 before today's first result.
    /// </summary>
    public int GetCurrentRank()
    {
        if (SaveDataManager.GetInt(KEY_DAY, -1) != GetToday())
        {
            return -1;
        }

        return SaveDataManager.GetInt(KEY_TODAYS_RANK, -1);
    }

    /// <summary>
    /// A day counts once for each top it reaches, so improving from 50 to 8 adds to top 10 and
    /// top 5 but not again to top 100.
    /// </summary>
    void RecordRank(int rank, int previousRank)
    {
        SaveDataManager.SetInt(KEY_DAY, (int)GetToday());
        SaveDataManager.SetInt(KEY_TODAYS_RANK, rank);

        int bestRank = SaveDataManager.GetInt(KEY_BEST_RANK, -1);
        if (bestRank == -1 || rank < bestRank)
        {
            SaveDataManager.SetInt(KEY_BEST_RANK, rank);
        }

        foreach (int top in TOP_RANKS)
        {
            if (rank <= top && (previousRank == -1 || previousRank > top))
            {
                SaveDataManager.SetInt(KEY_TOP + top, SaveDataManager.GetInt(KEY_TOP + top, 0) + 1);
            }
        }
    }

    static long GetToday()
    {
        return Date.GetEpochTimeMills() / MILLISECONDS_PER_DAY;
    }

    /// <summary>
    /// The player's own entry is left out: a result is ranked against the others.
    /// </summary>
    public void LeaderboardSuccess(List<HighScoreObject> scores)
    {
        string playerID = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        m_scores = scores.FindAll(entry => entry.playerID != playerID);
    }

    /// <summary>
    /// The scores of the last download stay in use.
    /// </summary>
    public void LeaderboardFail(Hashtable error)
    {
        Debug.LogWarning("Daily challenge leaderboard download failed; the last scores stay in use");
    }
}
