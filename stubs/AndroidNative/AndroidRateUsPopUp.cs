// Stand-in for Android Native's AndroidRateUsPopUp and AndroidDialogResult (device stand-in): the rate prompt is logged and answers REMIND on the next frame.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
    RATED,
    REMIND
}

public class AndroidRateUsPopUp : MonoBehaviour
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
    {
        Debug.Log("Rate prompt: " + title + " - " + message + " (" + url + ") [" + yes + " / " + later + " / " + no + "]");
        GameObject go = new GameObject("AndroidRateUsPopUp");
        DontDestroyOnLoad(go);
        return go.AddComponent<AndroidRateUsPopUp>();
    }

    void Start()
    {
        Debug.Log("Rate prompt answered " + AndroidDialogResult.REMIND);
        if (ActionComplete != null)
            ActionComplete(AndroidDialogResult.REMIND);
        Destroy(gameObject);
    }
}
