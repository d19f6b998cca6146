/*
 * When its animation ends, pauses 3D gameplay audio and stops scaled game time.
 */
using Core.Audio;
using UnityEngine;

public class PausePopUp : MonoBehaviour
{
    public void OnAnimationFinished()
    {
        AudioManager.Instance.PauseChannel((int)AudioManager.AudioChannel.GamePlay3D, 0f);
        Time.timeScale = 0;
    }
}
