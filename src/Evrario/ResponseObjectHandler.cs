/*
 * Holds a server reply's hits, each a type name with data, and turns the index-th hit of a
 * requested type into an object.
 */
using Newtonsoft.Json.Linq;

namespace Evrario
{
    public class ResponseObjectHandler
    {
        private JArray m_hits;

        public string DeletedDependantObjectID { get; private set; }

        public ResponseObjectHandler(JArray hits, string deletedDependantObjectID = null)
        {
            m_hits = hits;
            DeletedDependantObjectID = deletedDependantObjectID;
        }

        /// <summary>The index-th object of type T in the reply, or null past the last one.</summary>
        public T GetHitFromIndex<T>(int index)
        {
            foreach (JToken hit in m_hits)
            {
                // The decrement runs only on matching hits, so index 1 returns the second hit of
                // type T.
                if ((string)hit["type"] == typeof(T).Name && index-- == 0)
                {
                    return hit["data"].ToObject<T>();
                }
            }
            return default(T);
        }
    }
}
