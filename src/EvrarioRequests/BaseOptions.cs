using System.Collections;

namespace EvrarioRequests
{
    public class BaseOptions
    {
        public string requestGroupId = string.Empty;
        public long cacheTimeOut;
        // Args an options class adds to its request; null values are left out.
        protected Hashtable m_args = new Hashtable();

        public virtual void UpdateArgs(Hashtable args)
        {
            foreach (DictionaryEntry entry in m_args)
            {
                if (entry.Value != null)
                {
                    args[entry.Key] = entry.Value;
                }
            }
        }
    }
}
