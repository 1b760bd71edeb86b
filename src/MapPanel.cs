/*
 * Lets the player pick a map from a group of toggles and load it. Turning a toggle on shows the
 * title for the key "map_" plus the toggle's name and enables OK. LoadMap stores the first toggle
 * that is on in MapManager.Map and loads the main scene. When the dialog on the same object ends,
 * the panel resets to its unselected state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapPanel : MonoBehaviour {
    [SerializeField]
    private ToggleGroup mapToggleGroup;
    [SerializeField]
    private LangTextCtrl mapTitle;
    [SerializeField]
    private LangTextCtrl selectMapText;
    [SerializeField]
    private Button okButton;

    private Toggle[] mapToggles;

    // Use this for initialization
    void Start () {
        // Toggles are listed in child order, and the index passed to OnToggle has to match that
        // order.
        mapToggles = mapToggleGroup.GetComponentsInChildren<Toggle> ();
        GetComponent<DialogController> ().OnDialogEnd.AddListener (() => {
            mapTitle.gameObject.SetActive (false);
            selectMapText.gameObject.SetActive (true);
            okButton.interactable = false;
            mapToggleGroup.SetAllTogglesOff ();
        });
    }

    public void OnToggle(int index) {
        if (mapToggles [index].isOn) {
            mapTitle.SetKey ("map_" + mapToggles [index].name);
            // The fade-in and button enabling happen only on the first choice after a reset. Later
            // choices only change the title key.
            if (mapTitle.gameObject.activeSelf == false) {
                mapTitle.gameObject.SetActive (true);
                // From() makes the title fade in from alpha 0 to its current alpha over 0.3
                // seconds.
                mapTitle.GetComponent<Text> ().DOFade (0.0f, 0.3f).From ();
                selectMapText.gameObject.SetActive (false);
                okButton.interactable = true;
            }
        }
    }

    public void LoadMap() {
        for (int i = 0; i < mapToggles.Length; i++) {
            if (mapToggles [i].isOn == true) {
                MapManager.Map = mapToggles [i].name;
                Base.Instance.LoadingCtrl.LoadScene ("Scenes/main");
                break;
            }
        }
    }
}
