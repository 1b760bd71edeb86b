// The start: the host's part of Unity. It loads the Settings asset and the assets it references, as Unity does when
// it opens the first scene, makes the boot scene's Base object, gives "Scenes/start" its StartGame object, and runs
// the player loop at 60 frames a second until Ctrl-C, or for the number of frames given as its one argument.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : -1;
        bool stop = false;
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            stop = true;
        };

        string dataDir = Path.Combine(AppContext.BaseDirectory, "Data");
        Settings settings = LoadSettings(dataDir);
        UnityEngine.Debug.Log("Loaded " + settings.name + " " + settings.Version);
        Boot(settings, dataDir);
        PlayerLoop.Frame();
        UnityEngine.Debug.Log("Hearts: " + HeartManager.HeartCount);

        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 1; (i < frames || frames < 0) && !stop && !PlayerLoop.QuitRequested; i++)
        {
            PlayerLoop.Frame();
            if (frames < 0)
            {
                int wait = (int)((i + 1) * 1000 * PlayerLoop.FrameTime - clock.ElapsedMilliseconds);
                if (wait > 0)
                    Thread.Sleep(wait);
            }
        }
        return 0;
    }

    /// <summary>
    /// Makes the boot scene as it is saved: the Base object with AdManager and the components Base's fields point at,
    /// woken together once their fields are set; and the content of "Scenes/start".
    /// </summary>
    public static Base Boot(Settings settings, string dataDir)
    {
        SceneManager.SetContent("Scenes/start", () => new GameObject("StartGame").AddComponent<StartGame>());

        GameObject root = new GameObject("Base");
        root.SetActive(false);
        Base game = root.AddComponent<Base>();
        game.Settings = settings;
        AdManager ads = root.AddComponent<AdManager>();
        string adsConfig = Path.Combine(dataDir, "AdsConfig.json");
        if (File.Exists(adsConfig))
        {
            ads.AdsConfig = new TextAsset(File.ReadAllText(adsConfig));
            ads.AdsConfig.name = "AdsConfig";
        }

        GameObject hearts = Child(root, "HeartManager");
        hearts.SetActive(false);
        game.HeartMgr = hearts.AddComponent<HeartManager>();

        GameObject sound = Child(root, "SoundControl");
        game.SoundControl = sound.AddComponent<SoundControl>();
        game.SoundControl.BGMPlayer = Child(sound, "BGMPlayer").AddComponent<MusicPlayer>();
        foreach (FieldInfo field in typeof(SoundControl).GetFields())
            if (field.FieldType == typeof(AudioSource))
                field.SetValue(game.SoundControl, Child(sound, field.Name).AddComponent<AudioSource>());

        game.LoadingCtrl = Child(root, "LoadingControl").AddComponent<LoadingControl>();
        typeof(LoadingControl).GetField("loadingUIRoot", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(game.LoadingCtrl, Child(game.LoadingCtrl.gameObject, "LoadingUI"));
        game.DynamoDB = Child(root, "DynamoDBAgent").AddComponent<DynamoDBAgent>();
        game.PlayerData = Child(root, "PlayerData").AddComponent<PlayerData>();
        game.FriendsData = Child(root, "FriendsData").AddComponent<FriendsData>();

        root.SetActive(true);
        return game;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// Loads the Settings asset and every asset its fields reference, one JSON file each, named after its class.
    /// </summary>
    public static Settings LoadSettings(string dataDir)
    {
        Settings settings = (Settings)LoadAsset(typeof(Settings), dataDir);
        foreach (FieldInfo field in typeof(Settings).GetFields())
            if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                field.SetValue(settings, LoadAsset(field.FieldType, dataDir));
        return settings;
    }

    public static ScriptableObject LoadAsset(Type type, string dataDir)
    {
        string path = Path.Combine(dataDir, type.Name + ".json");
        if (!File.Exists(path))
            return null;
        ScriptableObject asset = ScriptableObject.CreateInstance(type);
        asset.name = type.Name;
        JsonUtility.FromJsonOverwrite(File.ReadAllText(path), asset);
        return asset;
    }
}
