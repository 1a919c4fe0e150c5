// Stand-in for the framework's Kanga server client: auth, requests to the game server, the reply cache on disk.
using System;
using System.Collections;
using System.IO;
using Core.Utils;
using KangaObjects;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kanga
{
    public class AuthDetails
    {
        public string authGameId;
        public string playerId;
    }

    public class RequestData
    {
        public Hashtable args = new Hashtable();
    }

    public class CacheSearchCriteria
    {
        public Type type;
        public bool includeInServerResponse;
    }

    public class Request
    {
        public string method;
        public string endpoint;
        public bool cacheToDisk;
        public CacheSearchCriteria hitCacheSearch;
        public RequestData requestData = new RequestData();
    }

    public class RequestBaseBehaviour : BaseBehaviour
    {
    }

    /// <summary>
    /// The base of a game's request senders; each one gets its own request group. The owner may be
    /// null: replies come in the same frame, so nothing waits on it.
    /// </summary>
    public class BaseServer
    {
        private static int s_lastRequestGroup;

        private readonly int m_requestGroup = ++s_lastRequestGroup;

        public BaseServer(RequestBaseBehaviour owner)
        {
        }

        protected int GetRequestGroup()
        {
            return m_requestGroup;
        }
    }

    public static class KangaEvents
    {
        public static event Action<Player> NewPlayer;

        public static void SendNewPlayerEvent(Player player)
        {
            if (NewPlayer != null)
            {
                NewPlayer(player);
            }
        }
    }

    /// <summary>
    /// Requests are answered at once by the in-process game server. Replies asked to be cached are
    /// kept on disk, one file per request, and a cache search answers from them before sending.
    /// </summary>
    public class Server : MonoSingleton<Server>
    {
        private const string PLAYER_ID_KEY = "kanga_player_id";
        private const string GAME_ID_KEY = "kanga_auth_game_id";
        private const string PLAYER_TYPE = "player";
        private const string CACHE_FOLDER = "server_cache";

        public AuthDetails AuthDetails { get; private set; }

        private Player m_newPlayer;
        private bool m_authRequested;
        private bool m_updateAvailable;
        private bool m_updateProcessed;

        /// <summary>
        /// A saved player is reused at once; a new one is asked of the server on the first frame,
        /// once the boot has hooked its listeners to KangaEvents.
        /// </summary>
        protected override void Init()
        {
            RegisterServerObjects();
            string playerId = SaveDataManager.GetString(PLAYER_ID_KEY, string.Empty);
            if (playerId != string.Empty)
            {
                AuthDetails = new AuthDetails { playerId = playerId, authGameId = SaveDataManager.GetString(GAME_ID_KEY, string.Empty) };
            }
        }

        protected override void Update()
        {
            if (AuthDetails == null && !m_authRequested)
            {
                m_authRequested = true;
                QueueRequest(new Request { method = "POST", endpoint = "/auth/new" }, 0, error => m_authRequested = false, HandleNewPlayer, null, 0);
            }
            if (m_updateAvailable && !m_updateProcessed)
            {
                m_updateProcessed = true;
                ProcessUpdateAvailable();
            }
        }

        private void HandleNewPlayer(ResponseObjectHandler objHandler)
        {
            string[] order = objHandler.GetOrder();
            m_newPlayer = order.Length > 0 ? objHandler.GetHit<Player>(order[0]) : null;
            if (m_newPlayer == null)
            {
                m_authRequested = false;
                return;
            }
            NewAuthPlayer();
            SaveDataManager.SetString(PLAYER_ID_KEY, AuthDetails.playerId);
            SaveDataManager.SetString(GAME_ID_KEY, AuthDetails.authGameId);
            KangaEvents.SendNewPlayerEvent(m_newPlayer);
        }

        /// <summary>
        /// Whether the app's version is checked against the one the server reports.
        /// </summary>
        protected virtual bool IsProjectVersion()
        {
            return false;
        }

        protected virtual void ProcessUpdateAvailable()
        {
        }

        protected virtual void NewAuthPlayer()
        {
            AuthDetails = new AuthDetails { playerId = m_newPlayer.playerId };
        }

        public virtual void RegisterServerObjects()
        {
            ServerObjectFactory.RegisterType<Player>(PLAYER_TYPE);
        }

        /// <summary>
        /// Cached objects of the searched type answer onCache first. Offline, onError follows and
        /// nothing is sent; otherwise the reply answers onSuccess (or onError when the server
        /// refuses). cacheTimeOut and the group are not used: the answer comes in the same frame.
        /// </summary>
        public void QueueRequest(Request request, int requestGroupId, Action<Hashtable> onError, Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache, int cacheTimeOut)
        {
            if (request.hitCacheSearch != null && onCache != null)
            {
                ResponseObjectHandler cached = SearchCache(request.hitCacheSearch.type);
                if (cached.GetOrder().Length > 0)
                {
                    onCache(cached);
                }
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (onError != null)
                {
                    onError(new Hashtable { { "error", "no_internet" } });
                }
                return;
            }
            string reply = GameServerStandIn.Answer(request.method, request.endpoint, request.requestData.args);
            JObject json = JObject.Parse(reply);
            if (json["error"] != null)
            {
                if (onError != null)
                {
                    onError(new Hashtable { { "error", (string)json["error"] } });
                }
                return;
            }
            m_updateAvailable |= IsUpdateAvailable((string)json["version"]);
            if (request.cacheToDisk)
            {
                Directory.CreateDirectory(CacheFolder());
                File.WriteAllText(Path.Combine(CacheFolder(), (request.method + request.endpoint).Replace('/', '_') + ".json"), reply);
            }
            if (onSuccess != null)
            {
                onSuccess(ReadObjects(json, null));
            }
        }

        internal bool IsUpdateAvailable(string serverVersion)
        {
            Version latest;
            Version current;
            return IsProjectVersion() && Version.TryParse(serverVersion, out latest) && Version.TryParse(Application.version, out current) && latest > current;
        }

        private static string CacheFolder()
        {
            return Path.Combine(Application.persistentDataPath, CACHE_FOLDER);
        }

        private static ResponseObjectHandler SearchCache(Type type)
        {
            var found = new ResponseObjectHandler();
            if (Directory.Exists(CacheFolder()))
            {
                foreach (string file in Directory.GetFiles(CacheFolder(), "*.json"))
                {
                    ReadObjects(JObject.Parse(File.ReadAllText(file)), type, found);
                }
            }
            return found;
        }

        private static ResponseObjectHandler ReadObjects(JObject reply, Type type, ResponseObjectHandler into = null)
        {
            ResponseObjectHandler handler = into ?? new ResponseObjectHandler();
            foreach (JObject document in (JArray)reply["documents"])
            {
                ServerObjectBase obj = ServerObjectFactory.Create((string)document[ServerObjectDocument.TYPE_KEY], document);
                if (obj != null && (type == null || type.IsInstanceOfType(obj)))
                {
                    handler.Add((string)document[ServerObjectDocument.ID_KEY], obj);
                }
            }
            return handler;
        }
    }
}
