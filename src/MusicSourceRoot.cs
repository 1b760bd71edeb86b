/*
 * On Awake, gives its GameObject to the sound control as the music source root.
 */
using UnityEngine;

public class MusicSourceRoot : MonoBehaviour {
    private void Awake(){
        Base.Instance.SoundControl.SetMusicSourceRoot (gameObject);
    }
}
