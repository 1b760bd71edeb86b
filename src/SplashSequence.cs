/*
 * Plays a DOTween sequence that fades two logos in, holds them and fades them out one after the
 * other, after a platform-specific delay on iOS and Android. When the sequence finishes it loads
 * the post-install scene additively, makes it active and unloads the splash scene. Start records
 * in checkPoints the sequence time at which each logo is fully faded in, and OnClick uses those
 * times to skip forward. Awake must run first to fill logos and size checkPoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SplashSequence : MonoBehaviour {
	public CanvasGroup QuarkLogo;
	public CanvasGroup AlvaRaLogo;
	public CanvasGroup MivenoLogo;

	public float FadeInTime = 1.5f;
	public float StayTime = 1f;
	public float FadeOutTime = 0.5f;

	public float iOSInitialDelay = 3f;
	public float AndroidInitialDelay = 0.5f;

	private float[] checkPoints;

	private Sequence sequence;
	private CanvasGroup[] logos;

	void Awake() {
		// Both arrays have two slots; Start writes one checkpoint per logo, so their lengths must
		// stay equal.
		checkPoints = new float[ 2 ];
		logos = new CanvasGroup[ 2 ];

		logos[ 0 ] = AlvaRaLogo;
		logos[ 1 ] = QuarkLogo;
	}

	void Start() {
		// The delay is added only on iOS and Android; on other platforms, such as the editor, the
		// first logo starts at once.
		Sequence seq = DOTween.Sequence();

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			seq.AppendInterval(iOSInitialDelay);
		} else if (Application.platform == RuntimePlatform.Android) {
			seq.AppendInterval(AndroidInitialDelay);
		}

		for ( int i = 0; i < logos.Length; i++ ) {
			CanvasGroup logo = logos[ i ];
			logo.alpha = 0;
			logo.gameObject.SetActive( true );
			seq.Append( logo.DOFade( 1, FadeInTime ) );
			// Duration here is the time the current fade-in ends. With a 0.5 Android delay and
			// default times, logo 0 ends at 2.0 and logo 1 at 5.0, out of 6.5 total.
			checkPoints[ i ] = seq.Duration();
			seq.AppendInterval( StayTime );
			seq.Append( logo.DOFade( 0, FadeOutTime ) );
		}
		seq.OnComplete(new TweenCallback(OnSequenceComplete));

		sequence = seq;
	}

	void OnSequenceComplete() {
		StartCoroutine(LoadPostInstall());
	}

	IEnumerator LoadTitle() {
		AsyncOperation async = SceneManager.LoadSceneAsync("Scenes/title", LoadSceneMode.Additive);

		yield return async;

		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Scenes/title"));
		SceneManager.UnloadScene(gameObject.scene.name);
	}

	/// <summary>
	/// The new scene must be made active before the splash scene, which holds this component, is
	/// unloaded.
	/// </summary>
	IEnumerator LoadPostInstall() {
		AsyncOperation async = SceneManager.LoadSceneAsync("Scenes/post_install", LoadSceneMode.Additive);

		yield return async;

		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Scenes/post_install"));
		SceneManager.UnloadScene(gameObject.scene.name);
	}

	public void OnClick() {
		float position = sequence.fullPosition;

		int nextCheckpoints = 0;

		// Finds the first checkpoint not yet passed: at time 3.0 with checkpoints 2.0 and 5.0,
		// nextCheckpoints becomes 1, so the click jumps to 5.0, where logo 1 is fully shown.
		for ( int i = 0; i < checkPoints.Length; i++ ) {
			if ( position > checkPoints[ i ] ) {
				nextCheckpoints = i+1;
			}
		}

		// Once every checkpoint is passed, the jump goes to just before the end instead.
		if ( nextCheckpoints < checkPoints.Length ) {
			sequence.Goto( checkPoints[ nextCheckpoints ], true );
		} else {
			// jump to last
			sequence.Goto( sequence.Duration() - Mathf.Epsilon, false );
		}
	}
}
