// Stand-in for Ultimate Mobile's UM_ShareUtility (device stand-in): no share sheet is here, so sharing is logged.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Debug.Log("Share: " + caption + " - " + message + (texture != null ? " (with a picture)" : ""));
    }
}
