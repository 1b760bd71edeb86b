/*
 * At start, shows the current music, sound and notification switches on three toggles, then wires
 * each toggle to its matching handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreferencesOptionPanel : MonoBehaviour {
	[SerializeField]
	private Toggle musicToggle;
	[SerializeField]
	private Toggle soundToggle;
	[SerializeField]
	private Toggle notificationToggle;

	void Start() {
		musicToggle.isOn = Base.Instance.SoundControl.MusicSwitch;
		// Listeners are added after isOn is set, so the initial assignment does not call the
		// handlers.
		musicToggle.onValueChanged.AddListener(Base.Instance.SoundControl.OnMusicToggle);
		soundToggle.isOn = Base.Instance.SoundControl.AudioSwitch;
		soundToggle.onValueChanged.AddListener(Base.Instance.SoundControl.OnAudioToggle);
		notificationToggle.isOn = Base.Instance.Notify.NotifySwitch;
		notificationToggle.onValueChanged.AddListener(Base.Instance.Notify.OnNotifyToggle);
	}
}
