/*
 * Drives a dialog's opening and closing through an Animator. Open activates the object, launches
 * the screen, fires OnDialogStart and triggers the "open" animation with the chosen effect. Close
 * only sets the "close" flag. The public OnDialogCloseComplete finishes the screen and fires
 * OnDialogEnd, and OnDialogNone deactivates the object.
 */
using UnityEngine;
using UnityEngine.Events;

public class DialogController : MonoBehaviour {
    [Header("Components")]
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private ScreenBehaviour screenBehaviour;

    public Effect DialogEffect;
    public ScreenBehaviour ScreenBeh { get { return screenBehaviour; } }

    [Header("Events")]
    public UnityEvent OnDialogStart = new UnityEvent();
    public UnityEvent OnDialogEnd = new UnityEvent();

    /// <summary>
    /// Must pair with Close()
    /// </summary>
    public void Open() {
        gameObject.SetActive (true);
        screenBehaviour.Launch ();
        OnDialogStart.Invoke ();
        // The enum is passed as its integer value in declaration order: None 0, Fade 1, Slide 2.
        animator.SetInteger ("effect", (int)DialogEffect);
        // Clears the flag left true by a previous Close, so each opening starts with it unset.
        animator.SetBool ("close", false);
        animator.SetTrigger ("open");
    }
    /// <summary>
    /// Pair with Open
    /// </summary>
    public void Close() {
        //Prevent activating this gameObject when open and close
        if (animator.isActiveAndEnabled == true) {
            // When the animator is not active and enabled, for example after OnDialogNone
            // deactivated the object, Close does nothing.
            animator.SetBool ("close", true);
        }
    }
    public void OnDialogNone() {
        gameObject.SetActive (false);
    }
    public void OnDialogCloseComplete() {
        screenBehaviour.Finish ();
        OnDialogEnd.Invoke ();
    }

    public enum Effect {
        None,
        Fade,
        Slide
    }
}
