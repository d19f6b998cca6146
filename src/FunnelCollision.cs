/*
 * Trigger that calls OnMouseDown on any Shape entering it, as if the player had tapped that shape.
 */
using UnityEngine;

public class FunnelCollision : MonoBehaviour
{
    #region Variables

    [SerializeField] private GameObject m_VFX = null;
    
    #endregion

    #region Event functions
    private void OnTriggerEnter2D(Collider2D other) 
    {
        Shape shapeToKill = other.gameObject.GetComponent<Shape>();

        // Unity's bool conversion is false for a missing or destroyed component.
        if (shapeToKill)
        {
            shapeToKill.OnMouseDown ();
        }
    }
    #endregion
}
