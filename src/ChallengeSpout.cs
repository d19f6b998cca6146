using UnityEngine;

/// <summary>
/// The challenge level's spout above the cup: on a retry it offers balls for a video, and it pours
/// the extra balls bought from the extra-balls popup or a watched video.
/// </summary>
public class ChallengeSpout : CentralSpout
{
    private const float SPOUT_HEIGHT = 3f;

    private bool m_wasBallsOffered;

    public void Configure(SpillzServerObjects.SpillzGameSettings settings, Transform cupContainer, BallSpawner spawner, bool isRetry)
    {
        Configure(settings, spawner);
        transform.position = cupContainer.position + Vector3.up * SPOUT_HEIGHT;
        m_wasBallsOffered = isRetry;
        m_spoutContainer.SetActive(isRetry);
        m_videoButton.SetActive(isRetry);
    }

    public void OnExtraBallsPopUpPressed()
    {
        BallSpawn(m_gameSettings.numBallsInChallengeSpout);
    }

    public bool GetWasBallsOffered()
    {
        return m_wasBallsOffered;
    }

    public void BallSpawn(int numBalls)
    {
        m_videoButton.SetActive(false);
        m_spoutContainer.SetActive(true);
        m_spoutObject.PlayAnimation(ANIM_TOPSPOUTIN, null);
        SpoutBalls(numBalls, m_ballSpawner, Die);
    }
}
