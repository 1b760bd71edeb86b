/*
 * Waits by real time, so Time.timeScale, even at zero, does not stretch it.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtil {
    public static IEnumerator WaitForRealSeconds(float time){
     float start = Time.realtimeSinceStartup;
     while (Time.realtimeSinceStartup < start + time){
          yield return null;
     }
 }
}
