using UnityEngine;

public class ShapeOnScreen : MonoBehaviour
{
    /// <summary>
    /// Empty handler; entering the screen has no effect.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {       
	
    }
}
