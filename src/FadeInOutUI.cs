/*
 * Fades a list of canvas groups together with one DOTween tween and can deactivate them after a
 * fade-out. The tween reads the first group's alpha and writes each new value to all groups.
 * Starting a new fade kills one still running, so the latest call wins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeInOutUI : MonoBehaviour {
    [SerializeField]
    private List<CanvasGroup> targetList = new List<CanvasGroup>();
    [SerializeField]
    private float fadeInDuration = 0.3f;
    [SerializeField]
    private float fadeOutDuration = 0.3f;
    [SerializeField]
    private bool inactiveAtFadeOutEnd = true;

    /// <summary>
    /// True from the start of a fade-out until it completes or is cut short by another Fade.
    /// </summary>
    public bool IsFadingOut { get; private set; }

    private Tween currentTween;

    public void BlocksRayCasts(bool blocksRaycasts) {
        foreach (CanvasGroup cGroup in targetList) {
            cGroup.blocksRaycasts = blocksRaycasts;
        }
    }

    public void Fade(bool fadein, float delay = 0.0f) {
        // An empty list makes Fade do nothing, which also keeps targetList[0] below from being
        // read.
        if (targetList.Count > 0) {
            if (currentTween != null && currentTween.IsComplete () == false) {
                currentTween.Kill ();
                // A killed fade-out never reaches OnFadeOutComplete. Its flag is cleared here
                // instead, and the groups stay active.
                IsFadingOut = false;
            }

            if (fadein == true) {
                foreach (CanvasGroup cGroup in targetList) {
                    cGroup.gameObject.SetActive (true);
                    // Every fade-in restarts from alpha 0 even if the groups were partly visible.
                    // A fade-out cut at alpha 0.6 snaps to 0, then rises to 1 over fadeInDuration.
                    cGroup.alpha = 0.0f;
                }
                currentTween = DOTween.To (
                    () => {return targetList [0].alpha;},
                    (x) => {
                        foreach (CanvasGroup cGroup in targetList) {
                            cGroup.alpha = x;
                        }
                    },
                    1.0f,
                    fadeInDuration
                )
                .SetDelay (delay);
            } else {
                IsFadingOut = true;
                currentTween = DOTween.To (
                    () => {return targetList [0].alpha;},
                    (x) => {
                        foreach (CanvasGroup cGroup in targetList) {
                            cGroup.alpha = x;
                        }
                    },
                    0.0f,
                    fadeOutDuration
                )
                .SetDelay (delay)
                .OnComplete (OnFadeOutComplete);
            }
        }
    }

    private void OnFadeOutComplete() {
        this.IsFadingOut = false;
        if (inactiveAtFadeOutEnd) {
            foreach (CanvasGroup cGroup in targetList) {
                cGroup.gameObject.SetActive (false);
            }
        }
    }
}
