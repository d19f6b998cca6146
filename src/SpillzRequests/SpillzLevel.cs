/*
 * Queues read requests for level settings, world settings and level order on the spillz endpoints,
 * each cached to disk. Levels and worlds take caller options and cache search criteria, and
 * LevelBaseOptions adds an augmented-reality category when asked. Level order is served from the
 * cache alone and is looked up by a single object id.
 */
using Evrario;
using System;
using System.Collections;

namespace SpillzRequests
{
    public static class SpillzLevel
    {
        /// <summary>
        /// Extends the base options with a flag that tags level requests with the augmented_reality
        /// category.
        /// </summary>
        public class LevelBaseOptions : EvrarioRequests.BaseOptions
        {
            private bool m_isAR;

            public LevelBaseOptions(bool isAR = false)
            {
                m_isAR = isAR;
            }

            /// <summary>
            /// The base arguments are added first. Hashtable.Add throws if category_id is already
            /// in the table, so this should run once on a fresh argument table.
            /// </summary>
            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);

                if (m_isAR)
                {
                    args.Add("category_id", "augmented_reality");
                }
            }
        }

        /// <summary>
        /// Sends options.UpdateArgs arguments to /spillz/levels. For AR options this includes the
        /// category id.
        /// </summary>
        public static void RequestLevelSettings(LevelBaseOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "/spillz/levels",
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };

            options.UpdateArgs(request.requestData.args);
            string requestGroupId = options.requestGroupId;
            SpillzServer.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        /// <summary>
        /// Same shape as RequestLevelSettings, but on /spillz/worlds with plain base options.
        /// </summary>
        public static void RequestWorldSettings(EvrarioRequests.BaseOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "/spillz/worlds",
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };

            options.UpdateArgs(request.requestData.args);
            string requestGroupId = options.requestGroupId;
            SpillzServer.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }

        /// <summary>
        /// With onlyUseCache set, the request is answered from cached data for the one given object
        /// id.
        /// </summary>
        public static void RequestLevelOrder(string objectID, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "/spillz/level-order",
                cacheToDisk = true,
                onlyUseCache = true,
                cacheObjectIDs = new string[] { objectID }
            };
            // The request has no group id and a cache timeout of 0. The same success callback
            // handles both the network and the cache result.
            SpillzServer.Instance.QueueRequest(request, string.Empty, errorCallback, successCallback, successCallback, 0L);
        }
    }
}
