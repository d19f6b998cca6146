/*
 * Builds and queues the two adventure-progress requests on the spillz/adventure-progress endpoint,
 * with the cup as the action. Upload sends the progress object as arguments, and download reads
 * through the disk cache. Both take the request group and cache timeout from the given options.
 */
using Evrario;
using SpillzServerObjects;
using System;
using System.Collections;

namespace SpillzRequests
{
    public static class AdventureProgress
    {
        public static void UploadProgress(EvrarioRequests.BaseOptions options, string cup, SpillzServerObjects.AdventureProgress progress, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "PUT",
                endpoint = "spillz/adventure-progress",
                action = cup,
                retryRequestFromDisk = true
            };

            // The progress fields form the argument table first. UpdateArgs then adds the base
            // option arguments to the same table.
            request.requestData.args = progress.GenerateHashTable(true);
            options.UpdateArgs(request.requestData.args);
            string requestGroupId = options.requestGroupId;
            // The progress object is passed to the queue as its final argument. The request is
            // also flagged for retry from disk.
            SpillzServer.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, progress);
        }

        public static void DownloadProgress(EvrarioRequests.BaseOptions options, string cup, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request
            {
                method = "GET",
                endpoint = "spillz/adventure-progress",
                action = cup,
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };

            // The GET carries only the option arguments. The cup travels as the action, and the
            // search criteria drive the cache lookup.
            options.UpdateArgs(request.requestData.args);
            string requestGroupId = options.requestGroupId;
            SpillzServer.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }
    }
}
