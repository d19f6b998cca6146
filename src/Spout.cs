using UnityEngine;
using System.Collections;
using Core.Audio;
using Core.Utils;

/// <summary>
/// Pours balls from a spawn point one at a time and fires m_onFinish once when all have settled.
/// </summary>
public class Spout : BaseBehaviour 
{
    private const float SPAWN_REPEAT_DELAY = 0.1f;
    protected const string SPOUT_BALLS_SFX = "extraBalls";
    
    [SerializeField]
	private GameObject m_spawnPos = null;
	[SerializeField]
	private GameObject m_ballPrefab    = null;
	[SerializeField]
	private GameObject m_collision     = null;
    [SerializeField]
    protected GameObject m_videoButton = null;
    
    //----------------------------------------------------------------
    protected System.Action m_onFinish;

    //--------------------------------------------------------------------------
    protected bool m_spawningBalls;
    protected SpillzServerObjects.SpillzGameSettings m_gameSettings;

    //----------------------------------------------------------------
    protected IEnumerator SpawnBalls(int numBalls, BallSpawner spawner)
	{
		m_spawningBalls = true;
        
        for (int i=0;i<numBalls;i++)
		{
            //Spawn in the balls
            GameObject ball = Instantiate(spawner.GetBallType(), spawner.GetSpawnPoint(), false);

            ball.transform.position = m_spawnPos.transform.position;
			// Sibling index 1 keeps each new ball just above the first child in draw order.
			ball.transform.SetSiblingIndex(1);

			yield return new WaitForSeconds(SPAWN_REPEAT_DELAY);
		}

		// Extra wait proportional to the count, e.g. 20 balls wait another 2 seconds before the
		// spout counts as finished.
		yield return new WaitForSeconds(SPAWN_REPEAT_DELAY * numBalls);
		m_spawningBalls = false;

        //Invoke on finish
        if (m_onFinish != null)
        {
            // Cleared before the call so a callback runs only once and a pour it starts keeps its
            // own onFinish.
            System.Action onFinish = m_onFinish;
            m_onFinish = null;
            onFinish();
        }
    }

    //----------------------------------------------------------------
    public bool IsSpawningBalls()
    {
        return m_spawningBalls;
    }
	
	//----------------------------------------------------------------
	public void SpoutBalls(int numBalls, BallSpawner spawner, System.Action onFinish)
	{
        // Requests made while pouring are dropped, including their onFinish.
        if (!m_spawningBalls)
        {
            m_onFinish = onFinish;

            StartCoroutine(SpawnBalls(numBalls, spawner));
            StartCoroutine(SpoutBallsSFXAfterADelay());
        }
    }

    //----------------------------------------------------------------
    protected IEnumerator SpoutBallsSFXAfterADelay()
    {
        yield return new WaitForSeconds(GetSpoutSFXDelay());

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SPOUT_BALLS_SFX, (int)Core.Audio.AudioManager.Channel.VFX, 1f);
    }

    //----------------------------------------------------------------
    protected virtual float GetSpoutSFXDelay()
    {
        return 0;
    }

    //----------------------------------------------------------
    protected IEnumerator DisableFunnelCollision()
	{
		m_collision.SetActive(true);
        yield return new WaitForSeconds(SpillzGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.funnelDestoryTimer);
        m_collision.SetActive(false);
    }
}
