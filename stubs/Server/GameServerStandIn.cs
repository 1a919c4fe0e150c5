// Stand-in for the game server: answers each request in process from the JSON files of its data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Kanga
{
    /// <summary>
    /// A reply is {"version": latest app version, "documents": [...]} where each document carries
    /// its type key in "_type" and its id in "_id"; an unknown request gets {"error": ...}.
    /// </summary>
    internal static class GameServerStandIn
    {
        private const string NEW_PLAYER = "POST /auth/new";

        // Request → (data file, type key of its documents).
        private static readonly Dictionary<string, string[]> s_documents = new Dictionary<string, string[]>
        {
            { "GET /game/settings", new[] { "game.json", "game" } },
            { "GET /apollo/rockets", new[] { "apollo_rocket.json", "apollo_rocket" } },
            { "GET /quests", new[] { "quests.json", "quest" } },
        };

        /// <summary>
        /// GAME_SERVER_DATA, else the data copied beside the program.
        /// </summary>
        private static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
                return string.IsNullOrEmpty(folder) ? Path.Combine(AppContext.BaseDirectory, "stubs", "Server", "Data") : folder;
            }
        }

        internal static string Answer(string method, string endpoint, Hashtable args)
        {
            string request = method + " " + endpoint;
            Console.WriteLine("[server] " + request);

            var documents = new JArray();
            string[] source;
            if (request == NEW_PLAYER)
            {
                documents.Add(new JObject { { "playerId", Guid.NewGuid().ToString("N") } });
                source = new[] { null, "player" };
            }
            else if (!s_documents.TryGetValue(request, out source))
            {
                return new JObject { { "error", "unknown request " + request } }.ToString();
            }
            else
            {
                JToken data = Read(source[0]);
                documents = data as JArray ?? new JArray(data);
            }

            for (int i = 0; i < documents.Count; i++)
            {
                documents[i]["_type"] = source[1];
                documents[i]["_id"] = source[1] + "_" + i;
            }
            return new JObject { { "version", Read("version.json")["version"] }, { "documents", documents } }.ToString();
        }

        private static JToken Read(string file)
        {
            return JToken.Parse(File.ReadAllText(Path.Combine(DataFolder, file)));
        }
    }
}
