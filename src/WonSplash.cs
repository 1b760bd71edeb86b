using System.Collections;
using UnityEngine;

/// <summary>
/// The splash shown when a stage is won, before its remaining powers go off: the stars it will give light up one
/// after another.
/// </summary>
public class WonSplash : MonoBehaviour
{
    public GameObject[] Stars;
    public float StarInterval = 0.3f;
    public float StayTime = 1f;

    public IEnumerator Splash(int stars)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < Stars.Length; i++)
            Stars[i].SetActive(false);
        for (int i = 0; i < stars && i < Stars.Length; i++)
        {
            yield return new WaitForSeconds(StarInterval);
            Stars[i].SetActive(true);
        }
        yield return new WaitForSeconds(StayTime);
        gameObject.SetActive(false);
    }
}
