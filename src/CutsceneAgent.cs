/*
 * Starts the cutscene in Target as soon as its scene loads, resumes it on a click while it is
 * paused, and logs start and finish events tagged with the scene name. Start makes this object's
 * scene the active one before playing, then tells the loading controller that its UI is complete.
 * The handlers are attached in OnEnable and removed in OnDisable, so a disabled agent stops
 * logging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using CinemaDirector;

public class CutsceneAgent : MonoBehaviour, IPointerClickHandler
{
	public Cutscene Target;

    private void Start()
    {
        SceneManager.SetActiveScene(gameObject.scene);
        this.Target.Play();

        if (Base.Instance != null)
            Base.Instance.LoadingCtrl.LoadingUIComplete();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click only resumes a paused cutscene; one that is playing ignores it.
        if (Target.State == Cutscene.CutsceneState.Paused)
        {
            Target.Play();
        }
    }

    void OnEnable()
	{
        Target.CutsceneStarted += CutsceneStarted;
        Target.CutsceneFinished += CutsceneFinished;
    }

    void OnDisable()
	{
        Target.CutsceneStarted -= CutsceneStarted;
        Target.CutsceneFinished -= CutsceneFinished;
    }

    void CutsceneStarted(object sender, CutsceneEventArgs e)
    {
        string eventName = "Cutscene Start";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Cutscene", gameObject.scene.name);

        Tracker.LogEvent(eventName, parameters);
    }

    void CutsceneFinished(object sender, CutsceneEventArgs e)
    {
        string eventName = "Cutscene Complete";

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Cutscene", gameObject.scene.name);

        Tracker.LogEvent(eventName, parameters);
    }

}
