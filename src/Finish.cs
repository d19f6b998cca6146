/*
 * Sends the level-finished event once, the first time an object tagged "Cup" enters either a 2D or
 * a 3D trigger.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Shared by both handlers, so a cup touching both kinds of collider still reports only once.
    /// </summary>
    private bool m_hasTriggered = false;

    #endregion

    #region Event functions

    private void OnTriggerEnter2D ( Collider2D other )
    {
        if ( other.tag == "Cup" && !m_hasTriggered )
        {
            GameplayEvents.SendLevelFinishedEvent ();
            m_hasTriggered = true;
        }
    }

    private void OnTriggerEnter ( Collider other )
    {
        if ( other.tag == "Cup" && !m_hasTriggered )
        {
            GameplayEvents.SendLevelFinishedEvent ();
            m_hasTriggered = true;
        }
    }
    #endregion
}
