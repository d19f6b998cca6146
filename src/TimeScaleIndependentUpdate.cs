using UnityEngine;

/// <summary>
/// Keeps the frame's delta time without Time.timeScale, for things that run while the game is paused.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
    public float deltaTime { get; private set; }

    protected virtual void Update()
    {
        deltaTime = Time.unscaledDeltaTime;
    }
}
