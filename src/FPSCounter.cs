/*
 * Shows frame time and fps on a TextMeshPro label: Update smooths the frame time, and OnGUI
 * derives fps, tracks min, max and average, and refreshes the text.
 */
using TMPro;
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    private float m_deltaTime;
    /// <summary>
    /// Starts high so that the first reading, capped at 120, replaces it.
    /// </summary>
    private float m_minFPS = 400;
    private float m_maxFPS;
    private float m_avgFPS;
    private int m_counter;

    private int m_updateFrameCounter = 0;
    private int m_displayEveryFrames = 6;

    [SerializeField]
    TextMeshProUGUI m_fpsText;

    private void Update()
    {
        // Exponential smoothing with factor 0.1, starting from the first frame's time; a steady
        // 16.7 ms frame reads 60 fps.
        m_deltaTime += (Time.deltaTime - m_deltaTime) * (m_deltaTime == 0f ? 1f : 0.1f);
    }

    void OnGUI()
    {
        // Unity may call OnGUI several times per frame, so this counts GUI calls, not frames.
        m_counter += 1;

        float msec = m_deltaTime * 1000.0f;
        float fps = 1.0f / m_deltaTime;

        if (fps > 120)
        {
            fps = 120;
        }

        if (fps < m_minFPS)
        {
            m_minFPS = fps;
        }

        if (fps > m_maxFPS)
        {
            m_maxFPS = fps;
        }

        // Running mean over all calls: an average of 60 after 3 calls plus a new 40 gives (180 +
        // 40) / 4 = 55.
        m_avgFPS = (m_avgFPS * (m_counter - 1) + fps) / m_counter;
        if (m_updateFrameCounter < m_displayEveryFrames)
        {
            m_updateFrameCounter++;
        }
        else
        {
            m_updateFrameCounter = 0;

            m_fpsText.text = string.Format("{0:0.0} ms (now:{1:0.} min:{2:0.} max:{3:0.} avg: {4:0.} fps)",
            msec, fps, m_minFPS, m_maxFPS, m_avgFPS);
        }
    }
}
