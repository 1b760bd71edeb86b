/*
 * Returns this component's text freshly formatted for the current language. When reset is true it
 * clears the displayed text but still returns the full string.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangBoxTutorCtrl : LangTextCtrl {
    public string GetText(bool reset) {
        UpdateUI (LangManager.GetLanguage ());
        Text text = GetComponent<Text>();
        string txt = text.text;
        if (reset)
        {
            text.text = string.Empty;
        }
        return txt;
    }
}
