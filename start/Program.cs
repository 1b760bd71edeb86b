// The start: the host's part of Unity. It loads the Settings asset and the assets it references, as Unity does when
// it opens the first scene, and runs the player loop at 60 frames a second until Ctrl-C, or for the number of frames
// given as its one argument.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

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

        Settings settings = LoadSettings(Path.Combine(AppContext.BaseDirectory, "Data"));
        UnityEngine.Debug.Log("Loaded " + settings.name + " " + settings.Version);

        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i != frames && !stop && !PlayerLoop.QuitRequested; i++)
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
