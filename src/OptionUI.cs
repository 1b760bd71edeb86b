/*
 * Wraps the option dialog and exposes itself through a static Instance set in Awake. It builds
 * function buttons by cloning a template into the template's parent and tracks the clones so
 * ClearFuncButton can destroy them. It can also swap the title for a stage number and pause time
 * while a storage permission dialog is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionUI : MonoBehaviour {
	[SerializeField]
	private DialogController dialog;
	[SerializeField]
	private GameObject funcButtonModel;
	[SerializeField]
	private GameObject defaultTitle;
	[SerializeField]
	private GameObject stageNumTitle;
	[SerializeField]
	private Text stageNumText;
	[SerializeField]
	private DialogController permissionDialog;

	[HideInInspector]
	public List<GameObject> FuncButtonList = new List<GameObject>();

	public static OptionUI Instance {
		get;
		private set;
	}

	void Awake() {
		// Each OptionUI that wakes overwrites Instance, so callers reach the most recently
		// awakened one.
		Instance = this;
	}

	void Start() {
		Base.Instance.LoadingCtrl.AddReloadScene(gameObject.scene.name);
	}

	public void SetFuncButton(string textKey, UnityEvent onClick, int siblingIndex=-1) {
		// Wraps the serialized event in a delegate so both overloads share one creation path.
		SetFuncButton(textKey, () => {
			onClick.Invoke();
		}, siblingIndex);
	}

	public void SetFuncButton(string textKey, UnityAction onClickAction, int siblingIndex=-1) {
		GameObject newButton = Instantiate(funcButtonModel.gameObject);
		newButton.GetComponent<Button>().onClick.AddListener(onClickAction);
		newButton.GetComponentInChildren<LangTextCtrl>().SetKey(textKey);
		newButton.transform.SetParent(funcButtonModel.transform.parent);
		// A negative index is replaced by the number of tracked buttons, so with three clones
		// already made the new one gets sibling index 3.
		if(siblingIndex < 0) {
			siblingIndex = FuncButtonList.Count;
		}
		newButton.transform.SetSiblingIndex(siblingIndex);
		newButton.transform.localScale = Vector3.one;
		FuncButtonList.Add(newButton);

		newButton.SetActive(true);
	}

	public void ClearFuncButton() {
		foreach(var button in FuncButtonList) {
			Destroy(button.gameObject);
		}
		FuncButtonList.Clear();
	}

	public void SetTitle(int num) {
		defaultTitle.gameObject.SetActive(false);
		stageNumText.text = num.ToString();
		stageNumTitle.gameObject.SetActive(true);
	}

	public void Open() {
		dialog.Open();
	}

	public void OpenPermissionDialog() {
		permissionDialog.Open();
	}

	// permissonDialog to be controlled to trigger
	public void OnPermissionDialogStart() {
		// A zero timeScale stops time-scaled updates until OnPermissionDialogEnd restores it to 1.
		Time.timeScale = 0;
	}

	public void OnPermissionDialogEnd() {
		Time.timeScale = 1f;
	}

	public void OnPermissionDialogClick() {
		SA_Singleton<PermissionsManager>.Instance.RequestPermissions(new AN_ManifestPermission[] {
			AN_ManifestPermission.WRITE_EXTERNAL_STORAGE
		});
	}
}
