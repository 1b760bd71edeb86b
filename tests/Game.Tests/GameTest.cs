using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Boots the game as the start does, with its own table store and no Facebook user; Relaunch quits (Unity saves
/// PlayerPrefs then) and starts again on a copy of the files left, as a later launch finds them.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");
    int launch;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(DataPath, "0"));
        Environment.SetEnvironmentVariable("AWS_TABLE_STORE", Path.Combine(DataPath, "tables"));
        Environment.SetEnvironmentVariable("FB_USER", null);
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
    }

    /// <summary>Boots with the given content for the store and option scenes and runs a few frames.</summary>
    protected Base Launch(Action store = null, Action option = null)
    {
        SceneManager.SetContent("Scenes/store", store ?? (() => { }));
        SceneManager.SetContent("Scenes/option", option ?? (() => { }));
        Base game = Program.Boot(Program.LoadSettings(DataDir), DataDir);
        PlayerLoop.Run(5);
        return game;
    }

    protected Base Relaunch(Action store = null, Action option = null)
    {
        Application.Quit();
        PlayerLoop.Reset();
        string from = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        string to = Path.Combine(DataPath, (++launch).ToString());
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", to);
        return Launch(store, option);
    }

    protected Toggle MusicToggle, SoundToggle, NotifyToggle;

    /// <summary>The option scene's preferences panel.</summary>
    protected void OptionPanel()
    {
        GameObject panel = new GameObject("PreferencesOptionPanel");
        panel.SetActive(false);
        PreferencesOptionPanel prefs = panel.AddComponent<PreferencesOptionPanel>();
        Set(prefs, "musicToggle", MusicToggle = Child(panel, "Music").AddComponent<Toggle>());
        Set(prefs, "soundToggle", SoundToggle = Child(panel, "Sound").AddComponent<Toggle>());
        Set(prefs, "notificationToggle", NotifyToggle = Child(panel, "Notify").AddComponent<Toggle>());
        panel.SetActive(true);
    }

    protected static void Set(object target, string field, object value)
    {
        GameScene.Set(target, field, value);
    }

    protected static GameObject Child(GameObject parent, string name)
    {
        return GameScene.Child(parent, name);
    }

    /// <summary>A closed dialog as the prefabs hold it: DialogController with its Animator and ScreenBehaviour.</summary>
    protected static DialogController Dialog(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        DialogController dialog = go.AddComponent<DialogController>();
        Set(dialog, "animator", go.AddComponent<Animator>());
        Set(dialog, "screenBehaviour", go.AddComponent<ScreenBehaviour>());
        go.SetActive(false);
        return dialog;
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("FB_USER", null);
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
        base.Dispose();
    }
}
