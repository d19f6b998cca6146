using UnityEngine;

/// <summary>
/// Any object tagged Ball that enters this trigger is destroyed at once.
/// </summary>
public class SplashCollider : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Ball")
        {
            Destroy(other.gameObject);    //just destroy
        }
    }
}
