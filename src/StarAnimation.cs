using UnityEngine;

/// <summary>
/// Forwarded from an animation event so the widget learns which star finished animating.
/// </summary>
public class StarAnimation : Core.Utils.BaseBehaviour
{
    [SerializeField] private StarsWidget m_starsWidget = null;
    [SerializeField] private int m_starID = 0;
    //--------------------------------------------------------------
    // Animation Events
    //--------------------------------------------------------------
    public void AnimEventOnFinish()
    {
        m_starsWidget.OnStarFinished(m_starID);
    }
}
