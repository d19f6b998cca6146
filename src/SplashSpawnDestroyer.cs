using UnityEngine;

/// <summary>
/// Removes its own object once all children are gone.
/// </summary>
public class SplashSpawnDestroyer : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(transform.childCount == 0)
        {
            Destroy(this.gameObject);
        }
	}
}
