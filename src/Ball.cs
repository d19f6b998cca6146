/*
 * Controls one physics ball, which may run on a 2D or a 3D rigidbody. A ball with no UI image is
 * treated as the AR variant. On wake it stores the 2D body's default gravity and drag, copies its
 * physics materials, picks a random tint and subscribes to settings updates so that a per-level
 * bounciness modifier follows the current difficulty. InTheCup and OutOfTheCup switch the copied
 * materials between in-cup and out-of-cup bounciness and friction from the ball settings, with
 * bounciness scaled by the modifier. Hits on non-ball objects above a speed threshold play a
 * random impact sound, while ball-to-ball hits are left to other code.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Evrario.Utils;

public class Ball : SpillzBaseBehaviour
{
    [SerializeField]
    private Image m_ballImage;
    private Rigidbody2D m_rigidBody2D;
    private Rigidbody m_rigidBody;
    private CircleCollider2D m_coll;
    private PolygonCollider2D m_pollyColl;
    /// <summary>
    /// Multiplies in-cup and out-of-cup bounciness but not friction; it stays 1 until a difficulty
    /// level supplies a value, and AR balls never change it.
    /// </summary>
    private float m_bouncinessModifier = 1.0f;

    [SerializeField]
    private Color[] m_ballColors;

    /// <summary>
    /// Captured from the 2D body in Awake so that RestoreGravityScale can undo SetGravityScale;
    /// both values stay 0 when there is no 2D body.
    /// </summary>
    private float m_defaultGravityScale;
    private float m_defaultLinearDrag;
    private SpillzServerObjects.SpillzGameSettings m_settings;

    /// <summary>
    /// Impacts with a relative speed below 2 are silent; 3D impact speeds are scaled before this
    /// test.
    /// </summary>
    private const float MIN_IMPACT_FOR_BALL_SFX = 2f;

    private string[] ballCollisionSFX = new string[] { "ballCollision1", "ballCollision2", "ballCollision3",
        "ballCollision4", "ballCollision5", "ballCollision6", "ballCollision7", "ballCollision8"};

    /// <summary>
    /// True when no ball image is assigned; AR balls skip the random tint and the difficulty
    /// bounciness lookup.
    /// </summary>
    private bool m_isAR;

    protected override void Awake()
    {
        base.Awake();

        m_rigidBody = GetComponent<Rigidbody>();
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        m_coll = GetComponent<CircleCollider2D>();
        m_pollyColl = GetComponent<PolygonCollider2D>();

        if(m_rigidBody2D != null)
        {
            m_defaultGravityScale = m_rigidBody2D.gravityScale;
            m_defaultLinearDrag = m_rigidBody2D.drag;
        }

        // Each ball takes its own copies of its physics materials, so InTheCup and OutOfTheCup
        // change this ball alone and not every ball sharing the asset.
        if (m_rigidBody2D != null && m_rigidBody2D.sharedMaterial != null)
        {
            m_rigidBody2D.sharedMaterial = Instantiate(m_rigidBody2D.sharedMaterial);
        }
        if (m_coll != null && m_coll.sharedMaterial != null)
        {
            m_coll.sharedMaterial = Instantiate(m_coll.sharedMaterial);
        }
        if (m_pollyColl != null && m_pollyColl.sharedMaterial != null)
        {
            m_pollyColl.sharedMaterial = Instantiate(m_pollyColl.sharedMaterial);
        }

        m_isAR = (m_ballImage == null);

        if(m_ballImage)
        {
            SetRandomBallColor();
        }

        // Subscribing and then calling the handler once fills m_settings right away, so cup
        // transitions can read it before the first update event arrives.
        EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        HandleRecievedGameSettings();
    }

    protected override void OnDestroy()
    {
        EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        // The material copies made in Awake go with the ball.
        if (m_rigidBody2D != null)
        {
            Destroy(m_rigidBody2D.sharedMaterial);
        }
        if (m_coll != null)
        {
            Destroy(m_coll.sharedMaterial);
        }
        if (m_pollyColl != null)
        {
            Destroy(m_pollyColl.sharedMaterial);
        }
    }

    /// <summary>
    /// Reloads the settings and then recomputes the modifier; it runs once in Awake and again on
    /// every settings update.
    /// </summary>
    private void HandleRecievedGameSettings()
    {
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings();

        SetBouncinessModifier();
    }

    private void SetBouncinessModifier()
    {
        //updates bounciness modifier for level with settings saved in this class
        if (!m_isAR)
        {
            // The lookup is skipped only when the level is both endless and a daily challenge and
            // the settings do not allow challenge values in endless. In that case the earlier
            // modifier is kept.
            if (!MonoSingleton<LevelManager>.Instance.IsCurrentLevelEndless() || !MonoSingleton<LevelManager>.Instance.IsDailyChallenge()
                || m_settings.difficultySettings.difficultyUseChallengeSettingsInEndless)
            {
                // The current difficulty level indexes difficultyLevels directly, so the list
                // needs an entry for every level the manager can report.
                int currentLevelIndex = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel();
                float currentBounciness = m_settings.difficultySettings.difficultyLevels[currentLevelIndex].bounciness;
                m_bouncinessModifier = currentBounciness;
            }
        }
    }

    private void SetRandomBallColor()
    {
        // Next(0, n) returns 0 to n-1, so with 4 colours the index is 0 to 3; m_ballColors must
        // hold at least one colour.
        int numBallColours = m_ballColors.Length;
        System.Random rand = new System.Random();
        int randomColour = rand.Next(0, numBallColours);

        m_ballImage.color = m_ballColors[randomColour];
    }

    /// <summary>
    /// Adds the change to each body present; a ball with both a 2D and a 3D body gets it on both.
    /// </summary>
    public void AddVelocity2D(Vector2 dVel)
    {
        if (m_rigidBody2D)
        {
            Vector2 velocity = m_rigidBody2D.velocity;
            velocity += dVel;
            m_rigidBody2D.velocity = velocity;
        }
        if (m_rigidBody)
        {
            // Only x and y change; the 3D body keeps its z velocity.
            Vector3 velocity = m_rigidBody.velocity;
            velocity += (Vector3)dVel;
            m_rigidBody.velocity = velocity;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.GetComponent<Ball>() != null )
        {
            return;//this is handled by the CupGameManager
        }

        // Relative velocity gives the closing speed of the two objects, so hitting a moving object
        // counts both motions.
        float mag = col.relativeVelocity.magnitude;

        CollisionSFX( mag );
    }

    private void OnCollisionEnter( Collision col )
    {
        if( col.gameObject.GetComponent<Ball>() != null)
        {
            return;//this is handled by the CupGameManager
        }

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX( mag * Shape.IMPACT_SPEED_MODIFIER_FOR_AR); //sounds more natural, modify settings later if needed
    }

    /// <summary>
    /// Both collision paths end here: an impact below MIN_IMPACT_FOR_BALL_SFX returns early,
    /// otherwise one of the eight clips is chosen uniformly, because the int Range excludes its
    /// upper bound and gives 0 to 7.
    /// </summary>
    private void CollisionSFX( float mag )
    {
        if(mag < MIN_IMPACT_FOR_BALL_SFX)
        {
            return;
        }

        int randomNumber = UnityEngine.Random.Range(0, ballCollisionSFX.Length);

        MonoSingleton<AudioManager>.Instance.PlayOneShot(ballCollisionSFX[randomNumber], (int)AudioManager.AudioIndex.BALL, 1.0f);
    }

    public void InTheCup()
    {
        // Only balls with a 2D body change material, and never in an FTUE level or in menu mode.
        if( m_rigidBody2D && !MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE()
            && MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.MENU )
        {
            int ballTypeIndex = 0; 

            // Endless always uses ballSettings entry 0; other modes use the level's ball type,
            // cast to int, as the index.
            if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.ENDLESS)
            {
                ballTypeIndex = 0; //all endless is from 0
            }
            else
            {
                ballTypeIndex = (int)MonoSingleton<LevelManager>.Instance.GetBallType(false, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            }

            if ( m_coll)
            {
                // With inCupBounciness 0.4 and a modifier of 1.5 the collider gets 0.6; friction
                // is copied unscaled. The collider is switched off while the material is edited
                // and switched back on afterwards.
                m_coll.enabled = false;
                // The ball's own material copies are changed, and bounciness includes the
                // per-level modifier.
                m_coll.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupBounciness * m_bouncinessModifier;
                m_coll.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupFriction;
                m_coll.enabled = true;

                // The rigidbody's own material copy gets the same pair, so it stays in step with
                // the collider.
                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupFriction;
            }
            else if (m_pollyColl)
            {
                m_pollyColl.enabled = false;
                m_pollyColl.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupBounciness * m_bouncinessModifier;
                m_pollyColl.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupFriction;
                m_pollyColl.enabled = true;

                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].inCupFriction;
            }
        }
    }

    /// <summary>
    /// Mirrors InTheCup with the out-of-cup values and the same guards, so an FTUE or menu ball
    /// keeps whatever material it already had.
    /// </summary>
    public void OutOfTheCup()
    {
        if(m_rigidBody2D && !MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE() 
            && MonoSingleton<LevelManager>.Instance.GetGameMode() != LevelManager.GameMode.MENU )
        {
            int ballTypeIndex = 0;

            if( MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.ENDLESS)
            {
                ballTypeIndex = 0; //all endless is from 0
            }
            else
            {
                ballTypeIndex = (int)MonoSingleton<LevelManager>.Instance.GetBallType(false, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            }

            if ( m_coll)
            {
                m_coll.enabled = false;
                m_coll.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupBounciness * m_bouncinessModifier;
                m_coll.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupFriction;
                m_coll.enabled = true;

                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupFriction;
            }
            else if (m_pollyColl)
            {
                m_pollyColl.enabled = false;
                m_pollyColl.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupBounciness * m_bouncinessModifier;
                m_pollyColl.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupFriction;
                m_pollyColl.enabled = true;

                m_rigidBody2D.sharedMaterial.bounciness = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupBounciness * m_bouncinessModifier;
                m_rigidBody2D.sharedMaterial.friction = m_settings.gamePlaySettings.ballSettings[ballTypeIndex].outCupFriction;
            }

        }
    }

    /// <summary>
    /// Has no effect on 3D-only balls; RestoreGravityScale puts back the values captured in Awake.
    /// </summary>
    public void SetGravityScale(float scale, float linearDrag)
    {
        if(m_rigidBody2D)
        {
            m_rigidBody2D.gravityScale = scale;
            m_rigidBody2D.drag = linearDrag;
        }
    }

    public void RestoreGravityScale()
    {
        if(m_rigidBody2D)
        {
            m_rigidBody2D.gravityScale = m_defaultGravityScale;
            m_rigidBody2D.drag = m_defaultLinearDrag;
        }
    }
}
