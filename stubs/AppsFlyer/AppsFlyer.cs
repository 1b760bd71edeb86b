// Stand-in for the AppsFlyer plugin's AppsFlyer (analytics stand-in): the settings it is given are logged, nothing is sent.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAndroidIdData(string androidId)
    {
        Debug.Log("AppsFlyer: android id " + androidId);
    }

    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: dev key set");
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: app id " + appId);
    }
}
