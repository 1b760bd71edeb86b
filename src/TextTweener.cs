/*
 * Animates a numeric Text from its current value to a target integer, with a duration that grows
 * with the distance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

[RequireComponent(typeof(Text))]
public class TextTweener : MonoBehaviour {
    public float MinDuration = 0.5f;
    public float MaxDuration = 1.5f;
    public float Speed = 1000f;

    private Tween currentTween;

    public void Awake() {
        currentTween = DOTween.Sequence();
    }

    public float SetNumber(int dest) {
        if (!currentTween.IsComplete()){
            currentTween.Kill();
        }
        var text = GetComponent<Text>();

        // Duration is the distance divided by Speed, then clamped. From 0 to 300 at speed 1000
        // gives 0.3 s, which is raised to 0.5. From 0 to 2000 gives 2 s, which is cut to 1.5. The
        // text must parse as a number.
        float t = Mathf.Abs(Convert.ToSingle(text.text) - dest) / Speed;
        t = Mathf.Clamp(t, MinDuration, MaxDuration);

        currentTween = DOTween.To(() => {
            return Convert.ToInt32(text.text);
        }, x => {
            text.text = x.ToString();
        }, dest, t);
        return t;
    }
}
