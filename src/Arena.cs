/*
 * Sets up the arena's cup, ball spawner, level and an optional boss hand, and rewires them when
 * the cup is replaced. Configure and SwapCup both configure the cup against the level's transform,
 * or against the ball spawn point when there is no level. Both then take the cup's spawner, so
 * spawner always belongs to the latest cup.
 */
using Core.Utils;
using Spillz;
using SpillzServerObjects;
using UnityEngine;

public class Arena : BaseBehaviour
{
    [SerializeField] protected Transform m_levelContainer;
    [SerializeField] protected CentralSpout m_centralSpout;

    [SerializeField] private BossHand m_bossPrefab;

    [SerializeField] protected Transform m_ballSpawnPoint;
    [SerializeField] protected GameObject m_helperCup;

    protected BallSpawner m_spawner;
    protected Cup m_cup;
    protected Level m_level;

    private BossHand m_boss;

    public BallSpawner spawner => m_spawner;
    public Cup cup => m_cup;
    public Level level => m_level;

    /// <summary>
    /// The cup must be non-null. A boss hand is created only for boss levels that have a boss
    /// prefab assigned. The spawner is taken before that check, so an empty prefab still leaves a
    /// usable cup and spawner.
    /// </summary>
    public virtual void Configure(Cup cup, Level level)
    {
        m_cup = cup;
        m_level = level;

        if (m_level != null)
            m_cup.Configure(m_level.transform);
        else
            m_cup.Configure(m_ballSpawnPoint);

        m_spawner = m_cup.GetBallSpawner();

        if (level != null && level.IsBossLevel())
        {
            if (m_bossPrefab == null)
                return;

            var settings = level.GetBossSettings();

            m_boss = Instantiate(m_bossPrefab, transform); 
            
            m_boss.Configure(settings, level.GetShapes(), level.GetBossArea(), m_cup);
        }
    }

    protected void RemoveCurrentCup()
    {
        // Destroy takes effect at the end of the frame, so the old cup and its balls still exist
        // until then.
        Destroy(m_cup.gameObject);

        var ballList = GetComponentsInChildren<Ball>();

        foreach (var ball in ballList)
        {
            Destroy(ball.gameObject);
        }
    }

    public virtual void SwapCup()
    {
        RemoveCurrentCup();
        
        // load another cup.
        var cup = Instantiate(m_helperCup, level.GetCupContainer(), false);
        // The helper cup prefab must carry a Cup component. The new instance sits under the
        // level's cup container and keeps its prefab-local placement.
        m_cup = cup.GetComponent<Cup>();
            
        if (m_level != null)
            m_cup.Configure(m_level.transform);
        else
            m_cup.Configure(m_ballSpawnPoint);
            
        m_spawner = m_cup.GetBallSpawner();
        
        if(m_boss!= null)
            m_boss.SetCup(m_cup);
    }

    public BallSpawner GetChallengeBallSpawner()
    {
        return m_spawner;
    }

    public Transform GetLevelContainer()
    {
        return m_levelContainer;
    }

    public CentralSpout GetCentralSpout()
    {
        return m_centralSpout;
    }
    
    public void RemoveChallengeSpout()
    {
        m_centralSpout.Die();
    }
}
