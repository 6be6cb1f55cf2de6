using System;
using KangaRequests;
using SpillzServerObjects;

/// <summary>
/// Downloads the level and world (gate) definitions and hands them, sorted, to its delegate. A
/// cached copy is handed over first, so the lists are there without a connection after the first
/// download.
/// </summary>
public class LevelServer
{
    public interface IDelegate
    {
        void GotLevels(SpillzLevel[] levels);
        void GotARLevels(SpillzLevel[] levels);
        void GotGates(SpillzWorld[] worlds);
    }

    private const string LEVELS_ENDPOINT = "spillz/levels";
    private const string WORLDS_ENDPOINT = "spillz/worlds";
    private const string AR_ACTION = "ar";
    private const string REQUEST_GROUP = "levels";

    private IDelegate m_delegate;

    public LevelServer(IDelegate levelDelegate)
    {
        m_delegate = levelDelegate;
    }

    public void RequestGates()
    {
        Send(WORLDS_ENDPOINT, null, HandleGates);
    }

    public void RequestLevels(bool isAR)
    {
        Send(LEVELS_ENDPOINT, isAR ? AR_ACTION : null, isAR ? (Action<ResponseObjectHandler>)HandleARLevels : HandleLevels);
    }

    private void Send(string endpoint, string action, Action<ResponseObjectHandler> handler)
    {
        Request request = new Request
        {
            method = Request.Methods.GET,
            endpoint = endpoint,
            action = action,
            cacheToDisk = true,
            hitCacheSearch = new CacheSearchCriteria()
        };
        // No cache time-out: the last downloaded lists stay usable.
        SpillzServer.Instance.QueueRequest(request, REQUEST_GROUP, null, handler, handler, 0, null, -1f);
    }

    private void HandleLevels(ResponseObjectHandler response)
    {
        m_delegate.GotLevels(GetSortedLevels(response));
    }

    private void HandleARLevels(ResponseObjectHandler response)
    {
        m_delegate.GotARLevels(GetSortedLevels(response));
    }

    private SpillzLevel[] GetSortedLevels(ResponseObjectHandler response)
    {
        SpillzLevel[] levels = response.GetServerObjects<SpillzLevel>();
        Array.Sort(levels);
        return levels;
    }

    private void HandleGates(ResponseObjectHandler response)
    {
        SpillzWorld[] worlds = response.GetServerObjects<SpillzWorld>();
        Array.Sort(worlds);
        m_delegate.GotGates(worlds);
    }
}
