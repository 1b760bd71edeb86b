/*
 * At start, shows the settings version prefixed with "Z" in the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour {
	void Start() {
		string version = Base.Instance.Settings.Version;
		version = "Z" + version;
		GetComponent<Text>().text = version;
	}
}
