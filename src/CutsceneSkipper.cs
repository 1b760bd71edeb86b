/*
 * Lets the player skip a cutscene. The first Escape press shows the skip button and toggles the
 * share button unless the white setting is enabled. A press while the skip button is visible logs
 * a skip event and loads Path, provided Base.Instance exists. The two buttons are flipped
 * independently, so their visibility is never forced to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneSkipper : MonoBehaviour
{
    public GameObject SkipButton;
    public GameObject ShareButton;

    /// <summary>
    /// Default destination. SkipToPath overwrites it with the main scene while Gallery.IsInStory is
    /// set, and the new value stays on the component afterwards.
    /// </summary>
    public string Path = "Scenes/main";

    public void ShowSkipButton()
    {
        if (!this.SkipButton.activeSelf)
        {
            this.SkipButton.SetActive(true);
        }
        else
        {
            this.SkipButton.SetActive(false);
        }

        if(
            Base.Instance != null && !Base.Instance.Settings.EnableWhite
            )
        {
            if (!this.ShareButton.activeSelf)
            {
                this.ShareButton.SetActive(true);
            }
            else
            {
                this.ShareButton.SetActive(false);
            }
        }
    }

    public void SkipToPath()
    {
        if (Base.Instance != null)
        {
            if (Gallery.IsInStory)
            {
                this.Path = "Scenes/main";
            }

            string eventName = "Cutscene Skip";

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Cutscene", gameObject.scene.name);
            parameters.Add("Gallery", Gallery.IsInStory ? "1" : "0");

            Tracker.LogEvent(eventName, parameters);

            Base.Instance.LoadingCtrl.LoadScene(this.Path);
            Base.Instance.SoundControl.FadeOutVoice();
        }
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!this.SkipButton.activeSelf)
            {
                this.ShowSkipButton();
            }
            else
            {
                this.SkipToPath();
            }
        }
    }
}
