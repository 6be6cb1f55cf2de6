// Stands in for the backend SDK's request types: what the game fills in to ask the server, and
// the handler that hands the answer back as server objects.
using System.Collections;
using System.Text.Json.Nodes;
using Kanga;

namespace KangaRequests
{
    public class Request
    {
        public enum Methods
        {
            GET,
            PUT
        }

        public class RequestData
        {
            public Hashtable args = new Hashtable();
        }

        public Methods method;
        public string endpoint;
        public string action;
        /// <summary>
        /// The answer is kept in the cache on disk.
        /// </summary>
        public bool cacheToDisk;
        /// <summary>
        /// Set: a cached answer, if there is one, is handed to the cache callback first.
        /// </summary>
        public CacheSearchCriteria hitCacheSearch;
        /// <summary>
        /// A request that can't be sent is kept on disk and sent again later.
        /// </summary>
        public bool retryRequestFromDisk;
        public RequestData requestData = new RequestData();

        /// <summary>
        /// The key of the request's answer in the cache, e.g. "spillz/adventure-progress/regular".
        /// </summary>
        public string GetCacheKey()
        {
            return string.IsNullOrEmpty(action) ? endpoint : endpoint + "/" + action;
        }
    }

    /// <summary>
    /// Options shared by the requests of one caller: the group they run in, how long (in
    /// milliseconds) a cached answer stays usable, and extra args for the request.
    /// </summary>
    public class BaseOptions
    {
        public string requestGroupId;
        public long cacheTimeOut;
        public Hashtable args = new Hashtable();

        public void UpdateArgs(Hashtable requestArgs)
        {
            foreach (DictionaryEntry entry in args)
            {
                requestArgs[entry.Key] = entry.Value;
            }
        }
    }

    /// <summary>
    /// Given to a request to let the cache answer it: the cached answer under the request's key
    /// that is younger than the request's cache time-out.
    /// </summary>
    public class CacheSearchCriteria
    {
    }

    public class ResponseObjectHandler
    {
        public JsonNode data;

        public T GetServerObject<T>() where T : ServerObjectBase, new()
        {
            T obj = new T();
            obj.ReadFrom(data.AsObject());
            return obj;
        }

        public T[] GetServerObjects<T>() where T : ServerObjectBase, new()
        {
            JsonArray items = data.AsArray();
            T[] objects = new T[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                objects[i] = new T();
                objects[i].ReadFrom(items[i].AsObject());
            }
            return objects;
        }
    }
}
