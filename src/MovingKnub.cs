/*
 * Starts the MovingKnub animator state on Start; PlaySFX plays a one-shot on the 3D gameplay
 * channel, with its volume scaled by the camera tracker's distance attenuation for this object's
 * position.
 */
using Core.Audio;
using UnityEngine;

public class MovingKnub : Knub
{
    const string ANIM_NAME = "MovingKnub";
    const string SFX_PAUSE_OPEN = "pause";
    protected override void Start()
    {
        base.Start();
        Animator ani = GetComponent<Animator>();
        ani.Play(ANIM_NAME);
    }

    public void PlaySFX()
    {
        CameraTracker ct = LevelManager.Instance.GetCameraTracker();
        float distanceAttenuation = ct.AudioDistanceAttenuation(this.gameObject.transform.position);
        AudioManager.Instance.PlayOneShot(SFX_PAUSE_OPEN, (int)AudioManager.AudioChannel.GamePlay3D, distanceAttenuation);
    }

}
