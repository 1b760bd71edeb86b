/*
 * Plays its clip on the shared UI audio source each time the attached Button is clicked, through a
 * listener added in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour {

	public AudioClip clip;

    void Start(){
        Button button = this.GetComponent<Button>();
        button.onClick.AddListener(Play);
    }

    public void Play(){
        Base.Instance.SoundControl.PlayOneShot.Invoke(Base.Instance.SoundControl.UISource, clip);
    }
}
