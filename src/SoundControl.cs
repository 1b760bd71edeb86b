/*
 * Routes game audio through swappable play delegates and keeps the music and sound on/off choices
 * in PlayerPrefs. Setting AudioSwitch points PlayOneShot and Play at either the real AudioSource
 * calls or empty stubs, so callers can invoke the delegates without checking the setting.
 * MusicSwitch instead enables or disables the BGMPlayer. Start assigns both properties to
 * themselves so the saved choices take effect at launch. A voice fade coroutine lowers VoiceSource
 * volume over VoiceFadeTime and then restores it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundControl : MonoBehaviour {
	/// <summary>
	/// Signatures match DoPlayOneShot/EmptyPlayOneShot and DoPlay/EmptyPlay, the two pairs
	/// AudioSwitch chooses between.
	/// </summary>
	public delegate void PlayOneShotDelegate( AudioSource s, AudioClip c );
	public delegate void PlayDelegate( AudioSource s );

	/// <summary>
	/// Stays null until AudioSwitch is first assigned (Start does this), so it must not be invoked
	/// earlier.
	/// </summary>
	public PlayOneShotDelegate PlayOneShot;
	public PlayDelegate Play;

	public MusicPlayer BGMPlayer;

	public AudioSource UISource;
	public AudioSource GroupExplosionSource;
	public AudioSource PowerClearSource;
	public AudioSource EffectSource;
	public AudioSource ToolLoopSource;
	public AudioSource WinningSource;
	public AudioSource VoiceSource;
	public float VoiceFadeTime = 0.5f;

	/// <summary>
	/// Null until SetMusicSourceRoot is called with a non-null root.
	/// </summary>
	private Dictionary<string, AudioSource> musicSources;

	public Dictionary<string, AudioSource> MusicSources {
		get {
			return musicSources;
		}
	}

	public void EmptyPlayOneShot(AudioSource s, AudioClip c)
	{}
	public void EmptyPlay(AudioSource s)
	{}
	public void DoPlayOneShot(AudioSource s, AudioClip c) {
		s.PlayOneShot( c );
	}
	public void DoPlay(AudioSource s) {
		s.Play();
	}

	/// <summary>
	/// Rebuilds the map from the root's direct children, keyed by child name; a null root keeps the
	/// previous map. Children with the same name keep the last one, and a child without an
	/// AudioSource maps to null.
	/// </summary>
	public void SetMusicSourceRoot(GameObject root) {
		if (root != null) {
			musicSources = new Dictionary<string, AudioSource>();
			for (int i = 0; i < root.transform.childCount; i++) {
				Transform tr = root.transform.GetChild(i);
				musicSources[tr.name] = tr.GetComponent<AudioSource>();
			}
		}
	}
		
	void Awake() {
	}

	void Start() {
		MusicSwitch = MusicSwitch;
		AudioSwitch = AudioSwitch;
	}

	public void OnMusicToggle( bool isOn ) {
		MusicSwitch = isOn;
	}

	public void OnAudioToggle( bool isOn ) {
		AudioSwitch = isOn;
	}

	public bool MusicSwitch {
		get {
			// A missing key defaults to 1, so music is on for a new install.
			return PlayerPrefs.GetInt( "Music", 1 ) > 0;
		}
		set {
			PlayerPrefs.SetInt( "Music", value ? 1 : 0 );
			if ( value ) {
				BGMPlayer.Enable();
			} else {
				BGMPlayer.Disable();
			}
		}
	}

	public bool AudioSwitch {
		get {
			return PlayerPrefs.GetInt( "Audio", 1 ) > 0;
		}
		set {
			PlayerPrefs.SetInt( "Audio", value ? 1 : 0 );
			if ( value ) {
				PlayOneShot = DoPlayOneShot;
				Play = DoPlay;
			} else {
				PlayOneShot = EmptyPlayOneShot;
				Play = EmptyPlay;
			}
		}
	}

	public void FadeOutVoice() {
		// Starts a fade only while something is playing; otherwise the volume is left untouched.
		if ( VoiceSource.isPlaying ) {
			StartCoroutine( FadeOutVoiceCoroutine() );
		}
	}

	IEnumerator FadeOutVoiceCoroutine() {
		// The starting volume and clip are kept so a clip change can be detected and the volume
		// restored afterwards.
		float ov = VoiceSource.volume;
		AudioClip clip = VoiceSource.clip;
		float timer = 0;
		while ( timer < VoiceFadeTime ) {
			// If another clip was assigned during the fade, stop fading and leave that clip alone.
			if ( VoiceSource.clip != clip ) {
				break;
			}

			// Linear fade: with ov 1 and VoiceFadeTime 0.5, timer 0.25 gives v 0.5.
			float v = ov * ( 1f - ( timer / VoiceFadeTime ) );

			if ( v < 0 ) {
				v = 0;
			}

			VoiceSource.volume = v;

			yield return null;

			timer += Time.deltaTime;
		}
		// Stop only the clip that was faded, then restore the volume so the next voice plays at
		// the original level.
		if ( VoiceSource.clip == clip ) {
			VoiceSource.Stop();
		}
		VoiceSource.volume = ov;
	}
}
