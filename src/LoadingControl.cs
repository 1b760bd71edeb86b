using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives scene changes behind a loading screen. Only one main scene load can be pending; later
/// requests are ignored until it finishes.
/// </summary>
public class LoadingControl : MonoBehaviour {

    [SerializeField]
    private GameObject loadingUIRoot;
    [SerializeField]
    private float delayToLoad = .5f;

    [SerializeField][ReadOnly]
    private string mainLoadedSceneName = string.Empty;

    [SerializeField][ReadOnly]
    private List<string> sceneNameToUnload = new List<string>();

    //Stacking:
    //Use LoadSceneMode.Addictive, mark the scene for unloading when next
    //load call.
    //No ScreenStackManger.Reset() call.
    //Suppose to be thought in scene view.

    [SerializeField][ReadOnly]
    private List<string> sceneNameToReload = new List<string>();
    //Re-Stacking:
    //Unload the scene first then load addictively,
    //No ScreenStackManger.Reset() call.
    //Suppose to be thought in scene view.

    public System.Func<IEnumerator> WaitForUnload;

    /// <summary>
    /// A non-empty pending scene name is the busy flag, cleared only after the new scene is active.
    /// </summary>
    public bool IsLoading()
    {
        return mainLoadedSceneName.Length > 0;
    }

    /// <summary>
    /// LoadCoroutine never hides the loading UI, so something else must call this when the screen
    /// is ready.
    /// </summary>
    public void LoadingUIComplete()
    {
        loadingUIRoot.SetActive(false);
    }

    /// <summary>
    /// Marks the stacked scene for unloading on the next LoadScene; a repeat call for the same name
    /// loads nothing.
    /// </summary>
    public void StackScene(string sceneName){
        if (!sceneNameToUnload.Contains(sceneName)) {
            SceneManager.LoadScene (sceneName, LoadSceneMode.Additive);
            sceneNameToUnload.Add (sceneName);
        }
    }

    public void AddReloadScene(params string[] sceneToReload){
        if (sceneToReload != null && sceneToReload.Length > 0) {
            foreach (string s in sceneToReload) {
                if (!sceneNameToReload.Contains (s)) {
                    sceneNameToReload.Add (s);
                }
            }
        }
    }

    public void LoadScene(string scene){
        if (mainLoadedSceneName.Length > 0) {
            Debug.LogWarning ("scene in loading: " + mainLoadedSceneName);
        } else {
            loadingUIRoot.SetActive(true);
            mainLoadedSceneName = scene;
            // Invoke finds StartLoad by name, so renaming that method silently stops loading.
            Invoke("StartLoad", delayToLoad);	// using invoke to avoid race condition
        }
    }

    private void StartLoad(){
        StartCoroutine(LoadCoroutine());
    }

    private IEnumerator LoadCoroutine(){
        if (WaitForUnload != null) {
            // One-shot hook: cleared after use, so it must be set again before each load.
            yield return StartCoroutine(WaitForUnload ());
            WaitForUnload = null;
        }

        foreach (string scene in sceneNameToUnload) {
            SceneManager.UnloadScene (scene);
        }
        sceneNameToUnload.Clear ();

        // Each reload scene is unloaded first, then loaded again additively and awaited before the
        // next one.
        foreach (string scene in sceneNameToReload) {
            SceneManager.UnloadScene (scene);
            var reloadAsync = SceneManager.LoadSceneAsync (scene, LoadSceneMode.Additive);
            yield return reloadAsync;
        }
        sceneNameToReload.Clear ();

        // The outgoing active scene is removed before the new one loads, so both are never active
        // together.
        SceneManager.UnloadScene(SceneManager.GetActiveScene().name);
        ScreenStackManager.Instance.Reset();					// Reset the Screen stack when loading the starting scene

        AsyncOperation async = null;
        async = SceneManager.LoadSceneAsync(mainLoadedSceneName, LoadSceneMode.Additive);		// load the starting scene
        yield return async;

        // An additive load does not change the active scene, so it is set here.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(mainLoadedSceneName));
        mainLoadedSceneName = string.Empty;
    }
}
