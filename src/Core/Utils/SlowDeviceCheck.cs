/*
 * Classifies the device as slow or normal by averaging its frame rate over a configured number of
 * frames, and saves the result to PlayerPrefs together with the threshold used. Callers ask
 * IsCheckNeeded, then pass any MonoBehaviour to StartCheck to run the measuring coroutine. The
 * static s_deviceType is shared by all methods; UNKNOW means the saved state has not been read
 * yet. IsSlowDevice reports true for every state but NORMAL, including while a check is still
 * running.
 */
using Evrario;
using EvrarioObjects;
using UnityEngine;

namespace Core.Utils
{
    public class SlowDeviceCheck
    {
        static float s_deltaTime;
        static float s_avgFPS;
        
        private const int CALCULATING = -3;
        private const int UNKNOW = -2;
        private const int NOTCALCULATED = -1;
        private const int SLOW = 0;
        private const int NORMAL = 1;
        private static int s_deviceType = UNKNOW;

        private const string KEY_TYPE = "device_speed_check";
        private const string KEY_THRESHOLD = "device_speed_framerate";
        private const int THRESHOLD = 28;
        private const int FRAME_TEST = 100;

        /// <summary>
        /// Reads PlayerPrefs only once, while the state is UNKNOW. A saved result is discarded, and
        /// the state set back to NOTCALCULATED, when it was measured against a different threshold
        /// than the current setting. A missing saved threshold defaults to the current one, so the
        /// result is kept.
        /// </summary>
        private static void CheckDeviceType()
        {
            if (s_deviceType == UNKNOW)
            {
                s_deviceType = PlayerPrefs.GetInt(KEY_TYPE, NOTCALCULATED);
                if (s_deviceType != NOTCALCULATED)
                {
                    GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
                    int threshold = gameSettings.slowDeviceCheckSettings.slowDeviceFrameThreshold;
                    int savedThreshold = PlayerPrefs.GetInt(KEY_THRESHOLD, threshold);
                    if (savedThreshold != threshold)
                    {
                        s_deviceType = NOTCALCULATED;
                    }
                }
            }
        }

        public static bool IsSlowDevice()
        {
            CheckDeviceType();
            return s_deviceType != NORMAL;
        }

        public static bool IsCheckNeeded()
        {
            CheckDeviceType();
            return s_deviceType == NOTCALCULATED;
        }

        public static void StartCheck(MonoBehaviour checkerObject)
        {
            // CALCULATING keeps CheckDeviceType from reloading prefs, so IsCheckNeeded stays false
            // during the run.
            s_deviceType = CALCULATING;
            checkerObject.StartCoroutine(Update());
        }

        static System.Collections.IEnumerator Update()
        {
            GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
            int threshold = gameSettings.slowDeviceCheckSettings.slowDeviceFrameThreshold;
            int count = gameSettings.slowDeviceCheckSettings.slowDeviceFrameCountTest;

            for (int frame = 1; frame <= count; frame++)
            {
                // Smooths the frame time from the first frame's, moving 10% toward each new sample.
                // For example, 0.02 s and then a 0.03 s frame gives 0.021 s.
                s_deltaTime += (Time.deltaTime - s_deltaTime) * (frame == 1 ? 1f : 0.1f);
                float fps = 1.0f / s_deltaTime;
                // Running mean of the per-frame FPS, e.g. an average of 50 and a new 40 at frame 2
                // gives 45. At frame 1 both values are overwritten, so a repeated check starts
                // fresh.
                s_avgFPS = (s_avgFPS * (frame - 1) + fps) / frame;
                yield return null;
            }

            // If the frame count setting is 0 or less the loop never runs and the previous average
            // is compared.
            if (s_avgFPS < threshold)
            {
                s_deviceType = SLOW;
            }
            else
            {
                s_deviceType = NORMAL;
            }
            Debug.Log("Check finished " + Time.frameCount);
            Debug.Log("Device type " + s_deviceType);
            PlayerPrefs.SetInt(KEY_TYPE, s_deviceType);
            PlayerPrefs.SetInt(KEY_THRESHOLD, threshold);
        }
    }
}
