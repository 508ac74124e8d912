// The host's part of what Unity's scenes and prefabs would hold: only the objects, components and
// fields that the scripts look up, with blank art. Register() makes them known to the engine
// stand-in; the Player and the tests both use it.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    /// <summary>
    /// Makes Register idempotent. After the first call it returns at once, so the scene and prefab
    /// builders are handed to Host only once, however many callers there are.
    /// </summary>
    static bool registered;

    public static void Register()
    {
        if (registered) return;
        registered = true;
        // Prefabs go in before the scenes, because the scene builders fetch prefabs by path
        // through Resources.Load ("Osiri/..." in Country, "Puzzle/OsiriBlock" in BuildPuzzle).
        RegisterPrefabs();
        Host.RegisterScene("タイトル", BuildTitle);
        Host.RegisterScene("World", BuildWorld);
        Host.RegisterScene("Puzzle", BuildPuzzle);
    }

    #region helpers
    /// <summary>
    /// SetParent with worldPositionStays false makes the position local to the parent, and z is
    /// always 0. For example, Make("X", p, 1, 2) sits at local (1, 2, 0) under p. A null parent
    /// gives a root object. The active flag is applied last.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Adds the component, then runs the optional setter on it. Callers can fill fields in one
    /// expression and still get the component back, as BuildPuzzle does for PuzzleManager.
    /// </summary>
    static T With<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    /// <summary>
    /// The sprite is a blank one named after the object, which is the name the Player's show
    /// command prints in brackets.
    /// </summary>
    static GameObject Sprite(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = Make(name, parent, x, y, active);
        With<SpriteRenderer>(go, r => r.sprite = new Sprite(name));
        return go;
    }

    /// <summary>An object that a touch reaches: a box collider and OnClickHandler.</summary>
    static GameObject Clickable(string name, Transform parent, float x, float y, float w = 1, float h = 1)
    {
        // The box is centred on the object, 1 by 1 unless sizes are given. TitleScreen passes 7.5
        // by 13.34.
        var go = Sprite(name, parent, x, y);
        With<BoxCollider2D>(go, c => c.size = new Vector2(w, h));
        With<OnClickHandler>(go);
        return go;
    }

    /// <summary>
    /// Unlike Clickable, this has no collider: the art is an Image and the touch goes through
    /// Button plus OnClickHandler.
    /// </summary>
    static GameObject UIButton(string name, Transform parent, float x, float y)
    {
        var go = Make(name, parent, x, y);
        With<Image>(go, i => i.sprite = new Sprite(name));
        With<Button>(go);
        With<OnClickHandler>(go);
        return go;
    }

    /// <summary>
    /// The default text is "" rather than null, so show still prints the object with an empty
    /// quoted text.
    /// </summary>
    static GameObject Text(string name, Transform parent, string text = "")
    {
        var go = Make(name, parent);
        With<Text>(go, t => t.text = text);
        return go;
    }

    /// <summary>
    /// Each (name, length, loop) tuple becomes one AnimationClip, kept in the order given. For
    /// example, ("Sit", 1f, false) gives a single one-second clip that plays once.
    /// </summary>
    static RuntimeAnimatorController Controller(params (string name, float length, bool loop)[] states)
    {
        var controller = new RuntimeAnimatorController();
        controller.animationClips = Array.ConvertAll(states, s => new AnimationClip { name = s.name, length = s.length, isLooping = s.loop });
        return controller;
    }

    /// <summary>
    /// Every scene builder calls this first, so each scene gets its own root "Main Camera" at the
    /// origin with the audio listener.
    /// </summary>
    static void Camera()
    {
        var go = Make("Main Camera", null, 0, 0);
        With<Camera>(go);
        With<AudioListener>(go);
    }
    #endregion

    #region prefabs
    static void RegisterPrefabs()
    {
        Host.RegisterPrefab("FukidasiSet", () =>
        {
            // The set starts inactive, 2.2 units up.
            var set = Make("FukidasiSet", null, 0, 2.2f, false);
            With<FukidasiSet>(set);
            string[] choices = { "OyatsuFukidasi", "Mofumofu1", "Mofumofu2", "Mofumofu3" };
            for (int i = 0; i < choices.Length; i++)
            {
                // The choices sit at x = -1.5 + i, that is -1.5, -0.5, 0.5 and 1.5, one unit
                // apart. Their default 1 by 1 colliders therefore touch without overlapping.
                var choice = Clickable(choices[i], set.transform, -1.5f + i, 0);
                With<Rigidbody2D>(choice);
                // おやつがキラキラ（レベルが上がる選択肢）
                Sprite("kirakira", choice.transform, 0, 0, i == 0);
            }
            return set;
        });
        // A plain sprite half a unit above the origin, with no components beyond its renderer.
        Host.RegisterPrefab("Oyatsu", () => Sprite("Oyatsu", null, 0, 0.5f));
        // Each dialog prefab is an empty object named after it and registered under the "Dialogs/"
        // prefix. The foreach variable is fresh on each pass, so every lambda keeps its own name.
        foreach (string dialog in new[] { "OyatsuDialog", "AdMovieDialogTrain1", "AdMovieDialogTrain2", "AdMovieDialogRobot", "HomeDialog", "LevelMaxScreen" })
        {
            Host.RegisterPrefab("Dialogs/" + dialog, () => Make(dialog, null));
        }
        // The runner and the watcher share one object. AutoTestTests instantiates this prefab
        // through Resources.Load and waits for AutoTestEndCanvas.
        Host.RegisterPrefab("AutoTestRunner", () =>
        {
            var runner = Make("AutoTestRunner", null);
            With<AutoTestRunner>(runner);
            With<GameStateWatcher>(runner);
            return runner;
        });
        // Only プリン passes true, which gives it an extra level-1 petting child that starts on its
        // own.
        Host.RegisterPrefab("Osiri/プリン", () => Osiri("プリン", true));
        Host.RegisterPrefab("Osiri/モチ", () => Osiri("モチ", false));
        Host.RegisterPrefab("Osiri/タコス", () => Osiri("タコス", false));
        Host.RegisterPrefab("Puzzle/OsiriBlock", () =>
        {
            var block = Sprite("OsiriBlock", null);
            With<PuzzleOsiri>(block);
            // Two clips: "Empty" loops and "OsiriBlock" plays once, both 0.5 s long. The
            // ColorBlock sprite is added as a child.
            With<Animator>(block, a => a.runtimeAnimatorController = Controller(("Empty", 0.5f, true), ("OsiriBlock", 0.5f, false)));
            Sprite("ColorBlock", block.transform);
            return block;
        });
    }

    /// <summary>A creature: idle, snack, and petting motions of levels 1 to 3.</summary>
    /// <summary>A creature's motion: its speed goes through the "Speed" parameter.</summary>
    static RuntimeAnimatorController Motion(string name, float length, bool loop)
    {
        var controller = Controller((name, length, loop));
        controller.parameterNames = new[] { "Speed" };
        return controller;
    }

    static GameObject Osiri(string name, bool startAnimation)
    {
        var root = Make(name, null);
        // BaseStayTime is 3 for every creature, and the face sprite is named name + "Face", for
        // example "プリンFace".
        With<WorldOsiri>(root, o => { o.OsiriName = name; o.BaseStayTime = 3; o.FaceImage = new Sprite(name + "Face"); });
        With<Rigidbody2D>(root);
        Sprite("PositionMarker", root.transform);
        // Two motion children, Taiki (1 s, looping) and Oyatsu (1.5 s, once). Each gets a 2 by 2
        // collider and a Shadow one unit below it.
        foreach (var (motion, length, loop) in new[] { ("Taiki", 1f, true), ("Oyatsu", 1.5f, false) })
        {
            var go = Sprite(motion, root.transform);
            With<Animator>(go, a => a.runtimeAnimatorController = Motion(motion, length, loop));
            With<BoxCollider2D>(go, c => c.size = new Vector2(2, 2));
            Sprite("Shadow", go.transform, 0, -1);
        }
        // The plain type, reused for every entry that needs no special playback.
        var tap = MofuMofuParameter.Type.通常;
        Petting(root, 1, false, false, ("左上タップ", tap), ("左下タップ", tap), ("右上タップ", tap), ("右下タップ", tap));
        // With startAnimation, the root holds two children named "Petting1": this one has
        // StartAnimation set and only the two left-hand taps.
        if (startAnimation) Petting(root, 1, true, false, ("左上タップ", tap), ("左下タップ", tap));
        Petting(root, 2, false, true, ("右フリック", MofuMofuParameter.Type.反転), ("左フリック", tap));
        // Level 3 mixes all three types in one list: reversed playback, plain, and flipped.
        Petting(root, 3, false, false, ("右上タップ", MofuMofuParameter.Type.逆再生), ("左下タップ", tap), ("右フリック", MofuMofuParameter.Type.反転));
        return root;
    }

    /// <summary>
    /// Every listed animation is marked active. The motion loops only when start is true. The 4 by
    /// 4 collider is twice the width of the motion colliders.
    /// </summary>
    static void Petting(GameObject root, int level, bool start, bool nonStop, params (string name, MofuMofuParameter.Type type)[] animations)
    {
        var go = Sprite("Petting" + level, root.transform);
        With<MofuMofuParameter>(go, p =>
        {
            p.Level = level;
            p.StartAnimation = start;
            p.NonStopAnimation = nonStop;
            p.AnimationList = Array.ConvertAll(animations, a => new MofuMofuParameter.AnimationInfo { name = a.name, isActive = true, type = a.type });
        });
        With<Animator>(go, a => a.runtimeAnimatorController = Motion("MofuMofu" + level, 1f, start));
        With<BoxCollider2D>(go, c => c.size = new Vector2(4, 4));
    }
    #endregion

    #region scenes
    static void BuildTitle()
    {
        Camera();
        var title = Make("Title", null);
        With<Title>(title);
        // The touch area of the title is a 7.5 by 13.34 box, the same size as the World object's
        // collider.
        var screen = Clickable("TitleScreen", title.transform, 0, 0, 7.5f, 13.34f);
        var name = Text("TitleText", screen.transform);
        // TitleText starts empty; its text comes from TextLocalization through the key.
        With<TextLocalization>(name, t => t.Key = "[App]FULL_NAME");

        // バグレポートはシーンをまたいで１つ
        if (GameObject.Find("BugReportingConfigureOnly") == null)
        {
            var bugReporting = Make("BugReportingConfigureOnly", null);
            With<BugReportingConfigureOnly>(bugReporting);
            UnityEngine.Object.DontDestroyOnLoad(bugReporting);
            var monitor = Make("FramerateMonitor", null);
            With<FramerateMonitor>(monitor);
            UnityEngine.Object.DontDestroyOnLoad(monitor);
        }
    }

    static void BuildWorld()
    {
        Camera();
        var world = Make("World", null);
        With<World>(world);
        // The World object gets a 7.5 by 13.34 collider, the same size as the title's touch area.
        With<BoxCollider2D>(world, c => c.size = new Vector2(7.5f, 13.34f));

        var group = Make("DefaultGroup", world.transform).transform;
        var ui = Make("UICanvas", group).transform;
        string[] buttons = { "OsiriButton", "OyatsuButton", "MapButton", "PuzzleButton", "ShareButton待機" };
        // Five buttons on one row at y = -6, with x = -3 + 1.5i: -3, -1.5, 0, 1.5, 3.
        for (int i = 0; i < buttons.Length; i++) UIButton(buttons[i], ui, -3 + 1.5f * i, -6);
        // Only 日本 starts active. It lists プリン at rate 1 and モチ at rate 0.5; LA and Mexico each
        // list a single creature at rate 1.
        Country(group, "日本", true, ("プリン", 1f), ("モチ", 0.5f));
        Country(group, "LA", false, ("モチ", 1f));
        Country(group, "Mexico", false, ("タコス", 1f));
        Clickable("Screen", group, 0, 5, 7.5f, 2);
        Clickable("Train1", group, -3, 4);
        Clickable("Train2", group, 3, 4);
        Clickable("Yacht", group, -3, -4.5f);
        Clickable("Katrina", group, 3, -4.5f);

        // The item group sits at (2, -5). Its manager has a 2 by 1 collider that spans both items.
        var items = Make("Items", group, 2, -5).transform;
        var manager = Make("WorldItemManager", items);
        With<WorldItemManager>(manager);
        With<BoxCollider2D>(manager, c => c.size = new Vector2(2, 1));
        With<OnClickHandler>(manager);
        // The two items land at local x -0.5 and 0.5, each with a WorldItemBack child that starts
        // hidden.
        for (int i = 1; i <= 2; i++)
        {
            var item = Sprite("WorldItem" + i, items, i - 1.5f, 0);
            With<WorldItem>(item);
            Sprite("WorldItemBack", item.transform, 0, 0, false);
        }
        // The robot starts inactive, 12 units to the right of the items. Its MoveLeft sprite is
        // shown and MoveRight is hidden.
        var robot = Make("Robot", items, 12, 0.5f, false);
        With<RobotDog>(robot);
        With<BoxCollider2D>(robot, c => c.size = new Vector2(2, 2));
        With<OnClickHandler>(robot);
        var body = Make("RobotBody", robot.transform);
        With<Animator>(body, a => a.runtimeAnimatorController = Controller(("Sit", 1f, false)));
        Sprite("MoveLeft", robot.transform);
        Sprite("MoveRight", robot.transform, 0, 0, false);

        // A second group beside DefaultGroup with its own UICanvas, so two objects share that name
        // and a path tells them apart.
        var mofumofu = Make("MofuMofuGroup", world.transform).transform;
        var mofuUI = Make("UICanvas", mofumofu).transform;
        UIButton("BackButton", mofuUI, -3, 6);
        Text("LevelUpText", mofuUI);
        UIButton("ShareButtonもふもふ", mofuUI, 3, 6);
        // The inner Make builds BGCanvas under the group; Background, which carries the Image, is
        // its child.
        With<Image>(Make("Background", Make("BGCanvas", mofumofu).transform));
        With<ParticleSystem>(Make("MofuMofuEffectParticle", mofumofu));
        With<ParticleSystem>(Make("HeartEffectParticle", mofumofu));

        // Left empty here. EnterWorld waits for OsiriGroup/プリン to appear under it at run time.
        Make("OsiriGroup", world.transform);
    }

    static void Country(Transform group, string name, bool active, params (string osiri, float rate)[] osiriList)
    {
        var country = Make(name, group, 0, 0, active);
        With<Country>(country, c =>
        {
            // The paths match the "Osiri/..." prefabs registered in RegisterPrefabs, so each
            // creature named here must have a prefab of that name.
            c.Osiri = Array.ConvertAll(osiriList, o => new Country.OsiriInfo { prefab = Resources.Load<GameObject>("Osiri/" + o.osiri), rate = o.rate });
            // Two time sets, one starting at hour 6 and one at hour 18, each with its own shadow
            // and ground colour.
            c.TimeSets = new[]
            {
                new Country.TimeSet { StartHour = 6, ShadowColor = new Color(0, 0, 0, 0.4f), GroundColor = new Color(0.9f, 0.9f, 0.7f) },
                new Country.TimeSet { StartHour = 18, ShadowColor = new Color(0, 0, 0.2f, 0.7f), GroundColor = new Color(0.2f, 0.2f, 0.4f) },
            };
        });
        Sprite("Ground", country.transform);
    }

    static void BuildPuzzle()
    {
        Camera();
        var root = Make("PuzzleManager", null);
        var clear = Text("ClearMessage", root.transform);
        Text("GiftText", clear.transform);
        var count = Make("Count", root.transform, 3, 5);
        With<MeshRenderer>(count);
        var manager = With<PuzzleManager>(root, m =>
        {
            m.OsiriBlock = Resources.Load<GameObject>("Puzzle/OsiriBlock");
            m.OsiriSprite = new[] { new Sprite("Gift"), new Sprite("Red"), new Sprite("Blue"), new Sprite("Green"), new Sprite("Yellow") };
            // The two arrays line up by index: entry 0 is "Gift" in OsiriSprite and has no colour
            // sprite, while entries 1 to 4 pair each colour with its colour block.
            m.ColorSprite = new[] { null, new Sprite("RedColor"), new Sprite("BlueColor"), new Sprite("GreenColor"), new Sprite("YellowColor") };
            m.ClearMessage = clear;
            m.Count = With<TextMesh>(count);
        });

        // 0行目は枠外（補充用）、1～5行目が盤面（1が上）
        var blocks = new PuzzleBlock[6, 6];
        for (int j = 0; j <= 5; j++)
        {
            for (int i = 1; i <= 5; i++)
            {
                // Frames are 1.2 apart: x = (i - 3) * 1.2 runs from -2.4 to 2.4, and y = (3 - j) *
                // 1.2 puts row 0 at 3.6 and row 5 at -2.4. For example, BlockFrame(1,1) sits at
                // (-2.4, 2.4).
                var frame = Make(j == 0 ? "OutOfFrame" + i : "BlockFrame(" + i + "," + j + ")", root.transform, (i - 3) * 1.2f, (3 - j) * 1.2f);
                With<BoxCollider2D>(frame, c => c.size = new Vector2(1.2f, 1.2f));
                blocks[i, j] = With<PuzzleBlock>(frame, b => b.IsOutOfFrame = j == 0);
            }
        }
        // A second pass, because a block's neighbours must all exist before it can be linked to
        // them.
        for (int j = 0; j <= 5; j++)
        {
            for (int i = 1; i <= 5; i++)
            {
                // Neighbours in the order left, up, right, down, with null past an edge. For
                // example, blocks[1,1] gets { null, blocks[1,0], blocks[2,1], blocks[1,2] }, so
                // the top row of the board links up to its refill block.
                blocks[i, j].NextBlockList = new[]
                {
                    i > 1 ? blocks[i - 1, j] : null,
                    j > 0 ? blocks[i, j - 1] : null,
                    i < 5 ? blocks[i + 1, j] : null,
                    j < 5 ? blocks[i, j + 1] : null,
                };
            }
        }

        // AutoTestTests checks this object's x through "WaitDog:-2".
        var dog = Sprite("WaitDog", root.transform, -2, 5);
        With<Animator>(dog, a => a.runtimeAnimatorController = Controller(("WaitDogMotion", 1f, true), ("WaitDogMotionBone", 1f, false)));
        // ClickWaits clicks this button and expects the World scene within two seconds.
        UIButton("BackButton", root.transform, -3, 6);
    }
    #endregion
}
