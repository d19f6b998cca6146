using Core.Utils;
using System.Collections;
using UnityEngine;

public class SplashSpawner : BaseBehaviour 
{	
    [SerializeField]
    private GameObject m_balls = null;
    [SerializeField]
    private float m_waitTime = 4.0f;

    //----------------------------------------------------------------
    private IEnumerator Start()
    {
        while(true)
        {
            Instantiate(m_balls, transform.parent);
            yield return new WaitForSeconds(m_waitTime);
        }
    }
}
