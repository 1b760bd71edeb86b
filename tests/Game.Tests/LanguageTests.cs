/*
 * Builds a minimal option scene holding a LangManager and a localized label, then follows one
 * language choice from start to end. The language buttons are named after the languages, and a
 * "Current" marker sits under the button of the active language. The test starts in English and
 * switches to French with a button click. It then checks the saved preference, key lookups with a
 * parameter, and that French survives a relaunch, including the notification text. Last, it checks
 * that an unshipped language falls back to English.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    LangManager manager;
    GameObject french;
    GameObject marker;
    Text label;

    /// <summary>The option scene's language picker (buttons named by language, the "Current" marker) and a label.</summary>
    void OptionScene()
    {
        GameObject root = new GameObject("LangManager");
        // The root stays inactive while its components are wired, so LangManager and LangTextCtrl
        // wake only at the SetActive(true) below, with all their fields already set.
        root.SetActive(false);
        manager = root.AddComponent<LangManager>();
        manager.LangDialog = Dialog(root, "LangDialog");
        manager.LangButtonsRoot = Child(root, "Buttons");
        Child(manager.LangButtonsRoot, "English").AddComponent<Button>();
        french = Child(manager.LangButtonsRoot, "French");
        french.AddComponent<Button>();
        // The marker is re-parented under the active language's button, so the tests read the
        // current language from the marker's parent.
        manager.CurrentLangButton = marker = Child(root, "Current");
        LangTextCtrl text = Child(root, "Label").AddComponent<LangTextCtrl>();
        text.LangKey = "daily_tomorrow";
        label = text.GetComponent<Text>();
        root.SetActive(true);
    }

    [Fact]
    public void DefaultLanguageASavedSwitchAndLookupsWithParameters()
    {
        Launch(option: OptionScene);
        Assert.Equal("English", LangManager.GetLanguage());
        Assert.Equal("English", marker.transform.parent.name);
        Assert.Equal("Come back tomorrow for another card!", label.text);

        manager.OnLangButtonClick(french);
        Assert.Equal("French", PlayerPrefs.GetString("Language"));
        Assert.Equal("Revenez demain pour une autre carte !", label.text);
        Assert.Same(french.transform, marker.transform.parent);

        LangTextCtrl ctrl = label.GetComponent<LangTextCtrl>();
        // The bracketed part is looked up as a key and the argument fills {0}: "04:59" gives
        // "Prochain bonus gratuit dans 04:59", and "[heart] + {0}" with "3" gives "Cœur + 3".
        ctrl.SetKey("[nextfreeboost]{0}", "04:59");
        Assert.Equal("Prochain bonus gratuit dans 04:59", label.text);
        ctrl.SetKey("[heart] + {0}", "3");
        Assert.Equal("Cœur + 3", label.text);

        // The choice is kept: a later launch shows French and schedules the notifications in French.
        Relaunch(option: OptionScene);
        Assert.Equal("Revenez demain pour une autre carte !", label.text);
        Assert.Same(french.transform, marker.transform.parent);
        Assert.Equal("Votre récompense du jour vous attend", Assert.Single(AndroidNotificationManager.instance.ScheduledNotifications).Title);

        // A language that is not shipped falls back to the default.
        manager.SetLanguage("German");
        // The fallback is also what GetLanguage reports afterwards, not the requested name.
        Assert.Equal("English", LangManager.GetLanguage());
        Assert.Equal("Come back tomorrow for another card!", label.text);
    }
}
