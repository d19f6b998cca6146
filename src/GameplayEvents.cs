/*
 * Static gameplay events, each paired with a Send method that raises it. A Send call does nothing
 * while no handler is subscribed. Because the events are static, they keep their subscribers
 * referenced until those subscribers unsubscribe, even after the scene objects are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayEvents
{
    public delegate void GameEvent();
    
    public delegate void GamePausedDelegate(bool paused);

    public delegate void ShapePressedDelegate(Shape pressedShape);
    
    public delegate void ShapeInteractionDelegate(bool allowInteraction);

    public delegate void ShowNoConnectionDelegate(bool show);

    /*
     *  CATEGORY: Gameplay
     *  DESCRIPTION Event fired when a level is finished (end of level cinematic, celebration, etc..)
    */
    public static event GameEvent LevelFinished;

    public static void SendLevelFinishedEvent()
    {
        if (LevelFinished != null)
            LevelFinished();
    }

    /// <summary>
    /// The bool argument lets one handler cover both pausing and resuming.
    /// </summary>
    public static event GamePausedDelegate GamePaused;
    
    public static void SendGamePausedEvent(bool paused)
    {
        if (GamePaused != null)
            GamePaused(paused);
    }
    
    /// <summary>
    /// Each subscriber receives the pressed Shape, in subscription order.
    /// </summary>
    public static event ShapePressedDelegate ShapePressed;

    public static void SendShapePressedEvent(Shape pressedShape)
    {
        if (ShapePressed != null)
            ShapePressed(pressedShape);
    }
    
    /// <summary>
    /// SendShapeInteractionEvent raises this event, so handlers must subscribe to SetInteraction.
    /// </summary>
    public static event ShapeInteractionDelegate SetInteraction;
    
    public static void SendShapeInteractionEvent( bool allowInteraction)
    {
        if (SetInteraction != null)
            SetInteraction(allowInteraction);
    }

    /*
     *  CATEGORY: Gameplay
     *  DESCRIPTION Event fired to retry the level
    */

    public static event GameEvent LevelRetry;

    public static void SendLevelRetryEvent()
    {
        if (LevelRetry != null)
            LevelRetry();
    }

    /*
     *  CATEGORY: Gameplay
     *  DESCRIPTION Event fired when Playable Gameplay is finished
    */
    public static event GameEvent PlayableGameplayFinished;

    public static void SendPlayableGameplayFinishedEvent()
    {
        if (PlayableGameplayFinished != null)
            PlayableGameplayFinished();
    }
    
    /// <summary>
    /// One event covers both showing and hiding, selected by the bool argument.
    /// </summary>
    public static event ShowNoConnectionDelegate ShowNoConnection;

    public static void SendShowNoConnection(bool show)
    {
        if (ShowNoConnection != null)
            ShowNoConnection(show);
    }

}
