// Stands in for the game's backend server: in process, answering from the data in Resources/Server and keeping uploads for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class GameServer
{
    // False (or the device offline) makes every call fail with error code 0.
    public static bool Reachable = true;

    private static readonly Dictionary<string, string> s_typeNames = new Dictionary<string, string>
    {
        { "levels", "SpillzLevel" }, { "worlds", "SpillzWorld" }, { "level-order", "SpillzLevelOrder" },
        { "game-settings", "SpillzGameSettings" }, { "adventure-progress", "AdventureProgress" },
        { "users", "Player" }, { "leaderboard", "HighScoreObject" },
    };

    private static readonly JsonMergeSettings s_replace = new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace };
    private static readonly Dictionary<string, List<JObject>> s_collections = new Dictionary<string, List<JObject>>();

    public static void Reset()
    {
        s_collections.Clear();
        Reachable = true;
    }

    /// <summary>The stored objects of a collection, first read from Resources/Server/NAME.json (an array or one object).</summary>
    public static List<JObject> Collection(string name)
    {
        List<JObject> list;
        if (!s_collections.TryGetValue(name, out list))
        {
            list = new List<JObject>();
            TextAsset file = Resources.Load<TextAsset>("Server/" + name);
            if (file != null)
            {
                JToken data = JToken.Parse(file.text);
                foreach (JObject item in data is JArray ? data.Children<JObject>().ToArray() : new[] { (JObject)data })
                {
                    item["objectID"] = (string)item["objectID"] ?? name + "_" + list.Count;
                    list.Add(item);
                }
            }
            s_collections[name] = list;
        }
        return list;
    }

    /// <summary>
    /// One call: path is the endpoint plus the action ("spillz/adventure-progress/cup_star"), args and
    /// body JSON objects. The reply is {"time", "objects": [{"type", "data"}]} or {"error": {"code", "message"}}.
    /// </summary>
    public static string Handle(string method, string path, string argsJson, string bodyJson, string playerId)
    {
        if (!Reachable || Application.internetReachability == NetworkReachability.NotReachable)
        {
            return Error(0, "server unreachable");
        }
        JObject args = JObject.Parse(argsJson ?? "{}");
        if (bodyJson != null)
        {
            args.Merge(JObject.Parse(bodyJson), s_replace);
        }
        string[] parts = path.Trim('/').Split('/');
        playerId = playerId ?? string.Empty;
        List<JObject> users = Collection("users");

        if (method == "POST" && path == "users/authenticate")
        {
            JObject user = new JObject { { "objectID", Guid.NewGuid().ToString() }, { "install_id", args["install_id"] } };
            users.Add(user);
            return Reply("users", user);
        }
        if (method == "POST" && path == "users/authenticate/facebook")
        {
            JObject user = users.Find(u => (string)u["fb_user_id"] != null && (string)u["fb_user_id"] == (string)args["fb_user_id"]);
            return user != null ? Reply("users", user) : Error(401, "no player linked to this account");
        }
        if (method == "PUT" && path == "users")
        {
            JObject user = users.Find(u => (string)u["objectID"] == playerId);
            if (user == null)
            {
                // A player made in an earlier run, which the real server would still hold.
                user = new JObject { { "objectID", playerId } };
                users.Add(user);
            }
            user.Merge(args, s_replace);
            return Reply("users", user);
        }
        if (parts.Length == 3 && parts[1] == "adventure-progress")
        {
            List<JObject> progress = Collection("adventure-progress");
            string id = playerId + "_" + parts[2];
            JObject mine = progress.Find(p => (string)p["objectID"] == id);
            if (method == "PUT")
            {
                if (mine == null)
                {
                    mine = new JObject { { "objectID", id } };
                    progress.Add(mine);
                }
                mine.Merge(args, s_replace);
                mine["cup_type"] = parts[2];
            }
            return Reply("adventure-progress", mine == null ? new JObject[0] : new[] { mine });
        }
        if (method == "GET")
        {
            // Each arg, and category_id even when not asked, must match the object's field.
            string name = parts[parts.Length - 1];
            IEnumerable<string> keys = args.Properties().Select(p => p.Name).Union(new[] { "category_id" });
            return Reply(name, Collection(name).Where(o => keys.All(k => (string)o[k] == (string)args[k])).ToArray());
        }
        return Error(404, "unknown endpoint " + method + " " + path);
    }

    private static string Reply(string collection, params JObject[] objects)
    {
        string type;
        if (!s_typeNames.TryGetValue(collection, out type))
        {
            type = collection;
        }
        JArray hits = new JArray(objects.Select(o => new JObject { { "type", type }, { "data", o.DeepClone() } }));
        return new JObject { { "time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "objects", hits } }.ToString();
    }

    private static string Error(int code, string message)
    {
        return new JObject { { "error", new JObject { { "code", code }, { "message", message } } } }.ToString();
    }
}
