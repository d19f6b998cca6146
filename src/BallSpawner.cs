/*
 * Spawns batches of balls at random points inside the spawner's rectangle. Each ball's prefab is
 * chosen from the game mode, the level's ball type and the equipped ball theme. Each batch runs
 * through the SpawnBalls coroutine, which waits half a second, creates the balls, marks the
 * spawner as having spawned and then starts any registered callback.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;

public class BallSpawner : BaseBehaviour
{
    private const string BALL_THEME_CATEGORY = "balls";
    private const string BALL_SPAWN_VFX = "BallSpawnVFX";
    private const string STAR_SFX = "StarAwarded1";
    
    
    [SerializeField] private GameObject m_normalBall;
    [SerializeField] private GameObject m_triangleBall;
    [SerializeField] private int m_numBalls;

    [SerializeField] private Transform m_spawnTransform;

    private Transform m_spawnPoint;
    private bool m_spawnedBalls = false;
    private IEnumerator m_ballSpawnCallBack = null;

    private bool m_spawnWithVFX = false;
    
    public void Configure(Transform spawnPoint)
    {
        if (m_spawnTransform != null)
            m_spawnPoint = m_spawnTransform;

        m_spawnPoint = spawnPoint;
        StartCoroutine(SpawnBalls());
    }

    /// <summary>
    /// The flag is set after StartCoroutine yet still applies to this batch, because the coroutine
    /// first yields on its half-second wait before BallSpawn reads it.
    /// </summary>
    public void SpawnBalls(int ballCount, bool withVFX = false)
    {
        SetNumBalls(ballCount);
        StartCoroutine(SpawnBalls());
        m_spawnWithVFX = withVFX;
    }

    void BallSpawn()
    {
        // The spawner's transform must be a RectTransform, and its sizeDelta gives the area the
        // balls are scattered over.
        var rect = (RectTransform) transform;

        for (var i = 0; i < m_numBalls; ++i)
        {
            var ballPrefab = GetBallType();

            GameObject ball;
            if (MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE())
            {
                // On an FTUE level the ball comes from LevelManager, and the prefab picked above
                // is not used.
                ball = Instantiate(MonoSingleton<LevelManager>.Instance.GetFTUEBall(), m_spawnPoint, false);   
            }
            else
            {
                 ball = Instantiate(ballPrefab, m_spawnPoint, false);  
            }
            
            var pos = Vector3.zero;
            // Offsets are local to the spawner and centred on its pivot. With a 200 by 100
            // sizeDelta, x falls in -100..100 and y in -50..50 before TransformPoint turns them
            // into world space.
            pos.x = Random.Range(-rect.sizeDelta.x * 0.5f, rect.sizeDelta.x * 0.5f);
            pos.y =  Random.Range(-rect.sizeDelta.y * 0.5f, rect.sizeDelta.y * 0.5f);
            ball.transform.position = transform.TransformPoint(pos);

            if (m_spawnWithVFX)
            {
                var vfxPrefab = Resources.Load<GameObject>(BALL_SPAWN_VFX);
                var vfx = Instantiate(vfxPrefab);

                vfx.transform.position = transform.position;
                
                MonoSingleton<AudioManager>.Instance.PlayOneShot(STAR_SFX);
            }

            // Clearing the flag inside the loop means only the first ball of a batch gets the
            // effect and sound.
            m_spawnWithVFX = false;
        }
    }

    public bool HasSpawnedBalls()
    {
        return m_spawnedBalls;
    }

    public void SetNumBalls(int numBalls)
    {
        m_numBalls = numBalls;
    }

    public void SetBallSpawnCallBack(IEnumerator ballSpawnCallBack)
    {
        m_ballSpawnCallBack = ballSpawnCallBack;
    }

    IEnumerator SpawnBalls()
    {
        yield return new WaitForSeconds(0.5f);
        BallSpawn();

        m_spawnedBalls = true;

        // The callback is started once per batch, after all of that batch's balls have been
        // instantiated.
        if (m_ballSpawnCallBack != null)
            StartCoroutine(m_ballSpawnCallBack);
    }

    public Transform GetSpawnPoint()
    {
        return m_spawnPoint;
    }

    /// <summary>
    /// FTUE mode uses the normal ball. Challenge mode picks by the current level's ball type:
    /// themed for NORMAL, triangle for TRIANGLE and normal for anything else. Other modes use the
    /// themed ball.
    /// </summary>
    public GameObject GetBallType()
    {
        if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.FTUE)
        {
            return m_normalBall;
        }
        else if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.CHALLENGE)
        {
            var levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();

            switch (MonoSingleton<LevelManager>.Instance.GetBallType(false, levelIndex))
            {
                case LevelManager.BallType.NORMAL: return GetThemedBall();

                case LevelManager.BallType.TRIANGLE: return m_triangleBall;

                default: return m_normalBall;
            }
        }
        else
        {
            return GetThemedBall();

        }
    }

    private GameObject GetThemedBall()
    {
        SpillzInventoryItemBall ball = (SpillzInventoryItemBall) MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(BALL_THEME_CATEGORY);

        if (ball != null)
        {
            if (ball.themeItemList.Length > 1)
            {
                // The int overload excludes its upper bound, so with three theme items the index
                // is 0, 1 or 2.
                var randomIndex = Random.Range(0, ball.themeItemList.Length);

                return ball.themeItemList[randomIndex];
            }

            return ball.themeItemList[0];
        }
        
        return m_normalBall;
    }
}
