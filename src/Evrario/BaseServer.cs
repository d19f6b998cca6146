/*
 * Ties server requests to a behaviour's lifetime. Each behaviour gets a random group id, and
 * destroying the behaviour cancels that group on the Server. A BaseServer tags its requests with
 * its owner's group, or with a random group of its own when it has no owner.
 */
using System;
using Core.Utils;

namespace Evrario
{
    /// <summary>A behaviour whose pending requests are dropped when it is destroyed.</summary>
    public class RequestBaseBehaviour : BaseBehaviour
    {
        public readonly string requestGroupId = Guid.NewGuid().ToString();

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MonoSingleton<Server>.Instance.CancelRequestGroup(requestGroupId);
        }
    }

    public class BaseServer
    {
        private string m_requestGroup;

        protected BaseServer(RequestBaseBehaviour owner)
        {
            m_requestGroup = owner != null ? owner.requestGroupId : Guid.NewGuid().ToString();
        }

        public string GetRequestGroup()
        {
            return m_requestGroup;
        }
    }
}
