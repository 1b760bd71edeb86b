/*
 * Registers builders with the engine's SceneManager that make each scene's objects when the scene
 * loads: store, option, main and bgms. Boot installs the builders, sends console output into Log,
 * boots the game from the Data folder, loads the music scene additively and runs a few frames.
 * Load and Run then drive scene changes through the game's LoadingCtrl until the named scene is
 * active. Build sets the static fields on every build of "Scenes/main", so they always point at
 * the latest copy. The builders make objects inactive, fill private fields through Set, and
 * activate them last, so each component wakes fully wired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameScene;

/// <summary>
/// The scenes the map tests go through, made as the game's scenes hold them: boot (through the start), store (with
/// the screen stack the dialogs push on), option, bgms and main. The fields keep what the tests look at.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Data sits beside the test binaries; settings, stage lists and assets such as the
    /// CutsceneList are read from it.
    /// </summary>
    public static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");
    /// <summary>
    /// Run uses the captured console as its failure message, and tests search it for "Exception" or
    /// for coroutine errors.
    /// </summary>
    public static StringWriter Log;
    public static Main Main;
    public static StagePanel Panel;
    public static DialogController GalleryDialog;
    public static MapPanel MapPanel;
    public static EventPackManager Packs;

    /// <summary>Boots as the start does, with the console kept in Log, and runs the boot frames.</summary>
    public static Base Boot()
    {
        Log = new StringWriter();
        Console.SetOut(Log);
        SceneManager.SetContent("Scenes/store", Store);
        SceneManager.SetContent("Scenes/option", Option);
        SceneManager.SetContent("Scenes/main", Build);
        SceneManager.SetContent("bgms", Music);
        Base game = Program.Boot(Program.LoadSettings(DataDir), DataDir);
        // The splash and post_install scenes are empty here: the music scene is loaded as post_install does.
        SceneManager.LoadScene("bgms", LoadSceneMode.Additive);
        // Three frames let the queued bgms load and the boot's first updates run before the caller
        // goes on.
        PlayerLoop.Run(3);
        return game;
    }

    /// <summary>Loads a scene as the game does, and runs frames until it is the active one.</summary>
    public static void Load(string scene)
    {
        Base.Instance.LoadingCtrl.LoadScene(scene);
        Run(scene);
    }

    public static void Run(string scene)
    {
        // Both conditions are needed: when "Scenes/main" is reloaded from itself, the active scene
        // already matches before the load ends, so the LoadingCtrl check keeps the wait going
        // until the new copy is in. The wait gives up after 200 frames.
        bool loaded = PlayerLoop.RunUntil(() => !Base.Instance.LoadingCtrl.IsLoading() && SceneManager.GetActiveScene() == SceneManager.GetSceneByName(scene), 200);
        Xunit.Assert.True(loaded, Log.ToString());
        // Ten more frames let the new scene's objects start and update before the caller asserts
        // on them.
        PlayerLoop.Run(10);
    }

    static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>
    /// The dialog object is left inactive, so each dialog starts closed until it is opened. Its
    /// animator and screen behaviour are private fields, filled by reflection.
    /// </summary>
    static DialogController Dialog(GameObject parent, string name)
    {
        GameObject go = Child(parent, name, false);
        DialogController dialog = go.AddComponent<DialogController>();
        Set(dialog, "animator", go.AddComponent<Animator>());
        Set(dialog, "screenBehaviour", go.AddComponent<ScreenBehaviour>());
        return dialog;
    }

    static void Store()
    {
        // The dialogs push their screens onto this stack; a test checks that the no-heart dialog
        // is its top screen.
        Child(null, "Canvas").AddComponent<ScreenStackManager>();
        GameObject go = Child(null, "Store", false);
        go.tag = "Store";
        StoreControl store = go.AddComponent<StoreControl>();
        Set(store, "packDialog", Dialog(go, "PackDialog"));
        Set(store, "multiPackDialog", Dialog(go, "MultiPackDialog"));
        store.NoHeartDialog = Dialog(go, "NoHeartDialog");
        go.SetActive(true);
    }

    static void Music()
    {
        GameObject go = Child(null, "Music", false);
        go.AddComponent<MusicSourceRoot>();
        // The Menu source gets a bare clip so the music code has something to play.
        Child(go, "Menu").AddComponent<AudioSource>().clip = new AudioClip();
        go.SetActive(true);
    }

    static void Option()
    {
        GameObject go = Child(null, "Option", false);
        OptionUI option = go.AddComponent<OptionUI>();
        Set(option, "dialog", Dialog(go, "Dialog"));
        // A model for OptionUI's function buttons: its LangTextCtrl child is where a button's text
        // key, such as "quit", is read back.
        GameObject model = Child(go, "FuncButton");
        model.AddComponent<Button>();
        Add<LangTextCtrl>(model, "Text");
        Set(option, "funcButtonModel", model);
        go.SetActive(true);
    }

    /// <summary>"Scenes/main". Hero wakes before the map that listens to it, as the script order has it.</summary>
    static void Build()
    {
        Child(null, "EventSystem").AddComponent<EventSystem>();
        GameObject cam = Child(null, "Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // One gesture is shared by CameraController and Hero, which is handed the same instance
        // below.
        TransformGesture gesture = cam.AddComponent<TransformGesture>();
        cam.AddComponent<CameraController>().Gesture = gesture;
        GameObject canvas = Child(null, "MainCanvas");
        GameObject daily = Child(canvas, "DailyReward", false);
        daily.AddComponent<CanvasGroup>();
        // DailyReward is resolved by name from the Game assembly and added as a component of that
        // type.
        daily.AddComponent(Type.GetType("DailyReward, Game"));

        GameObject heroObject = Child(null, "Hero", false);
        Hero hero = heroObject.AddComponent<Hero>();
        hero.ani = heroObject.AddComponent<Animator>();
        hero.DailyRewardUI = daily;
        hero.CameraGesture = gesture;
        heroObject.SetActive(true);
        // The map is made after Hero is active, which keeps the wake order the summary above
        // describes.
        Child(null, "Map").AddComponent<MapManager>();

        DialogController dialog = Dialog(canvas, "StagePanel");
        Panel = dialog.gameObject.AddComponent<StagePanel>();
        Set(Panel, "dialog", dialog);
        Set(Panel, "stageNumberText", Add<Text>(dialog.gameObject, "Number"));
        Set(Panel, "userScoreText", Add<Text>(dialog.gameObject, "Score"));
        // Three star objects: a stage with two stars shows the first two and hides the third.
        Panel.Stars = new[] { Child(dialog.gameObject, "Star1"), Child(dialog.gameObject, "Star2"), Child(dialog.gameObject, "Star3") };
        // The panel's goal kinds; for a001 only RandomGoal is shown.
        Set(Panel, "allTargetBlocks", new List<GameObject> { Child(dialog.gameObject, "RandomGoal"), Child(dialog.gameObject, "RedGoal") });
        MedalUI medal = Child(dialog.gameObject, "Medal").AddComponent<MedalUI>();
        Set(medal, "medalArea", medal.gameObject);
        Set(Panel, "medalUI", medal);

        // The stations root stays inactive until its prefab and the stage panel are set, so
        // StationManager wakes with both.
        GameObject stations = Child(null, "Stations", false);
        StationManager manager = stations.AddComponent<StationManager>();
        Set(manager, "stationPrefab", StationPrefab());
        Set(manager, "stagePanel", Panel);
        stations.SetActive(true);

        GameObject mainObject = Child(null, "Main", false);
        Main = mainObject.AddComponent<Main>();
        Main.MainCanvas = canvas.transform;
        Main.DailyReward = daily;
        Main.EventButton = Child(canvas, "EventButton");
        Main.EventGotoButton = Child(canvas, "EventGoto").AddComponent<Button>();
        Set(Main, "optionUIAdapter", mainObject.AddComponent<OptionUIAdapter>());
        // The back-to-top button's text key is "quit"; the option reload test counts the buttons
        // carrying it.
        Set(Main, "backToTopFuncButton", new OptionUIAdapter.FuncButtonData { TextKey = "quit" });
        Set(Main, "quitTutorButton", Child(canvas, "QuitTutor"));
        Main.DailyBonusDialog = Dialog(canvas, "DailyBonus");
        GalleryDialog = Main.GalleryDialog = Dialog(canvas, "GalleryDialog");
        Gallery gallery = Child(GalleryDialog.gameObject, "Gallery").AddComponent<Gallery>();
        // The gallery reads the real cutscene list from the Data folder rather than a made-up one.
        gallery.List = (CutsceneList)Program.LoadAsset(typeof(CutsceneList), DataDir);
        gallery.FirstCutsceneButton = Child(gallery.gameObject, "Cutscene").AddComponent<Button>();
        Add<LangTextCtrl>(gallery.FirstCutsceneButton.gameObject, "Label");
        Child(gallery.FirstCutsceneButton.gameObject, "Clear");
        Child(gallery.FirstCutsceneButton.gameObject, "Lock");
        mainObject.SetActive(true);

        DialogController mapDialog = Dialog(canvas, "MapPanel");
        MapPanel = mapDialog.gameObject.AddComponent<MapPanel>();
        ToggleGroup group = Child(mapDialog.gameObject, "Maps").AddComponent<ToggleGroup>();
        Set(MapPanel, "mapToggleGroup", group);
        // Toggle order matters: index 0 is "teach" and index 1 is "main", so MapPanel.OnToggle(1)
        // selects the main map.
        foreach (string map in new[] { "teach", "main" })
            Child(group.gameObject, map).AddComponent<Toggle>().group = group;
        LangTextCtrl title = Add<LangTextCtrl>(mapDialog.gameObject, "Title");
        // The title starts hidden; a test reads its LangKey after a toggle sets it.
        title.gameObject.SetActive(false);
        Set(MapPanel, "mapTitle", title);
        Set(MapPanel, "selectMapText", Add<LangTextCtrl>(mapDialog.gameObject, "Select"));
        Set(MapPanel, "okButton", Child(mapDialog.gameObject, "OK").AddComponent<Button>());

        GameObject packs = Child(canvas, "Packs", false);
        Packs = packs.AddComponent<EventPackManager>();
        Set(Packs, "storeAdapter", packs.AddComponent<StoreAdapter>());
        Set(Packs, "starterPack", Child(packs, "Starter"));
        Set(Packs, "eventPack", Child(packs, "Event"));
        Packs.DailyBonus = Child(packs, "Bonus");
        Packs.Xmas16Pack = Child(packs, "Xmas");
        packs.SetActive(true);
    }

    /// <summary>The Station prefab: an asset, so it is kept under an inactive holder and only its copies run.</summary>
    static GameObject StationPrefab()
    {
        // Copies of this object are active under the stations root, while this one stays under an
        // inactive holder.
        GameObject go = Child(Child(null, "Prefabs", false), "Station");
        Station station = go.AddComponent<Station>();
        Set(station, "starObj", new List<GameObject> { Child(go, "Star1"), Child(go, "Star2"), Child(go, "Star3") });
        Set(station, "lockedObj", Child(go, "Locked"));
        Set(station, "openedObj", Child(go, "Opened"));
        Set(station, "clearedObj", Child(go, "Cleared"));
        Set(station, "unlockAni", Child(go, "Unlock").AddComponent<Animator>());
        Set(station, "openedStationNumberText", Add<Text>(go, "OpenedNumber"));
        Set(station, "clearedStationNumberText", Add<Text>(go, "ClearedNumber"));
        Set(station, "medalObj", Add<Image>(go, "Medal"));
        GameObject friends = Child(go, "Friends");
        // Friend profiles shown on a marker live under this root; the map test looks for an
        // FBProfileUI under the a002 marker.
        Set(station, "fbFriendRoot", friends.transform);
        FBProfileUI friend = Add<FBProfileUI>(friends, "Friend");
        Set(friend, "headImg", friend.gameObject.AddComponent<RawImage>());
        station.Chest = Child(go, "Chest");
        return go;
    }

    /// <summary>The active marker of a station, or null.</summary>
    public static Station Marker(string stage)
    {
        // FindObjectsOfType skips inactive objects, so the prefab under its inactive holder is
        // never returned. Only an active copy is found, and the first one whose StationName
        // matches wins.
        foreach (Station s in UnityEngine.Object.FindObjectsOfType<Station>())
            if (s.StationName == stage)
                return s;
        return null;
    }

    public static void Stage(string stage, StageState state, int star = 0, int score = 0)
    {
        Base.Instance.PlayerData.Stage.Update(stage, state, star, score);
        // The record is saved right away, so a scene loaded next, or a relaunch, sees the new
        // state.
        Base.Instance.PlayerData.Stage.Save();
    }
}
