/*
 * Shows a localized string in a Text component and applies a font and size per language. The
 * string is looked up from the key through Langs and filled with paramStrs by string.Format. Each
 * [word] token is then replaced by that word's own localized value. TextSetting entries per
 * language live in two parallel lists, and GetTextSetting falls back to defaults when a language
 * has none. While enabled, the component listens to Font.textureRebuilt so its characters are
 * requested again after a font atlas is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;

[RequireComponent(typeof(Text))]
public class LangTextCtrl : MonoBehaviour {
    [System.Serializable]
    public class TextSetting {
        public Font CustomFont = null;
        public int FontSize = 14;
        public bool ApplyGlobalFont = true;

        /// <summary>
        /// Compares settings by value; a null argument is never equal.
        /// </summary>
        public bool Equals(TextSetting t) {
            if (t == null) {
                return false;
            }
            return this.FontSize == t.FontSize && this.ApplyGlobalFont == t.ApplyGlobalFont && this.CustomFont == t.CustomFont;
        }
    }

	public string LangKey = string.Empty;
	public List<string> paramStrs = new List<string>();
    [HideInInspector]
    public List<string> LangTypeList = new List<string> ();
    [HideInInspector]
    public List<TextSetting> SettingList = new List<TextSetting> ();

    private void OnEnable()
    {
        // Font.textureRebuilt is static, so the handler has to be removed in OnDisable. Otherwise
        // the event keeps calling a disabled or destroyed component.
        Font.textureRebuilt += ResetText;
    }

    private void OnDisable()
    {
        Font.textureRebuilt -= ResetText;
    }

    /// <summary>
    /// Runs for every rebuilt font, not only this Text's font. It requests this text's characters
    /// in that font and tells the Text to redraw.
    /// </summary>
    private void ResetText(Font f)
    {
        Text text = GetComponent<Text>();
        if (text)
        {
            f.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
            text.FontTextureChanged();
        }
    }

    // Use this for initialization
    void Start () {
        UpdateUI (LangManager.GetLanguage ());
	}

	//in case you want to trigger it yourself
	public void UpdateUI(string langType) {
        Text text = GetComponent<Text>();
        TextSetting tsetting = GetTextSetting(langType);
        Font lfont = null;
        // A null font leaves the current font in place, but the size below is still applied.
        if(tsetting.ApplyGlobalFont) {
            lfont = Langs.GetLangFont(langType);
        } else {
            lfont = tsetting.CustomFont;
        }
        if (lfont != null) {
            text.font = lfont;
        }
        text.fontSize = tsetting.FontSize;
        text.text = FormatText(langType);
	}

	//Display text with specific param
	public void SetKey(string newKey, params string[] newParams){
		LangKey = newKey;
		// SetParams refreshes the display, so the new key shows at once.
		SetParams(newParams);
	}

	//Insert params
	public void SetParams(params string[] newParams) {
		// Calling with no parameters empties the list, and the text is then shown without
		// string.Format.
		paramStrs.Clear ();
		//copy parameter
		if (newParams != null && newParams.Length > 0) {
			paramStrs.AddRange (newParams);
		}

        //update ui
        UpdateUI(LangManager.GetLanguage());
	}

    public string FormatText(string langType) {
        string toRet = Langs.GetLangKeyValue(langType, LangKey);
	
        if (paramStrs.Count > 0) {
			// A value "Level {0} of {1}" with params "2" and "5" gives "Level 2 of 5".
			toRet = string.Format (toRet, paramStrs.ToArray ());
        }

        // "Press [ok]" becomes "Press " followed by the localized value of the key "ok".
        // string.Replace swaps every occurrence of the same token at once.
        string pattern = @"\[(\w+)\]";
        Regex r = new Regex (pattern, RegexOptions.IgnoreCase);
        // Matches are taken from the string as it was before any replacement, so brackets inside
        // inserted values are not scanned again.
        for (Match m = r.Match (toRet); m.Success; m = m.NextMatch()) {
            // The pattern has a single capture group, so this inner loop runs once per match.
            for (int i = 1; i < m.Groups.Count; i += 1) {
                string keyvalue = Langs.GetLangKeyValue(langType, m.Groups[i].ToString());
                toRet = toRet.Replace (m.Groups [0].ToString (), keyvalue);
            }
        }

        return toRet;
    }

    public void SetFontSize(string langType, int fsize) {
        int index = LangTypeList.IndexOf (langType);
        if (index >= 0) {
            // An existing entry's size is changed in place, and a new language gets a default
            // TextSetting with that size. Unlike SetTextSetting, this does not refresh the
            // display.
            SettingList [index].FontSize = fsize;
        } else {
            TextSetting tsetting = new TextSetting ();
            tsetting.FontSize = fsize;
            LangTypeList.Add (langType);
            SettingList.Add (tsetting);
        }
    }

    public int GetFontSize(string langType) {
        return GetTextSetting (langType).FontSize;
    }

    public void SetTextSetting(string langType, TextSetting setting) {
        bool needUpdate = false;
        int index = LangTypeList.IndexOf (langType);
        if (index >= 0) {
            // The given object itself is stored. The display is refreshed only when something
            // changed and the language is the current one.
            if (SettingList [index].Equals(setting) == false) {
                SettingList [index] = setting;
                needUpdate = true;
            }
        } else {
            LangTypeList.Add (langType);
            SettingList.Add (setting);
            needUpdate = true;
        }
        if (needUpdate && langType == LangManager.GetLanguage ()) {
            UpdateUI (langType);
        }
    }

    public TextSetting GetTextSetting(string langType) {
        // An unknown language, or an index with no setting, gets a new default setting that
        // borrows only the first entry's font size. For example, an "en" entry at 20 and a request
        // for "de" give size 20 with the global font applied.
        TextSetting setting = new TextSetting ();
        int index = LangTypeList.IndexOf (langType);
        if (index >= 0 && index < SettingList.Count) {
            setting = SettingList [index];
        } else if (SettingList.Count > 0) {
            setting.FontSize = SettingList [0].FontSize;
        }
        return setting;
    }

    public static void UpdateAllLangTextCtrl(string langType) {
        // Also returns components on inactive objects, so hidden texts are refreshed too.
        // Instances with hide flags set are skipped.
        Object[] objs = Resources.FindObjectsOfTypeAll(typeof(LangTextCtrl));
        foreach (Object o in objs) {
            if (o.hideFlags == HideFlags.None) {
                (o as LangTextCtrl).UpdateUI (langType);
            }
        }
    }
}
