using Core.Audio;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Handles the logic for the spout that follows the cup in endless under certain conditions.
/// </summary>
public class EndlessCentralSpout : CentralSpout
{
    #region Constants
    /// <summary>
    /// The key to get the number of challenges played after the player sees the spout for the first time.
    /// </summary>
    private const string CHALLENGES_AFTER_SPOUT_SHOWN = "challenges_after_spout_shown";

    /// <summary>
    /// The key to get the number of challenges played this session
    /// </summary>
    private const string SESSION_CHALLENGES_PLAYED = "session_challenges_played";
    #endregion

    
    /// <summary>
    /// The height of the spout, relative to the cup.
    /// </summary>
    private const float ENDLESS_SPOUT_OFFSET = 8.0f;
    #region Constants
    /// <summary>
    /// The sound the pipe makes when it appears on screen.
    /// </summary>
    private const string AUDIO_PIPE_APPEARS = "pipeWhooshOn";

    /// <summary>
    /// The sound the pipe makes when it disappears 
    /// </summary>
    private const string AUDIO_PIPE_DISAPPEARS = "pipeWhooshOff";

    /// <summary>
    /// The pipe's calculated y position that remains constant no matter what happens to the cup.
    /// </summary>
    private Vector3 m_globalPosition = new Vector3();
    #endregion

    /// <summary>
    /// Monobehaviour update loop
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Stop it moving with the cup when it spouts
        if (m_isDisplaying)
        {
            // While it is displaying, the spout is held at the position it started at, instead of
            // moving with the cup.
            transform.position = m_globalPosition;
        }
    }

    /// <summary>
    /// Start spawning a fixed amount of balls using the pipe-shooting animation.
    /// </summary>
    /// <param name="cupTransform">
    /// Scene position of the cup used to calculate relative position of the endless pipe.
    /// </param>
    /// <param name="numBalls">Ball count to deploy.</param>
    public void StartSpout(Transform cupTransform, int numBalls)
    {
        // Don't start another pipe if it's still going.
        if (m_isDisplaying == true)
        {
            // A call made while the spout is displaying is ignored, and its balls are not queued.
            return;
        }

        // We are displaying, so set up our initial positions.
        m_isDisplaying = true;

        // Set the scene position
        transform.position = m_globalPosition = cupTransform.position + Vector3.up * ENDLESS_SPOUT_OFFSET;

        // Play audio shot for the appear animation.
        AudioManager.Instance.PlayOneShot(AUDIO_PIPE_APPEARS, (int)AudioManager.Channel.VFX, 1.0f);

        // Show the spout and play animations.
        m_spoutContainer.SetActive(true);
        m_spoutObject.PlayAnimation(ANIM_TOPSPOUTIN, null);
        SpoutBalls(numBalls, m_ballSpawner, OnFinishedSpawningBalls);
    }

    /// <summary>
    /// Called when the pipe has finished deploying balls.
    /// </summary>
    private void OnFinishedSpawningBalls()
    {
        // Play pipe disappearing sound cue.
        AudioManager.Instance.PlayOneShot(AUDIO_PIPE_DISAPPEARS, (int)AudioManager.Channel.VFX, 1.0f);

        // Play the disappearing animation and mark that the display is finished.
        Die();
        // The flag is cleared only after the balls finish, so another spout can start only then.
        m_isDisplaying = false;
    }
}
