/*
 * Backend client singleton. Callers queue requests, and each Update first resends uploads waiting
 * on disk, then answers that frame's batch from the disk cache or through GameServer.Handle.
 * Replies update a server clock offset, refresh a JSON cache of received objects kept in
 * persistentDataPath, and reach the callbacks; unreachable retryable requests go to a retry file
 * and are tried again every Update. Init loads the auth details and retry list and flags a changed
 * app version; the cache list is read only on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Evrario
{
    /// <summary>
    /// The backend client. Queued requests are sent on the next Update, like a network reply. Objects
    /// received are cached on disk; uploads marked retryRequestFromDisk wait on disk while the server
    /// cannot be reached. A reply is {"time", "objects": [{"type", "data"}], "deletedDependantObjectID"}
    /// or {"error": {"code", "message"}}, code 0 meaning unreachable.
    /// </summary>
    public class Server : MonoSingleton<Server>
    {
        private const string VERSION_KEY = "server_app_version";

        /// <summary>
        /// Only the fields not marked JsonIgnore are written to the retry file, so a request read
        /// back from disk has no Request and no callbacks.
        /// </summary>
        private class QueuedRequest
        {
            public string method;
            public string path;
            public string args;
            public string body;
            public string group;
            public bool retry;
            [JsonIgnore] public Request request;
            [JsonIgnore] public long cacheTimeOut;
            [JsonIgnore] public Action<Hashtable> onError;
            [JsonIgnore] public Action<ResponseObjectHandler> onSuccess;
            [JsonIgnore] public Action<ResponseObjectHandler> onCache;

            /// <summary>
            /// Cache identity of a request: method GET, path users and empty args give "GET users
            /// {}", which is stored as the source of each cached entry.
            /// </summary>
            public string Key { get { return method + " " + path + " " + args; } }
        }

        private List<QueuedRequest> m_queue = new List<QueuedRequest>();
        private List<QueuedRequest> m_retry;
        /// <summary>
        /// Stays null until the Cache property first reads the file; ClearCache sets it back to
        /// null.
        /// </summary>
        private List<JObject> m_cache;
        private AuthDetails m_auth;
        /// <summary>
        /// Server time minus local time in milliseconds, taken from the last successful reply.
        /// </summary>
        private long m_timeOffset;

        public bool IsNewVersion { get; private set; }

        public AuthDetails AuthDetails { get { return m_auth; } }

        protected override void Init()
        {
            m_auth = AuthDetails.LoadFromPlayerPreferences();
            m_retry = ReadFile<QueuedRequest>("server-retry.json");
            // True when the stored version differs from the current one; the current one is then
            // stored for the next run.
            IsNewVersion = PlayerPrefs.GetString(VERSION_KEY, string.Empty) != m_auth.authGameEditionVersion;
            PlayerPrefs.SetString(VERSION_KEY, m_auth.authGameEditionVersion);
        }

        public AuthDetails GetAuthPlayer()
        {
            return m_auth;
        }

        public long GetServerAdjustedEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + m_timeOffset;
        }

        public void QueueRequest(Request request, string requestGroupId, Action<Hashtable> onError, Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache, long cacheTimeOut, object objectToSend = null)
        {
            // The endpoint may come with or without its leading slash.
            string path = request.endpoint.Trim('/') + (string.IsNullOrEmpty(request.action) ? string.Empty : "/" + request.action);
            // Args and body are serialized here, so later changes to the args table or the sent
            // object do not change what goes out.
            m_queue.Add(new QueuedRequest
            {
                method = request.method, path = path, args = JsonConvert.SerializeObject(request.requestData.args),
                body = objectToSend == null ? null : JsonConvert.SerializeObject(objectToSend), group = requestGroupId,
                retry = request.retryRequestFromDisk, request = request, cacheTimeOut = cacheTimeOut,
                onError = onError, onSuccess = onSuccess, onCache = onCache
            });
        }

        /// <summary>Drops the group's queued requests; its uploads waiting on disk are still sent.</summary>
        public void CancelRequestGroup(string requestGroupId)
        {
            // Retryable requests stay queued, so uploads still go out after their group is
            // cancelled.
            m_queue.RemoveAll(q => q.group == requestGroupId && !q.retry);
            // Waiting uploads are kept but lose their callbacks, so their replies no longer reach
            // the cancelled group.
            foreach (QueuedRequest q in m_retry)
            {
                if (q.group == requestGroupId)
                {
                    q.onError = null;
                    q.onSuccess = null;
                    q.onCache = null;
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            // Waiting uploads go first, so they reach the server before anything newer.
            if (m_retry.Count > 0 && m_retry.RemoveAll(Send) > 0)
            {
                // The retry file is rewritten only when at least one waiting upload went through.
                WriteOutCache();
            }

            // A fresh queue is swapped in first, so requests queued from inside callbacks wait for
            // the next Update instead of changing the list being walked.
            List<QueuedRequest> batch = m_queue;
            m_queue = new List<QueuedRequest>();
            foreach (QueuedRequest q in batch)
            {
                if (!AnswerFromCache(q) && !Send(q))
                {
                    m_retry.Add(q);
                    WriteOutCache();
                }
            }
        }

        /// <summary>Gives cached hits to onCache; true when they stand in for the server's reply.</summary>
        private bool AnswerFromCache(QueuedRequest q)
        {
            if (!q.request.cacheToDisk)
            {
                return false;
            }
            List<JObject> hits = SearchCache(q);
            // With no cached hits the request always goes to the server, even when onlyUseCache is
            // set.
            if (hits.Count == 0)
            {
                return false;
            }
            if (q.onCache != null)
            {
                q.onCache(new ResponseObjectHandler(new JArray(hits)));
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // With a timeout of 60000 and every hit stamped 30000 ms ago, the server is skipped; a
            // timeout of 0 always goes on to the server after onCache.
            return q.request.onlyUseCache || (q.cacheTimeOut > 0 && hits.TrueForAll(h => now - (long)h["stamp"] < q.cacheTimeOut));
        }

        /// <summary>False when the server could not be reached and the request waits for a retry.</summary>
        private bool Send(QueuedRequest q)
        {
            JObject reply = JObject.Parse(GameServer.Handle(q.method, q.path, q.args, q.body, m_auth.authPlayerId));
            JToken error = reply["error"];
            if (error != null)
            {
                int code = (int)error["code"];
                // Only retryable requests wait for another try after code 0; every other error
                // goes to onError and counts as finished.
                if (code == 0 && q.retry)
                {
                    return false;
                }
                if (q.onError != null)
                {
                    q.onError(new Hashtable { { "code", code }, { "message", (string)error["message"] } });
                }
                return true;
            }

            // A server time of 1000500 read at local time 1000000 gives an offset of 500 ms.
            m_timeOffset = (long)reply["time"] - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            JArray hits = (JArray)reply["objects"];
            Request request = q.request;
            // Requests read back from the retry file have no Request, so they skip caching and
            // filtering.
            if (request != null && (request.cacheToDisk || q.body != null))
            {
                StoreInCache(q, hits);
            }
            if (request != null && request.cacheObjectIDs != null)
            {
                // Filtering comes after storing, so the whole reply is cached but the callback
                // only sees the requested ids.
                hits = new JArray(hits.Children<JObject>().Where(h => Array.IndexOf(request.cacheObjectIDs, (string)h["data"]["objectID"]) >= 0));
            }
            // Adds matching cached objects that the reply lacks, compared by type and objectID.
            if (request != null && request.hitCacheSearch != null && request.hitCacheSearch.includeInServerResponse)
            {
                foreach (JObject cached in SearchCache(q))
                {
                    if (!hits.Children<JObject>().Any(h => SameObject(h, cached)))
                    {
                        hits.Add(cached);
                    }
                }
            }
            if (q.onSuccess != null)
            {
                q.onSuccess(new ResponseObjectHandler(hits, (string)reply["deletedDependantObjectID"]));
            }
            return true;
        }

        private List<JObject> Cache
        {
            get
            {
                if (m_cache == null)
                {
                    m_cache = ReadFile<JObject>("server-cache.json");
                }
                return m_cache;
            }
        }

        private List<JObject> SearchCache(QueuedRequest q)
        {
            Request r = q.request;
            CacheSearchCriteria search = r.hitCacheSearch;
            // One rule applies, picked in this order: the requested id list, then the type name
            // plus every field value, then the entries stored under the same request key.
            return Cache.FindAll(e =>
                r.cacheObjectIDs != null ? Array.IndexOf(r.cacheObjectIDs, (string)e["data"]["objectID"]) >= 0
                : search != null ? (string)e["type"] == search.type.Name && search.fieldData.All(f => (string)e["data"][f.Key] == f.Value)
                : (string)e["source"] == q.Key);
        }

        /// <summary>A reply replaces what the same request cached before and older copies of its objects.</summary>
        private void StoreInCache(QueuedRequest q, JArray hits)
        {
            string source = q.Key;
            // Drops this request's earlier entries and any older copy of a returned object, so
            // each object is cached once with its latest stamp.
            Cache.RemoveAll(e => (string)e["source"] == source || hits.Children<JObject>().Any(h => SameObject(h, e)));
            foreach (JObject hit in hits.Children<JObject>())
            {
                // The clone keeps the source and stamp fields out of the hits handed on to
                // onSuccess.
                JObject entry = (JObject)hit.DeepClone();
                entry["source"] = source;
                entry["stamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                Cache.Add(entry);
            }
            WriteOutCache();
        }

        private static bool SameObject(JObject a, JObject b)
        {
            // Objects without an objectID never match, so they are never replaced by id.
            string id = (string)a["data"]["objectID"];
            return id != null && (string)a["type"] == (string)b["type"] && id == (string)b["data"]["objectID"];
        }

        public void WriteOutCache()
        {
            // While the list is not loaded, the cache file on disk is left untouched.
            if (m_cache != null)
            {
                File.WriteAllText(FilePath("server-cache.json"), JsonConvert.SerializeObject(m_cache));
            }
            File.WriteAllText(FilePath("server-retry.json"), JsonConvert.SerializeObject(m_retry));
        }

        /// <summary>Frees the memory copy; the disk cache is read again when next needed.</summary>
        public void ClearCache()
        {
            m_cache = null;
        }

        public void NukeLocalCache()
        {
            // Set to an empty list rather than null, so the deleted file is not read back and the
            // next write starts from an empty cache.
            m_cache = new List<JObject>();
            File.Delete(FilePath("server-cache.json"));
        }

        private static string FilePath(string name)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, name);
        }

        private static List<T> ReadFile<T>(string name)
        {
            string path = FilePath(name);
            // A missing file gives an empty list.
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }
    }
}
