/*
 * Destroys any ball whose collider leaves this object's 2D trigger.
 */
using UnityEngine;

public class BallOffScreen : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D other)
    {
        var ball = other.gameObject.GetComponent<Ball>();
        if (ball)
            Destroy(ball.gameObject);
    }
}
