/*
 * A singleton whose recording calls do nothing: Init and ShowRecording are empty, and the start
 * and stop calls return false. Only the two analytics methods act, each forwarding one named event
 * and its parameters to Dispatcher.
 */
using Core.Utils;
using Core.Analytics;

public class EveryplayManager : MonoSingleton<EveryplayManager>
{
    protected override void Init()
    {
        // Currently not supported
    }

    public bool StartRecording()
    {
        // Currently not supported
        return false;
    }

    public bool StopRecording()
    {
        // Currently not supported
        return false;
    }

    public void ShowRecording()
    {
	    // Currently not supported
    }

    public void SendReplayPressedAnalyticEvent(string method)
    {
        Dispatcher.SendEvent("replay_moment_clicked", "method", method);
    }

    public void SendUploadAnalyticEvent(string method, int videoID)
    {
        Dispatcher.SendEvent("replay_moment_shared",
                             new Dispatcher.Param { name = "method", value = method },
                             new Dispatcher.Param { name = "video_id", value = videoID });
    }
}
