// Stands in for the game's backend server, in process (no network). It answers from the shipped
// data file ServerData.json (levels, AR levels, worlds, leaderboards) and keeps what players PUT
// (adventure progress per player and cup, leaderboard scores) in the file StorePath names, so it
// survives a restart (no StorePath: kept in memory only).
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace KangaServer
{
    public static class LocalGameServer
    {
        private const string PROGRESS_ENDPOINT = "spillz/adventure-progress";
        private const string LEADERBOARD_ENDPOINT = "spillz/leaderboard";

        private static string s_storePath;
        private static JsonObject s_data;
        private static JsonObject s_store;

        /// <summary>
        /// The file the PUT documents are kept in; setting it loads what the file holds.
        /// </summary>
        public static string StorePath
        {
            get { return s_storePath; }
            set
            {
                s_storePath = value;
                s_store = null;
            }
        }

        private static JsonObject Data
        {
            get
            {
                if (s_data == null)
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ServerData.json"))
                    {
                        s_data = JsonNode.Parse(stream).AsObject();
                    }
                }
                return s_data;
            }
        }

        /// <summary>
        /// store[endpoint/action][playerId] = the document the player PUT there.
        /// </summary>
        private static JsonObject Store
        {
            get
            {
                if (s_store == null)
                {
                    s_store = s_storePath != null && File.Exists(s_storePath) ? JsonNode.Parse(File.ReadAllText(s_storePath)).AsObject() : new JsonObject();
                }
                return s_store;
            }
        }

        /// <summary>
        /// Answers a request with a JSON document, or null when the endpoint has nothing there.
        /// </summary>
        public static string Handle(string playerId, string method, string endpoint, string action, string body)
        {
            string key = string.IsNullOrEmpty(action) ? endpoint : endpoint + "/" + action;
            JsonObject documents = Store[key] as JsonObject;

            if (method == "PUT")
            {
                JsonObject document = JsonNode.Parse(body).AsObject();
                document["id"] = key + "/" + playerId;
                if (endpoint == PROGRESS_ENDPOINT)
                {
                    document["cup_type"] = action;
                }
                if (documents == null)
                {
                    documents = new JsonObject();
                    Store[key] = documents;
                }
                documents[playerId] = document;
                if (s_storePath != null)
                {
                    File.WriteAllText(s_storePath, Store.ToJsonString());
                }
                return document.ToJsonString();
            }

            if (endpoint == PROGRESS_ENDPOINT)
            {
                // A cup the player has no progress for yet answers with empty progress.
                JsonNode saved = documents != null ? documents[playerId] : null;
                return saved != null ? saved.ToJsonString() : new JsonObject { ["cup_type"] = action, ["progress"] = new JsonArray() }.ToJsonString();
            }

            JsonArray shipped = Data[key] as JsonArray;
            if (endpoint == LEADERBOARD_ENDPOINT)
            {
                // The shipped scores and the players' own, best first (more points, then less time).
                JsonNode[] scores = (shipped != null ? shipped.ToArray() : new JsonNode[0])
                    .Concat(documents != null ? documents.Select(entry => entry.Value) : new JsonNode[0])
                    .OrderByDescending(score => (int)score["score"]).ThenBy(score => score["time"] != null ? (float)score["time"] : 0f)
                    .Select(score => score.DeepClone()).ToArray();
                return new JsonArray(scores).ToJsonString();
            }

            return shipped != null ? shipped.ToJsonString() : null;
        }
    }
}
