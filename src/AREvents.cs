/*
 * Static broadcast hub for three AR milestones: any code may subscribe to an event, and the
 * matching Send method raises it for every subscriber.
 */
using UnityEngine;

public class AREvents
{
    public delegate void BasicDelegate();

    public static event BasicDelegate SurfaceDetected;
    public static void SendSurfaceDetectedEvent()
    {
        // An event with no subscribers is null, so raising it would throw.
        if (SurfaceDetected != null)
        {
            SurfaceDetected();
        }
    }

    public static event BasicDelegate PlatformPlaced;
    public static void SendPlatformPlacedEvent()
    {
        if (PlatformPlaced != null)
        {
            PlatformPlaced();
        }
    }

    public static event BasicDelegate SurfaceLost;
    public static void SendSurfaceLostEvent()
    {
        if (SurfaceLost != null)
        {
            SurfaceLost();
        }
    }
}
