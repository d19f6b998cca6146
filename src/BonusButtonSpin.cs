/*
 * Shows or hides a video icon as requested, but always hides it when the device reports no network
 * reachability.
 */
using UnityEngine;

public class BonusButtonSpin : MonoBehaviour
{
    [SerializeField]
    private GameObject m_videoIcon;

    void Start()
    {
        
    }

    public void ShowVideoIcon(bool show)
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_videoIcon.SetActive(false);
        }
        else
        {
            m_videoIcon.SetActive(show);
        }    
    }
}
