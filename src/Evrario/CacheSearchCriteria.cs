using System;
using System.Collections.Generic;

namespace Evrario
{
    /// <summary>Cached objects of the type whose fields hold these values answer the request.</summary>
    public class CacheSearchCriteria
    {
        public Type type;
        public Dictionary<string, string> fieldData = new Dictionary<string, string>();
        public bool includeInServerResponse = true;
    }
}
