/*
 * Prepares asset bundles before the first real scene. Start points AssetBundleManager at the
 * configured URL or at a local directory and loads the manifest. It shows the loading UI and
 * progress text if any listed bundle is not cached, then requests every bundle. Update polls each
 * frame until all bundles are loaded, shows the error dialog if a load reports a message, and then
 * starts LoadNext once. LoadNext swaps to the game or title scene. A missing manifest shows the
 * error dialog, and Escape quits at any time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AssetBundles;

public class PostInstaller : MonoBehaviour {
    public string[] assetBundles;
    public GameObject loadingUIRoot;
    public GameObject errorDialog;

    private Text progress;
    private float downloadTime;
    private bool isLoading = false;

    private static bool isPostProcessed = false;

    private IEnumerator Start(){
        if (string.IsNullOrEmpty (Base.Instance.Settings.AssetBundleUrl)) {
            AssetBundleManager.SetSourceAssetBundleDirectory("/");
        } else {
            AssetBundleManager.SetSourceAssetBundleURL(Base.Instance.Settings.AssetBundleUrl);
        }

        var request = AssetBundleManager.Initialize();
        if (request != null) {
            yield return StartCoroutine (request);
        }

        if (AssetBundleManager.AssetBundleManifestObject != null) {
            while (!Caching.ready) {
                yield return null;
            }

            bool isVersionCached = true;
            foreach(var assetBundle in assetBundles){
                // The &= keeps the flag true only if every bundle's manifest hash is already
                // cached; one miss shows the download UI.
                isVersionCached &= Caching.IsVersionCached ((AssetBundleManager.BaseDownloadingURL + assetBundle), AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash (assetBundle));
            }

            if (!isVersionCached) {
                loadingUIRoot.SetActive (true);

                // Without a URL, the bundles come from a local directory, so the text is switched
                // to the "processing" key.
                if (string.IsNullOrEmpty(Base.Instance.Settings.AssetBundleUrl)) {
                    var lang = loadingUIRoot.transform.Find("Text").GetComponent<LangTextCtrl>();
                    lang.SetKey("processing");
                }

                // Setting progress also marks that a download was shown, which Update uses to log
                // its duration.
                progress = loadingUIRoot.transform.Find("Progress").GetComponent<Text>();
                downloadTime = Time.time;
                Tracker.LogEvent("Download Start");
            }

            foreach(var assetBundle in assetBundles)
                AssetBundleManager.LoadAssetBundle (assetBundle, false);
        } else {
            loadingUIRoot.SetActive (true);
            errorDialog.SetActive (true);
        }
    }

    private void Update(){
        if (Input.GetKeyUp (KeyCode.Escape)) {
            Application.Quit ();
        }

        if (AssetBundleManager.AssetBundleManifestObject == null) {
            return;
        }

        if (progress != null) {
            var p = AssetBundleManager.GetProgress () * 100f;
            // GetProgress 0.456 becomes "46%".
            progress.text = p.ToString ("0") + "%";
        }

        foreach (var assetBundle in assetBundles) {
            string message;
            LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle (assetBundle, out message);
            // Waits while any bundle is still unloaded; a non-empty message means that load
            // failed.
            if (loadedBundle == null) {
                if(!string.IsNullOrEmpty(message)){
                    errorDialog.SetActive (true);
                }
                return;
            }
        }

        // LoadNext sets isLoading on its first step, so the scene switch starts only once.
        if (!isLoading) {
            if (progress != null) {
                var spent = Time.time - downloadTime;
                var duration = new System.Collections.Generic.Dictionary<string, string>();
                duration.Add ("Duration", spent.ToString());
                Tracker.LogEvent("Download Complete", duration);
            }
            StartCoroutine (LoadNext ());
        }
    }

    private IEnumerator LoadNext(){
        isLoading = true;

        SceneManager.LoadScene ("bgms", LoadSceneMode.Additive);

        // A saved record sends the player straight to the game scene instead of the title.
        var next = GameKeeper.HasRecord() ? "Scenes/game" : "Scenes/title";
        AsyncOperation async = SceneManager.LoadSceneAsync(next, LoadSceneMode.Additive);
        yield return async;

        // The scene can only be made active after its async load finishes; this loader's own scene
        // is unloaded afterwards.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(next));
        SceneManager.UnloadScene (this.gameObject.scene.name);
    }
}
