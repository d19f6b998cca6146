// Stands in for the AppsFlyer attribution SDK: calls are logged, nothing is sent.
using UnityEngine;

public static class AppsFlyer
{
    public static void initSDK(string devKey, string appId)
    {
        Debug.Log("AppsFlyer: init " + appId);
    }

    public static void startSDK()
    {
        Debug.Log("AppsFlyer: start");
    }
}
