/*
 * Exposes the MonoBehaviour OnEnable, OnDisable and Start callbacks as UnityEvents, so listeners
 * can be wired in the Inspector without subclassing.
 */
using UnityEngine;
using UnityEngine.Events;

public class MonoEvents : MonoBehaviour {
    public UnityEvent OnMonoEnable = new UnityEvent();
    public UnityEvent OnMonoDisable = new UnityEvent();
    public UnityEvent OnMonoStart = new UnityEvent();

    private void OnEnable(){
        OnMonoEnable.Invoke();
    }

    private void OnDisable(){
        OnMonoDisable.Invoke();
    }

    private void Start(){
        OnMonoStart.Invoke();
    }
}
