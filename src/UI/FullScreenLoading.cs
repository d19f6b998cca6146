using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Full-screen loading overlay, up while any request sent has not been received.
    /// </summary>
    public class FullScreenLoading : MonoSingleton<FullScreenLoading>
    {
        private int m_pending;

        public void RequestSent()
        {
            if (m_pending++ == 0)
            {
                Debug.Log("[Loading] shown");
            }
        }

        public void RequestReceived()
        {
            if (m_pending > 0 && --m_pending == 0)
            {
                Debug.Log("[Loading] hidden");
            }
        }
    }
}
