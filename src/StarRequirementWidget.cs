using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the ball count needed for each star and plays lose or gain animations as the cup count
/// crosses thresholds.
/// </summary>
public class StarRequirementWidget : BaseBehaviour
{
    [SerializeField] UIAnimator[] m_starAnimators = null;
    [SerializeField] Text[] m_starTexts = null;

    private const string ANIM_STARLOSE = "StarLose";
    private const string ANIM_STARENTRY   = "StarEntry";
    private const string ANIM_STARGAIN = "StarGain";

    private int[]     m_starRequirements;
    private bool[]    m_hasLostStarArray;
    private Level     m_level;
    private Arena     m_arena;

    private int m_balls;

    private int m_currentStars = 3;

    public void Configure(Arena arena)
    {
        m_arena = arena;
        m_level = arena.level;

        // Starts at full stars so the first change in Update registers as a loss.
        m_currentStars = m_starAnimators.Length;
        m_hasLostStarArray = new bool[m_starAnimators.Length];

        // Entry animations and texts are skipped when inactive, but the lost flags are still reset
        // by array creation.
        if (gameObject.activeInHierarchy)
        {
            for (int i = 0; i < m_starAnimators.Length; i++)
            {
                m_starAnimators[i].PlayAnimation(ANIM_STARENTRY);
                m_starTexts[i].text = m_level.GetStarRequirement(i).ToString();
                m_hasLostStarArray[i] = false;
            }
        }
    }

    protected override void Update()
    {
        m_balls = m_arena.cup.GetNumBallsInCup();
        // An empty cup never changes the stars, so the display holds its last state at zero balls.
        if(m_balls>0)
        {
            int newStars = m_level.GetStarReward(m_balls);
            if(newStars != m_currentStars)
            {
                RefreshStars(newStars);
            }
        }
    }

    void RefreshStars(int starReward)
    {
        //go through each star
        for(int i=0 ; i<m_starAnimators.Length ; i++)
        {
            if(i < starReward)
            {
                if (m_hasLostStarArray[i])
                {
                    m_hasLostStarArray[i] = false;

                    m_starAnimators[i].PlayAnimation(ANIM_STARGAIN);
                }

                m_starTexts[i].text = m_level.GetStarRequirement(i).ToString();
            }
            else if (!m_hasLostStarArray[i])
            {
                m_hasLostStarArray[i] = true;

                m_starAnimators[i].PlayAnimation(ANIM_STARLOSE);
            }
        }

        m_currentStars = starReward;
    }

    public int GetCurrentStars()
    {
        return m_currentStars;
    }
}
