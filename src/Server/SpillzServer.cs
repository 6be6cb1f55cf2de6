using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Core.Utils;
using Kanga;
using Kanga.Utils;
using KangaRequests;
using KangaServer;
using UnityEngine;

/// <summary>
/// The game's connection to its server: logs the player in, sends the queued requests, answers
/// from the cache where a request allows it and keeps unsent requests to send again.
/// </summary>
public class SpillzServer
{
    private const string KEY_PLAYER_ID = "player_id";
    private const string KEY_CACHE = "server_cache";
    private const string KEY_PENDING = "server_pending_requests";

    public class Auth
    {
        public string playerID;
        public string authGameEditionVersion;
    }

    private class CacheEntry
    {
        public string json { get; set; }
        public long time { get; set; }
    }

    private class PendingRequest
    {
        public string method { get; set; }
        public string endpoint { get; set; }
        public string action { get; set; }
        public string body { get; set; }
    }

    private static SpillzServer s_instance;

    public static SpillzServer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new SpillzServer();
            }
            return s_instance;
        }
    }

    private Player m_player;
    private Dictionary<string, CacheEntry> m_cache;
    private List<PendingRequest> m_pending;

    public Auth AuthDetails { get; private set; }

    private SpillzServer()
    {
        AuthDetails = new Auth { authGameEditionVersion = global::Utils.EmbededVersion.Version };
        m_cache = Load<Dictionary<string, CacheEntry>>(KEY_CACHE);
        m_pending = Load<List<PendingRequest>>(KEY_PENDING);
    }

    private static T Load<T>(string key) where T : new()
    {
        string json = SaveDataManager.GetString(key, string.Empty);
        return string.IsNullOrEmpty(json) ? new T() : JsonSerializer.Deserialize<T>(json);
    }

    /// <summary>
    /// The device keeps its player id: the first login makes one, later logins reuse it.
    /// </summary>
    public Player Login()
    {
        string playerId = SaveDataManager.GetString(KEY_PLAYER_ID, string.Empty);
        if (string.IsNullOrEmpty(playerId))
        {
            playerId = Guid.NewGuid().ToString("N");
            SaveDataManager.SetString(KEY_PLAYER_ID, playerId);
        }

        m_player = new Player(playerId);
        AuthDetails.playerID = playerId;
        KangaEvents.SendNewPlayer(m_player);
        return m_player;
    }

    public Player GetPlayer()
    {
        return m_player ?? Login();
    }

    public T CreateServerObject<T>() where T : ServerObjectBase, new()
    {
        return new T();
    }

    /// <summary>
    /// Sends a request to the game server. A request that allows it is answered from the cache
    /// first; a PUT's answer is read back into its data object. Without a connection the error
    /// callback gets {"error": "offline"} and a request marked for it is kept to send later.
    /// </summary>
    public void QueueRequest(Request request, string requestGroupId, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, long cacheTimeOut, ServerObjectDocument data, float timeout)
    {
        string key = request.GetCacheKey();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        CacheEntry cached;
        if (request.hitCacheSearch != null && cacheCallback != null && m_cache.TryGetValue(key, out cached)
            && (cacheTimeOut <= 0 || now - cached.time <= cacheTimeOut))
        {
            cacheCallback(new ResponseObjectHandler { data = JsonNode.Parse(cached.json) });
        }

        string body = request.method == Request.Methods.PUT ? JsonSerializer.Serialize(request.requestData.args) : null;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (request.retryRequestFromDisk)
            {
                m_pending.Add(new PendingRequest { method = request.method.ToString(), endpoint = request.endpoint, action = request.action, body = body });
                WriteOutCache();
            }
            if (errorCallback != null)
            {
                errorCallback(new Hashtable { { "error", "offline" } });
            }
            return;
        }

        SendPendingRequests();

        string response = LocalGameServer.Handle(GetPlayer().id, request.method.ToString(), request.endpoint, request.action, body);
        if (response == null)
        {
            if (errorCallback != null)
            {
                errorCallback(new Hashtable { { "error", "not_found" }, { "endpoint", key } });
            }
            return;
        }

        if (request.cacheToDisk || m_cache.ContainsKey(key))
        {
            m_cache[key] = new CacheEntry { json = response, time = now };
            WriteOutCache();
        }

        JsonNode responseData = JsonNode.Parse(response);
        if (data != null)
        {
            data.ReadFrom(responseData.AsObject());
        }

        if (successCallback != null)
        {
            successCallback(new ResponseObjectHandler { data = responseData });
        }
    }

    /// <summary>
    /// Sends the requests kept while there was no connection, oldest first.
    /// </summary>
    private void SendPendingRequests()
    {
        if (m_pending.Count == 0)
        {
            return;
        }

        foreach (PendingRequest pending in m_pending)
        {
            LocalGameServer.Handle(GetPlayer().id, pending.method, pending.endpoint, pending.action, pending.body);
        }
        m_pending.Clear();
        WriteOutCache();
    }

    /// <summary>
    /// Writes the cached answers and the unsent requests to the save data.
    /// </summary>
    public void WriteOutCache()
    {
        SaveDataManager.SetString(KEY_CACHE, JsonSerializer.Serialize(m_cache));
        SaveDataManager.SetString(KEY_PENDING, JsonSerializer.Serialize(m_pending));
    }
}
