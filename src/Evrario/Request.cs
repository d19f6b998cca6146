/*
 * Describes one backend request for Server. The method, endpoint and action form its path, the
 * flags choose how it uses the disk cache and retry file, and requestData holds its arguments.
 */
using System.Collections;

namespace Evrario
{
    public class Request
    {
        public class RequestData
        {
            public Hashtable args { get; set; } = new Hashtable();
        }

        public string method;
        public string endpoint;
        public string action;
        public bool retryRequestFromDisk;
        public bool cacheToDisk;
        public bool onlyUseCache;
        public string[] cacheObjectIDs;
        public CacheSearchCriteria hitCacheSearch;
        public RequestData requestData = new RequestData();
    }
}
