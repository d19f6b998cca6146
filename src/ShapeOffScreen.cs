using UnityEngine;

public class ShapeOffScreen : MonoBehaviour
{
    /// <summary>
    /// Kills a shape only when it leaves through the side above this border; the direction is taken
    /// from centre to centre.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {       
		Shape shape = other.gameObject.GetComponent<Shape>();

		//Cache the results
		Vector3 shapeToBorderDirection = (other.gameObject.transform.position - gameObject.transform.position).normalized;

        if (shape != null && shapeToBorderDirection.y>0)
        {
			shape.KillShape();
        }
    }
}
