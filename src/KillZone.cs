/*
 * When an object leaves this trigger, a ball is destroyed outright; otherwise a shape is removed
 * through KillShape.
 */
using UnityEngine;

public class KillZone : MonoBehaviour 
{
	private void OnTriggerExit2D(Collider2D other) 
	{
        Ball ball = other.gameObject.GetComponent<Ball>();

        // Balls are checked first, so an object that has both components is only destroyed.
        if (ball)
        {
            Destroy(ball.gameObject);
        }
        else
        {
            Shape shapeToKill = other.gameObject.GetComponent<Shape>();

            if (shapeToKill)
            {
                shapeToKill.KillShape ();
            }
        }
	}
}
