/*
 * Chooses the UI language, keeps it in PlayerPrefs under "Language" and refreshes every
 * LangTextCtrl and LangImageCtrl. GetSupportLanguage turns a requested or system language into a
 * supported, enabled name, falling back to the default in settings. Start hides disabled language
 * buttons, puts the CurrentLangButton marker under the current language's button and hides the
 * whole object when fewer than two languages remain.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangManager : MonoBehaviour
{
  public DialogController LangDialog;

  const string saveKey = "Language";

  public GameObject LangButtonsRoot;
  public GameObject CurrentLangButton;

  // Use this for initialization
  void Start ()
  {
    if (LangButtonsRoot != null)
    {
      Button[] buttons = LangButtonsRoot.GetComponentsInChildren<Button>();

      string currentLang = GetLanguage();
      foreach (var button in buttons)
      {
        if (Base.Instance.Settings.DisableLanguageList.Contains(button.name))
        {
          button.gameObject.SetActive(false);
          continue;
        }
        else
        {
          button.gameObject.SetActive(true);
        }

        if (button.gameObject.name == currentLang)
        {
          CurrentLangButton.transform.SetParent(button.gameObject.transform, false);
        }
      }
    }

    // Example: 5 languages with 4 disabled gives 1, which is below 2, so the selector is hidden.
    if (Langs.LangList.Count - Base.Instance.Settings.DisableLanguageList.Count < 2)
    {
      gameObject.SetActive(false);
    }
  }

  public void OpenLangSettings()
  {
    CurrentLangButton.SetActive(true);
    LangDialog.Open();
  }

  public void UpdateAllUI()
  {
    UpdateAllUIStatic();
  }

  public void SetLanguage(string lang)
  {
    PlayerPrefs.SetString(saveKey, GetSupportLanguage(lang));
    UpdateAllUI();
  }

  /// <summary>
  /// The first call stores the detected language, so later changes to the system language do not
  /// affect it.
  /// </summary>
  static public string GetLanguage()
  {
    if (!PlayerPrefs.HasKey(saveKey))
    {
      PlayerPrefs.SetString(saveKey, GetSupportLanguage());
    }
    return PlayerPrefs.GetString(saveKey);
  }

  static public void UpdateAllUIStatic()
  {
    string currentLang = GetLanguage();

    LangTextCtrl.UpdateAllLangTextCtrl(currentLang);
    LangImageCtrl.UpdateAllLangImageCtrl(currentLang);
  }

  /// <summary>
  /// An empty or "Unknown" request triggers detection. The two Chinese variants get their own
  /// names, and Portuguese becomes "Brazilian" only when the native locale starts with "pt" and
  /// contains "BR". Otherwise the system language name is used. Example: French missing from
  /// LangList falls back to DefaultSupportLanguage.
  /// </summary>
  static string GetSupportLanguage(string lang = "")
  {
    if (lang.Length == 0 || lang == SystemLanguage.Unknown.ToString())
    {
      if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
      {
        lang = "SChinese";
      }
      else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
      {
        lang = "Chinese";
      }
      else if (Application.systemLanguage == SystemLanguage.Portuguese)
      {
        string locale = Common.GetNativeLocale();
        if (!string.IsNullOrEmpty(locale) && locale.StartsWith("pt") && locale.Contains("BR"))
        {
          lang = "Brazilian";
        }
      }
    }

    if (lang.Length == 0 || lang == SystemLanguage.Unknown.ToString())
    {
      lang = Application.systemLanguage.ToString();
    }

    if (!Langs.LangList.Contains(lang) || Base.Instance.Settings.DisableLanguageList.Contains(lang))
    {
      lang = Base.Instance.Settings.DefaultSupportLanguage;
    }
    return lang;
  }

  /// <summary>
  /// Choosing the button named "Current" or the active language only closes the dialog. A new
  /// choice hides the marker and moves it under that button; OpenLangSettings shows it again.
  /// </summary>
  public void OnLangButtonClick(GameObject button)
  {
    if (button.name != GetLanguage() && button.name != "Current")
    {
      SetLanguage(button.name);
      CurrentLangButton.SetActive(false);
      CurrentLangButton.transform.SetParent(button.gameObject.transform, false);
    }
    LangDialog.Close();
  }
}
