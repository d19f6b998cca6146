/*
 * Screen that can hide or show its serialized XPBar object; when no bar is assigned, HideXPBar
 * does nothing.
 */
using UnityEngine;

namespace UI
{
    public class XPBarScreen : Screen
    {
        [SerializeField] protected XPBar m_XPBarGO;

        public void HideXPBar(bool hide)
        {
            if (m_XPBarGO != null)
            {
                m_XPBarGO.gameObject.SetActive(!hide);
            }
        }
    }
}
