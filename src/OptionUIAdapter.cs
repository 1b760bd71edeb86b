/*
 * Holds button entries set in the inspector and forwards them, along with open and
 * language-refresh calls, to OptionUI.Instance. SetFuncButton therefore needs an OptionUI to have
 * awakened first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OptionUIAdapter : MonoBehaviour {

	[Serializable]
	public class FuncButtonData {
		public string TextKey = string.Empty;
		public UnityEvent OnClickAction = new UnityEvent();
		/// <summary>
		/// -1 lets OptionUI place the button after the buttons it already tracks.
		/// </summary>
		public int SiblingIndex = -1;
	}
	public List<FuncButtonData> FuncButtonDataList = new List<FuncButtonData>();

	public void SetFuncButton() {
		OptionUI opui = OptionUI.Instance;
		foreach(var data in FuncButtonDataList) {
			opui.SetFuncButton(data.TextKey, data.OnClickAction, data.SiblingIndex);
		}
	}

	public void LangUpdate() {
		LangManager.UpdateAllUIStatic();
	}

	public void Open() {
		OptionUI.Instance.Open();
	}
}
