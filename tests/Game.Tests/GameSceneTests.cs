/*
 * Builds the game scene in code for the tests and drives it the way input and animations would.
 * Boot registers builder callbacks for the store, option, music and game scene names with
 * SceneManager, boots the program on the Data folder and loads the music scene. Each later load of
 * "Scenes/game" runs Build, which makes and wires the objects and stores the ones tests touch in
 * the static fields, so those fields always point at the most recent build. Fill and Set use
 * reflection to supply the serialized references a scene would hold. A test calls Boot, then Play,
 * closes the goal dialog, optionally rewrites cells with Lay, and acts through Drag or Tap before
 * running frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// "Scenes/game" made as the game scene holds it (with the store, option and music scenes it runs with), on a boot
/// made as the start does it. The objects the tests drive are kept in the fields each time the scene is made.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Folder next to the test binaries holding the settings and assets; Boot, Music and Build all
    /// load from it.
    /// </summary>
    public static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");
    /// <summary>
    /// Play clears this and Build sets it, so a non-null value means the scene has been built again
    /// since the last Play.
    /// </summary>
    public static GameView View;
    public static SourceBlockArray Sources;
    public static GameKeeper Keeper;
    public static EffectHub Hub;
    public static BoostPanel Boosts;
    public static DialogController BoostDialog;
    public static Button FreeVideo;

    /// <summary>
    /// The builders are registered before Program.Boot so that any load of these scene names during
    /// or after boot finds its content.
    /// </summary>
    public static Base Boot()
    {
        SceneManager.SetContent("Scenes/store", Store);
        SceneManager.SetContent("Scenes/option", Option);
        SceneManager.SetContent("bgms", Music);
        SceneManager.SetContent("Scenes/game", Build);
        Base game = Program.Boot(Program.LoadSettings(DataDir), DataDir);
        SceneManager.LoadScene("bgms", LoadSceneMode.Additive);
        // Runs three frames so start-up code has had its frames before the caller continues.
        PlayerLoop.Run(3);
        return game;
    }

    /// <summary>Opens the stage as its map station does, and runs frames until its goal dialog shows.</summary>
    public static void Play(string stage, Func<bool> until = null)
    {
        // Without clearing View, the wait below could succeed at once on the previous scene's view
        // instead of waiting for the new build.
        View = null;
        StationManager.CurrentStation = stage;
        Base.Instance.LoadingCtrl.LoadScene("Scenes/game");
        // The default condition is the goal dialog's launch; a given until replaces it, but View
        // must still be set first. The test fails if neither happens within 300 frames.
        Assert.True(PlayerLoop.RunUntil(() => View != null && (until ?? (() => View.GoalDialog.Dialog.ScreenBeh.IsLaunch))(), 300));
    }

    /// <summary>The store scene: the screen stack and StoreControl, with the icons of the stage rewards.</summary>
    static void Store()
    {
        // Made inactive so the stack, store, filled fields and icons are all in place before Unity
        // runs the components' Awake and OnEnable on activation.
        GameObject go = Child(null, "StoreControl", false);
        go.AddComponent<ScreenStackManager>();
        StoreControl store = go.AddComponent<StoreControl>();
        Fill(store);
        // Adds two named icons, each a 1×1 sprite with no texture.
        foreach (string item in new[] { "shuffle", "hammer" })
            store.IconList.Add(new StoreControl.StringSprite { Name = item, Img = Sprite.Create(null, new Rect(0, 0, 1, 1), new Vector2(0f, 0f), 1f) });
        go.SetActive(true);
    }

    static void Option()
    {
        // Same pattern as Store: the component is filled while its object is inactive, then
        // activated.
        GameObject go = Child(null, "Option", false);
        Fill(go.AddComponent<OptionUI>());
        go.SetActive(true);
    }

    static void Music()
    {
        GameObject go = Child(null, "Music", false);
        go.AddComponent<MusicSourceRoot>();
        // One child per music setting, named by its Primary value, each with an AudioSource
        // holding an empty clip.
        foreach (StageMusicSetting s in ((StageMusicSettings)Program.LoadAsset(typeof(StageMusicSettings), DataDir)).Settings)
            Child(go, s.Primary).AddComponent<AudioSource>().clip = new AudioClip();
        go.SetActive(true);
    }

    static void Build()
    {
        // Root stays inactive until the end of Build, so no component wakes before every reference
        // below has been assigned.
        GameObject root = Child(null, "Root", false);
        Child(root, "EventSystem").AddComponent<EventSystem>();
        GameObject cam = Child(root, "Main Camera");
        // The tag makes Camera.main return this camera, which Pointer relies on.
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        // Orthographic with size 10, so the view is 20 world units tall; Pointer's screen mapping
        // assumes this projection.
        camera.orthographic = true;
        camera.orthographicSize = 10f;
        cam.transform.position = new Vector3(5.57f, 5.57f, -10f);
        // Templates under this inactive object never run their own components.
        GameObject prefabs = Child(root, "Prefabs", false);

        Hub = Child(root, "EffectHub").AddComponent<EffectHub>();
        // Public EffectHub fields are filled by type: a GameObject field gets an effect named
        // after the field; a GameObject[] gets one effect per colour below Cell.Colors.Random,
        // named field name plus index; an AudioClip[] gets two empty clips. Fields of other types
        // are left as they are.
        foreach (FieldInfo f in typeof(EffectHub).GetFields())
        {
            if (f.FieldType == typeof(GameObject))
                f.SetValue(Hub, Effect(prefabs, f.Name));
            else if (f.FieldType == typeof(GameObject[]))
                f.SetValue(Hub, Array.ConvertAll(new int[(int)Cell.Colors.Random], i => Effect(prefabs, f.Name + i)));
            else if (f.FieldType == typeof(AudioClip[]))
                f.SetValue(Hub, new[] { new AudioClip(), new AudioClip() });
        }
        // Sprites are found by name in this collection, so every name below gets a 128×128 sprite
        // at 100 pixels per unit.
        BlockSprites sprites = Child(root, "BlockSprites").AddComponent<BlockSprites>();
        sprites.Collection = ScriptableObject.CreateInstance<SpriteCollection>();
        List<string> names = new List<string> { "exception", "over", "nexus", "board", "decal_2", "decal_3", "decal_bomb_0", "decal_cross_0", "decal_nexus_0" };
        // 8 colours × 6 tags add 48 names such as "red_goal_1".
        foreach (string c in new[] { "red", "blue", "green", "yellow", "halo", "ring", "void", "obstacle" })
            foreach (string t in new[] { "none", "goal", "holy", "shadow", "bomb", "cross" })
                names.Add(c + "_" + t + "_1");
        // Adds an edge and a corner name for each of the five codes, 10 names, so the collection
        // holds 9 + 48 + 10 = 67 sprites.
        foreach (string code in new[] { "02", "05", "06", "07", "15" })
            names.AddRange(new[] { "edge_" + code, "corner_" + code });
        foreach (string name in names)
        {
            // Created with a null texture.
            Sprite s = Sprite.Create(null, new Rect(0, 0, 128, 128), new Vector2(0f, 0f), 100f);
            s.name = name;
            sprites.Collection.List.Add(s);
        }

        GameObject game = Child(root, "Game");
        View = game.AddComponent<GameView>();
        game.AddComponent<BoxCollider2D>();
        View.MusicSettings = (StageMusicSettings)Program.LoadAsset(typeof(StageMusicSettings), DataDir);
        View.GameBlockPrefab = Block(prefabs, "GameBlock");
        View.ScoreTotal = Child(root, "Score").AddComponent<TextTweener>();
        // The score tweener's Text starts at "0".
        View.ScoreTotal.GetComponent<Text>().text = "0";
        View.CrossAnchor = Child(game, "CrossAnchor").transform;
        // Places the anchor at cell (0, 0)'s local position shifted by 4.83 on both axes.
        View.CrossAnchor.localPosition = GameBlock.ComputeLocalPosition(0, 0) + new Vector3(4.83f, 4.83f, 0f);
        View.BoostStrikeEffect = Child(game, "BoostStrikeEffect", false).AddComponent<BoostStrikeEffect>();
        // Hub and View share each goal view, so effects and the view update the same count text.
        Hub.StarGoalView = View.StarGoalView = GoalView(root, "StarGoal");
        Hub.SunGoalView = View.SunGoalView = GoalView(root, "SunGoal");
        Hub.MoonGoalView = View.MoonGoalView = GoalView(root, "MoonGoal");
        View.WonSplash = Child(root, "WonSplash", false).AddComponent<WonSplash>();
        // Three star children under the won splash.
        View.WonSplash.Stars = new[] { Child(View.WonSplash.gameObject, "1"), Child(View.WonSplash.gameObject, "2"), Child(View.WonSplash.gameObject, "3") };
        View.SourceSetup = Child(root, "SourceSetup").AddComponent<SourceSetup>();
        // Fill skips fields already set, so the references assigned above are kept and only the
        // remaining empty fields get defaults.
        Fill(View);

        Sources = Child(root, "Sources").AddComponent<SourceBlockArray>();
        // The source row sits below and to the right of the board origin.
        Sources.transform.localPosition = new Vector3(2f, -2.5f, 0f);
        Sources.View = View;
        View.SourceSetup.Blocks = Sources;
        // Three slots; each piece sits 3.5 units further along x: 0, 3.5 and 7.
        Sources.Pieces = new DragControl[3];
        for (int k = 0; k < 3; k++)
        {
            // Each piece knows its owner and slot index and carries two block objects.
            DragControl piece = Sources.Pieces[k] = Child(Sources.gameObject, "Piece" + k).AddComponent<DragControl>();
            piece.transform.localPosition = new Vector3(3.5f * k, 0f, 0f);
            piece.Owner = Sources;
            piece.Slot = k;
            piece.Blocks = new[] { Block(piece.gameObject, "0").GetComponent<GameBlock>(), Block(piece.gameObject, "1").GetComponent<GameBlock>() };
        }

        Keeper = root.AddComponent<GameKeeper>();
        Keeper.View = View;
        Keeper.SourceBlocks = Sources;
        // The keeper is hooked into the view's start before activation, so it sees the first
        // start.
        View.OnBeforeStart.AddListener(Keeper.OnBeforeGameViewStart);
        Boosts = Child(root, "BoostPanel").AddComponent<BoostPanel>();
        // Private fields are set by name through reflection.
        Set(Boosts, "gameView", View);
        // BoostSlots runs before Fill(Boosts) so its dialog and button are the ones kept rather
        // than objects made by Fill.
        BoostSlots();
        Fill(Boosts);
        View.OnInitialize.AddListener(v => Boosts.OnGameViewInitialize());
        // These listeners reference the dialogs and tool of the view, so they follow Fill(View),
        // which supplies any of those fields still empty.
        View.OnEnableTools.AddListener(View.GameTool.EnableTools);
        View.GameTool.OnChanged.AddListener(View.SourceSetup.OnToolChanged);
        View.RewardDialog.OnDialogEnd.AddListener(View.OnRewardDialogClose);
        View.AddMovesDialog.OnDialogStart.AddListener(View.OnAddFreeMovesDialogStart);
        View.AddMovesDialog.OnDialogEnd.AddListener(View.OnAddFreeMovesDialogEnd);
        // The continue dialog gets its own AddMovesUI, wired to the view and to that dialog
        // through private fields.
        AddMovesUI addMoves = View.AddMovesDialog.gameObject.AddComponent<AddMovesUI>();
        Set(addMoves, "storeid", "com.example.game.continue");
        Set(addMoves, "gameView", View);
        Set(addMoves, "dialog", View.AddMovesDialog);
        // A border template with an edge and a corner renderer; the view's border change calls
        // LayAround on it.
        GameObject border = Child(prefabs, "Border");
        Child(border, "Edge").AddComponent<SpriteRenderer>();
        Child(border, "Corner").AddComponent<SpriteRenderer>();
        View.OnBorderChange.AddListener(border.AddComponent<BorderBlock>().LayAround);
        // Activating the root wakes every component of the scene at once, with all references in
        // place.
        root.SetActive(true);
    }

    /// <summary>The boost dialog wired to the panel, its free video button, three slots and a sprite a kind.</summary>
    static void BoostSlots()
    {
        // The dialog's start and end are forwarded to the panel and it is stored in the panel's
        // private field.
        BoostDialog = Child(Boosts.gameObject, "Dialog").AddComponent<DialogController>();
        Fill(BoostDialog);
        BoostDialog.OnDialogStart.AddListener(Boosts.OnDialogStart);
        BoostDialog.OnDialogEnd.AddListener(Boosts.OnDialogEnd);
        Set(Boosts, "dialogController", BoostDialog);
        // Kept in FreeVideo so tests can reach the button; the panel receives its GameObject.
        Set(Boosts, "freeVideoButton", (FreeVideo = Child(Boosts.gameObject, "FreeVideo").AddComponent<Button>()).gameObject);
        // One sprite per boost kind; the normal and selected arrays are the same array.
        Boosts.BoostSprites = Boosts.SelectedBoostSprites = Array.ConvertAll(new int[(int)Boost.Kinds.Count], k => Sprite.Create(null, new Rect(0, 0, 128, 128), new Vector2(0f, 0f), 100f));
        Boosts.PopBoostSound = new AudioClip[3];
        // Three inactive effect objects and three icon and selected images, one per slot.
        Boosts.BoostIconEffects = Array.ConvertAll(new int[3], k => Child(Boosts.gameObject, "Effect", false));
        Boosts.BoostIcons = Array.ConvertAll(new int[3], k => Child(Boosts.gameObject, "Icon").AddComponent<Image>());
        Boosts.SelectedBoostIcons = Array.ConvertAll(new int[3], k => Child(Boosts.gameObject, "Selected").AddComponent<Image>());
        Boosts.BoostToggles = new Toggle[3];
        for (int k = 0; k < 3; k++)
        {
            // Each listener captures its own copy; capturing k would leave every toggle reporting
            // 3 once the loop has ended.
            int slot = k;
            Boosts.BoostToggles[k] = Child(Boosts.gameObject, "Toggle" + k).AddComponent<Toggle>();
            Boosts.BoostToggles[k].onValueChanged.AddListener(on => Boosts.OnBoostToggle(slot));
        }
    }

    /// <summary>An effect prefab: a particle system with a renderer, a link scaler, and three particle children, the
    /// first a "Text" label (for the score pops).</summary>
    static GameObject Effect(GameObject prefabs, string name)
    {
        // Effects are made under the inactive Prefabs object, so their particle systems do not run
        // there.
        GameObject go = Child(prefabs, name);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<SpriteRenderer>();
        NexusLinkScaler scaler = go.AddComponent<NexusLinkScaler>();
        // Empty arrays give the scaler nothing to scale rather than null fields.
        scaler.Links = new ParticleSystem[0];
        scaler.Flares = new ParticleSystem[0];
        // The "Text" child carries both a Text and its own particle system.
        Child(go, "Text").AddComponent<Text>().gameObject.AddComponent<ParticleSystem>();
        Child(go, "1").AddComponent<ParticleSystem>();
        Child(go, "2").AddComponent<ParticleSystem>();
        return go;
    }

    /// <summary>The block prefab: its sprite on the root, the decal, group mask and animated group effect below.</summary>
    static GameObject Block(GameObject parent, string name)
    {
        // The block's renderers are private fields, set by name.
        GameObject go = Child(parent, name);
        GameBlock block = go.AddComponent<GameBlock>();
        Set(block, "sprite", go.AddComponent<SpriteRenderer>());
        Set(block, "decal", Child(go, "Decal").AddComponent<SpriteRenderer>());
        Set(block, "groupMask", Child(go, "GroupMask").AddComponent<SpriteRenderer>());
        SpriteRenderer effect = Child(go, "GroupEffect").AddComponent<SpriteRenderer>();
        // The group effect renderer also gets an Animator.
        effect.gameObject.AddComponent<Animator>();
        Set(block, "groupEffect", effect);
        return go;
    }

    static GoalView GoalView(GameObject parent, string name)
    {
        // Goal views start inactive, each with a "Count" Text child for its number.
        GoalView view = Child(parent, name, false).AddComponent<GoalView>();
        view.CountText = Child(view.gameObject, "Count").AddComponent<Text>();
        return view;
    }

    /// <summary>
    /// Fills the empty serialized fields of a game component as its scene does: an event each, an empty array, and
    /// an object of its own under the component's for an object (kept inactive) or a component field, the game's
    /// components filled the same way, three levels down.
    /// </summary>
    public static void Fill(Component c, int depth = 3)
    {
        // Walks from the concrete type up to MonoBehaviour; DeclaredOnly makes each field come
        // from exactly one level of the chain.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type type = f.FieldType;
                // Skips fields already holding a value, fields marked NonSerialized, and private
                // fields without SerializeField, matching the fields Unity would serialize.
                if (f.GetValue(c) != null || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    continue;
                // Events get a new instance and arrays an empty one at any depth; GameObject,
                // Transform and component fields need depth above zero.
                if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type))
                    f.SetValue(c, Activator.CreateInstance(type));
                else if (type.IsArray)
                    f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                else if (depth > 0 && type == typeof(GameObject))
                    f.SetValue(c, Child(c.gameObject, f.Name, false));
                else if (depth > 0 && type == typeof(Transform))
                    f.SetValue(c, Child(c.gameObject, f.Name).transform);
                else if (depth > 0 && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    // A concrete component type is added to a new child named after the field;
                    // abstract types are left null.
                    Component made = Child(c.gameObject, f.Name).AddComponent(type);
                    // Only components from the game's own assembly are filled again, one level
                    // shallower: Fill(View) fills at 3, their components at 2, then 1, and at 0
                    // only events and arrays are made.
                    if (type.Assembly == typeof(GameView).Assembly)
                        Fill(made, depth - 1);
                    f.SetValue(c, made);
                }
            }
    }

    public static void Set(object target, string field, object value)
    {
        // Finds public or private instance fields by name; private fields of a base class are not
        // found this way, and an unknown name makes GetField return null so SetValue throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        // The active state is set before parenting; SetParent with false keeps the child at local
        // zero under its parent.
        GameObject child = new GameObject(name);
        child.SetActive(active);
        if (parent != null)
            child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Closes a dialog as its close animation does, to its end.</summary>
    public static void Close(DialogController dialog)
    {
        // Runs what the close animation's events would call, in order, so the dialog reaches its
        // fully closed state without frames.
        dialog.Close();
        dialog.OnDialogCloseComplete();
        dialog.OnDialogNone();
    }

    /// <summary>Lays the rows (BoardTests' letters, rows[y][x], the rest empty) on the cells of the stage's board.</summary>
    public static void Lay(params string[] rows)
    {
        // Lay works on the loaded stage's grid.
        Grid grid = View.GetGame().Grid;
        for (int x = 0; x < grid.Width; x++)
            for (int y = 0; y < grid.Height; y++)
                if (grid.Cells[x, y] != null)
                    grid.Cells[x, y] = BoardTests.ToCell(y < rows.Length && x < rows[y].Length ? rows[y][x] : '.');
        // The grid is recomputed before the view is redrawn without effects.
        grid.ResetAndCompute();
        View.UpdateArrayWithoutEffect();
    }

    /// <summary>The middle of cells (i, j) and (k, l): where a piece's centre goes to land on them.</summary>
    public static Vector3 Between(int i, int j, int k, int l)
    {
        // For example Between(0, 3, 0, 4) is the midpoint of the two cells' local positions.
        return (GameBlock.ComputeLocalPosition(i, j) + GameBlock.ComputeLocalPosition(k, l)) / 2f;
    }

    /// <summary>The pointer's screen position over a world point, for the main camera.</summary>
    public static PointerEventData Pointer(Vector3 world)
    {
        Camera cam = Camera.main;
        // Half-height is the orthographic size; half-width scales it by the screen's aspect ratio.
        float halfHeight = cam.orthographicSize;
        float halfWidth = halfHeight * Screen.width / Screen.height;
        // A point at the camera's x maps to Screen.width / 2; one at halfWidth to its right maps
        // to Screen.width.
        Vector3 d = world - cam.transform.position;
        return new PointerEventData(EventSystem.current)
        {
            position = new Vector2((d.x / halfWidth + 1f) * Screen.width / 2f, (d.y / halfHeight + 1f) * Screen.height / 2f)
        };
    }

    /// <summary>Drags a piece as the event system does, dropping it with its centre on the board's local point.</summary>
    public static void Drag(DragControl piece, Vector3 boardLocal)
    {
        // The target is converted from board-local to world space through the view's transform.
        Vector3 to = View.transform.TransformPoint(boardLocal);
        // Begins at the piece's own position, drags to the midpoint and then to the target, and
        // ends the drag there.
        piece.OnBeginDrag(Pointer(piece.transform.position));
        piece.OnDrag(Pointer((piece.transform.position + to) / 2f));
        piece.OnDrag(Pointer(to));
        piece.OnEndDrag(Pointer(to));
    }

    /// <summary>Taps the block of cell (i, j).</summary>
    public static void Tap(int i, int j)
    {
        // Cell (i, j)'s local position is turned into a world point and then into a pointer press
        // on the view.
        View.OnPointerDown(Pointer(View.transform.TransformPoint(GameBlock.ComputeLocalPosition(i, j))));
    }
}

public class GameSceneTests : EngineTest
{
    [Fact]
    public void AStageIsBuiltFromItsDataDealsTakesADropClearsATappedGroupAndIsWon()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        GameView view = GameScene.View;
        Game game = view.GetGame();
        // Layout "b001" is checked cell by cell against the view and the grid.
        int[,] layout = Boards.Dict["b001"].Layout;
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
            {
                // A nonzero layout value has a block; a value with tens digit 1 is a goal, e.g. 12
                // / 10 = 1 and 1 % 10 = 1.
                Assert.Equal(layout[i, j] != 0, view.GameBlocks[i, j] != null);
                Assert.Equal(layout[i, j] / 10 % 10 == 1, game.Grid.Cells[i, j].Tag == Cell.Tags.Goal);
                Assert.True(game.Grid.Cells[i, j].IsEmpty() || game.Grid.Cells[i, j].Color == Cell.Colors.Red);
            }
        // The built board is expected to hold 36 border blocks.
        Assert.Equal(36, view.GetComponentsInChildren<BorderBlock>().Length);
        GameScene.Close(view.GoalDialog.Dialog);
        // The star goal starts at 4.
        Assert.Equal("4", view.StarGoalView.CountText.text);

        // "V/H": a vertical and a horizontal piece of the stage's one colour; the third slot stays empty.
        DragControl[] pieces = GameScene.Sources.Pieces;
        // GetSources is expected to hold two dealt pieces, the first vertical.
        SourceSetup.Source[] dealt = GameScene.Sources.GetSources();
        Assert.Equal(2, dealt.Length);
        Assert.True(dealt[0].Vertical && !dealt[1].Vertical);
        Assert.True(pieces[0].gameObject.activeSelf && pieces[1].gameObject.activeSelf && !pieces[2].gameObject.activeSelf);
        Assert.Equal(Cell.Colors.Red, dealt[1].Cells[1].Color);

        // Its centre between cells (0, 1) and (0, 0), away from the block.
        GameScene.Drag(pieces[0], new Vector3(0.74f, 1.43f, 0f));
        // One step is taken and the step text reads 19.
        Assert.Equal(1, game.Step);
        Assert.Equal("19", view.StepText.text);
        Assert.False(game.Grid.Cells[0, 1].IsEmpty() || game.Grid.Cells[0, 0].IsEmpty());
        // After the drop the piece is back at its slot's origin.
        Assert.Equal(Vector3.zero, pieces[0].transform.localPosition);
        PlayerLoop.Run(5);

        GameScene.Tap(3, 3);
        // Waits up to 600 frames for the tap at (3, 3) to end in a win.
        Assert.True(PlayerLoop.RunUntil(() => view.HasWon, 600));
        Assert.Equal(0, game.GetGoalCount());
        // With the goal count at zero the star goal shows no text.
        Assert.Equal("", view.StarGoalView.CountText.text);
        Assert.True(game.Score.Total > 0);
        // The win is saved as cleared with the game's star count, and progress moves to "a002".
        StageScore saved = Base.Instance.PlayerData.Stage.Get("a001");
        Assert.Equal(StageState.Clear, saved.State);
        Assert.Equal(game.Score.Star, saved.Star);
        Assert.Equal("a002", Base.Instance.PlayerData.GetString("StageProgress", ""));
    }

    [Fact]
    public void AFiredCrossClearsItsLinesOutwardFromItself()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        GameView view = GameScene.View;
        GameScene.Close(view.GoalDialog.Dialog);
        // A red run ending in a cross, blue cells one and four cells up the cross's column, a goal away from it.
        GameScene.Lay("RRc", "..B", "", "", "..B", "", "", "...g");
        // A nonzero delay spaces the cross's clears over time; the test waits for the farther blue
        // block and then expects the nearer one already cleared.
        GameScene.Hub.CrossClearDelay = 0.5f;
        SpriteRenderer near = view.GameBlocks[2, 1].GetSpriteRenderer(), far = view.GameBlocks[2, 4].GetSpriteRenderer();

        // Just off the board's edge, beside the group: nothing.
        GameScene.Tap(-1, 0);
        // The tap on (-1, 0) comes first; tapping (0, 0) then starts the red group with its cross.
        GameScene.Tap(0, 0);
        Assert.True(PlayerLoop.RunUntil(() => far.sprite == null, 600));
        Assert.Null(near.sprite);
        Assert.True(view.GetGame().Grid.Cells[2, 4].IsEmpty());
    }

    [Fact]
    public void ClearedSunAndMoonBlocksFlyToTheirOwnGoals()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        GameView view = GameScene.View;
        GameScene.Close(view.GoalDialog.Dialog);
        // The sun block is the group's middle, where its bomb is made.
        GameScene.Lay(".B.", "BhB", ".s.", "", "", "", "", "...g");
        // Both goals are set to 1 so the cleared sun and moon blocks each bring one to zero,
        // leaving their texts blank.
        view.SunGoalView.SetCount(1);
        view.MoonGoalView.SetCount(1);
        string stars = view.StarGoalView.CountText.text;

        GameScene.Tap(1, 0);
        Assert.True(PlayerLoop.RunUntil(() => view.SunGoalView.CountText.text == "" && view.MoonGoalView.CountText.text == "", 600));
        // The star goal's text is unchanged.
        Assert.Equal(stars, view.StarGoalView.CountText.text);
    }

    [Fact]
    public void ANexusLinkStretchedToLengthSetsOnlyItsBoundsThirdValue()
    {
        // A bare link with one beam whose material starts at bounds (1, 2, 3, 4).
        GameObject link = new GameObject("Link");
        NexusLinkScaler scaler = link.AddComponent<NexusLinkScaler>();
        ParticleSystem beam = GameScene.Child(link, "Beam").AddComponent<ParticleSystem>();
        Material material = beam.gameObject.AddComponent<SpriteRenderer>().material;
        material.SetVector("_Bounds", new Vector4(1f, 2f, 3f, 4f));
        scaler.Links = new[] { beam };
        scaler.Flares = new ParticleSystem[0];

        // SetScale(0.25) leaves x, y and w alone and sets z to 3 × 0.25 = 0.75.
        scaler.SetScale(0.25f);
        Assert.Equal(new Vector4(1f, 2f, 0.75f, 4f), material.GetVector("_Bounds"));
    }

    [Fact]
    public void AStageRewardIsGrantedOnTheFirstWinOnly()
    {
        Base game = GameScene.Boot();
        // Opened as the map's hero does on reaching its station.
        game.PlayerData.Stage.Update("a003", StageState.Open, 0, 0);
        GameScene.Play("a003");
        // Two plays of the same stage: the reward must appear only on the first win.
        for (int play = 0; play < 2; play++)
        {
            GameView view = GameScene.View;
            GameScene.Close(view.GoalDialog.Dialog);
            GameScene.Lay("RgR");
            GameScene.Tap(0, 0);
            Transform won = view.ResultUI.transform.Find("winPanel");
            Assert.True(PlayerLoop.RunUntil(() => view.RewardDialog.ScreenBeh.IsLaunch || won.gameObject.activeSelf, 600));
            // Shuffle stays at 1 after both wins, so the reward is granted once.
            Assert.Equal(1, game.PlayerData.GetInt("Shuffle"));
            Assert.Equal(play == 0, view.RewardDialog.ScreenBeh.IsLaunch);
            if (play == 0)
                GameScene.Close(view.RewardDialog);
            Assert.True(PlayerLoop.RunUntil(() => won.gameObject.activeSelf, 600));
            Assert.Equal("s001", game.PlayerData.GetString("StageProgress", ""));
            // Played again: a won stage is restarted without a heart.
            view.Restart();
            // Restarting a won stage leaves the hearts at 5.
            Assert.Equal(5, HeartManager.HeartCount);
            // Waits for a new view whose goal dialog has launched before the next play.
            Assert.True(PlayerLoop.RunUntil(() => GameScene.View != view && GameScene.View.GoalDialog.Dialog.ScreenBeh.IsLaunch, 300));
        }
    }

    [Fact]
    public void TheFirstClearOfTheTwentyFifthStationAsksForARatingAndASecondDoesNot()
    {
        Base game = GameScene.Boot();
        // "s025" is opened on the "main" map, then cleared twice.
        game.PlayerData.Stage.Update("s025", StageState.Open, 0, 0);
        MapManager.Map = "main";
        for (int play = 0; play < 2; play++)
        {
            GameScene.Play("s025");
            GameView view = GameScene.View;
            GameScene.Close(view.GoalDialog.Dialog);
            view.WinNow();
            Assert.True(PlayerLoop.RunUntil(() => view.ResultUI.transform.Find("winPanel").gameObject.activeSelf, 600));
            view.Restart();
            // The rating popup exists after the first win only.
            Assert.Equal(play == 0, UnityEngine.Object.FindObjectOfType<AndroidRateUsPopUp>() != null);
            PlayerLoop.Run(2);
        }
    }

    [Fact]
    public void AFreeStageOutOfStepsIsLost()
    {
        GameScene.Boot();
        GameScene.Play("a001");
        GameView view = GameScene.View;
        GameScene.Close(view.GoalDialog.Dialog);
        // No group waits on the board, and one step is left.
        GameScene.Lay("g");
        // One step is left before the drop.
        view.GetGame().Step = view.GetGame().MaxStep - 1;
        // The drop uses the last step and leaves no group, so the stage is lost for lack of moves.
        GameScene.Drag(GameScene.Sources.Pieces[0], GameScene.Between(0, 3, 0, 4));
        Assert.True(PlayerLoop.RunUntil(() => view.ResultUI.transform.Find("losePanel").gameObject.activeSelf, 600));
        Assert.Equal("stage_lose_cannotmove", view.ResultUI.LoseText.LangKey);
        // The continue dialog is not offered.
        Assert.False(view.AddMovesDialog.ScreenBeh.IsLaunch);
    }
}
