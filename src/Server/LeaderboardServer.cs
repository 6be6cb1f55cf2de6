/*
 * Each call builds a Request for the one leaderboard endpoint, with the board's name as its
 * action, and queues it on the shared SpillzServer instance under one request group. A GET returns
 * through HandleLeaderboard, which copies the response's objects into a new list for the delegate.
 * A PUT sends the entry's fields as its arguments, taking the player id from the server's current
 * player at call time. Failures of either request go to the same LeaderboardFail.
 */
using System.Collections;
using System.Collections.Generic;
using KangaObjects;
using KangaRequests;

/// <summary>
/// Leaderboards by name (e.g. "endless", "daily_challenge"): downloads the scores, best first, for
/// the delegate, and posts the player's own score.
/// </summary>
public class LeaderboardServer
{
    public interface IDelegate
    {
        void LeaderboardSuccess(List<HighScoreObject> scores);
        void LeaderboardFail(Hashtable error);
    }

    private const string LEADERBOARD_ENDPOINT = "spillz/leaderboard";
    private const string REQUEST_GROUP = "leaderboard";

    private IDelegate m_delegate;

    public LeaderboardServer(IDelegate leaderboardDelegate)
    {
        m_delegate = leaderboardDelegate;
    }

    public void RequestLeaderboard(string leaderboardId)
    {
        Request request = new Request
        {
            method = Request.Methods.GET,
            endpoint = LEADERBOARD_ENDPOINT,
            action = leaderboardId
        };
        SpillzServer.Instance.QueueRequest(request, REQUEST_GROUP, m_delegate.LeaderboardFail, HandleLeaderboard, null, 0, null, -1f);
    }

    /// <summary>
    /// Replaces the player's previous entry on that leaderboard.
    /// </summary>
    public void PostScore(string leaderboardId, string playerName, int score, float time)
    {
        HighScoreObject entry = new HighScoreObject
        {
            playerID = SpillzServer.Instance.GetPlayer().id,
            name = playerName,
            score = score,
            time = time
        };
        Request request = new Request
        {
            method = Request.Methods.PUT,
            endpoint = LEADERBOARD_ENDPOINT,
            action = leaderboardId,
            retryRequestFromDisk = true
        };
        request.requestData.args = entry.GenerateHashTable(true);
        // No success handler is passed, so a post that succeeds tells the delegate nothing.
        SpillzServer.Instance.QueueRequest(request, REQUEST_GROUP, m_delegate.LeaderboardFail, null, null, 0, null, -1f);
    }

    private void HandleLeaderboard(ResponseObjectHandler response)
    {
        m_delegate.LeaderboardSuccess(new List<HighScoreObject>(response.GetServerObjects<HighScoreObject>()));
    }
}
