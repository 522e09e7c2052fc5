// The engine's part of the start: builds in code what the "Menu" and "Main" scenes and the prefabs
// hold, with their inspector fields set and their UI events wired. Art is a blank placeholder.
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Holds every object passed to Prefab, so that BuildMain can destroy them before building its
    /// prefabs again.
    /// </summary>
    static readonly List<GameObject> Prefabs = new List<GameObject>();

    public static void Register()
    {
        EngineHost.Scenes["Menu"] = BuildMenu;
        EngineHost.Scenes["Main"] = BuildMain;
        // These names are registered so that the Shader.Find calls in Mat and BuildBomb find them.
        foreach (var shader in new[] { "Standard", "Particles/Additive", "Hidden/Post FX/Bloom" }) Shader.Register(shader);
    }

    // Helpers for building objects.

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With worldPositionStays false, the child keeps its local values instead of being moved
        // to keep its world position.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// UI objects are created with a RectTransform from the start.
    /// </summary>
    static GameObject UI(string name, Transform parent) => Make(name, parent, typeof(RectTransform));

    static Text Label(string name, Transform parent, string textId = null, string text = "")
    {
        var label = UI(name, parent).AddComponent<Text>();
        label.text = text;
        // Only a label given a textId gets an I18nTextTranslator; any other label keeps the text
        // passed in.
        if (textId != null) label.gameObject.AddComponent<I18nTextTranslator>().TextId = textId;
        return label;
    }

    static Button MakeButton(string name, Transform parent, Action onClick, string textId = null)
    {
        var button = UI(name, parent).AddComponent<Button>();
        // The lambda adapts any Action to the listener type; the action is fixed at build time.
        button.onClick.AddListener(() => onClick());
        // The label name swaps the first three characters of the button name: "btnSettings" gives
        // "lblSettings". Buttons without a textId, such as the coins, get no label here.
        if (textId != null) Label("lbl" + name.Substring(3), button.transform, textId);
        return button;
    }

    static T Panel<T>(string name, Transform parent, bool active = false) where T : UIPanel
    {
        var panel = UI(name, parent);
        // Panels start hidden unless active is passed; StartPanel and IAPPanel are the only ones
        // built shown.
        panel.SetActive(active);
        return panel.AddComponent<T>();
    }

    /// <summary>
    /// Each call makes a new Standard material, so two calls with the same name give two separate
    /// materials.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    static T Renderer<T>(string name, Transform parent, string material = "Default") where T : UnityEngine.Renderer
    {
        var renderer = Add<T>(name, parent);
        renderer.sharedMaterial = Mat(material);
        return renderer;
    }

    // A piecewise linear curve through (time, value) pairs.
    static AnimationCurve Curve(params float[] t)
    {
        // Values are read as (time, value) pairs; an odd trailing value is dropped by the integer
        // division.
        var keys = new Keyframe[t.Length / 2];
        // Slope(i) is the slope from key i to key i+1, or 0 past either end. Each key takes the
        // slope of the segment before it as its in-tangent and the slope of the segment after it
        // as its out-tangent, so every segment is straight. For Curve(0,5,1,2) the slope is
        // (2-5)/(1-0) = -3, so key 0 gets tangents 0 and -3 and key 1 gets -3 and 0.
        float Slope(int i) => i < 0 || i + 1 >= keys.Length ? 0f : (t[2 * i + 3] - t[2 * i + 1]) / (t[2 * i + 2] - t[2 * i]);
        for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(t[2 * i], t[2 * i + 1], Slope(i - 1), Slope(i));
        return new AnimationCurve(keys);
    }

    static GameObject Prefab(GameObject go)
    {
        EngineHost.MakePrefab(go);
        Prefabs.Add(go);
        return go;
    }

    // The menu.

    static void BuildMenu()
    {
        var camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        var orbit = camera.gameObject.AddComponent<CameraRotateAround>();
        // The menu camera orbits an empty CameraTarget object.
        orbit.Target = Make("CameraTarget");

        Make("NetworkConnectionManager").AddComponent<NetworkConnectionManager>();
        Make("Purchaser").AddComponent<Purchaser>();
        Make("SteamLauncher").AddComponent<SteamLauncher>();

        var menuObject = Make("MenuManager");
        var menu = menuObject.AddComponent<MenuManager>();
        menuObject.AddComponent<AudioSource>().loop = true;
        menu.Mixer = new AudioMixer { name = "Mixer" };

        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        var ui = canvas.transform;
        Label("lblTitle", ui, "title");
        Label("lblLanguage", ui, "ISOCode");
        // The shared exit button calls menu.Back. Its label has no textId, so its text stays as
        // given and is reached through ExitText.
        var exit = MakeButton("btnExit", ui, menu.Back);
        var elements = new MenuManager.VisualElements { Exit = exit, ExitText = Label("lblExit", exit.transform) };

        var start = Panel<UIPanel>("StartPanel", ui, true);
        // Each panel sets DefaultButton, and ExitUp where the panel has one; panels with a single
        // control use that control for both.
        start.DefaultButton = MakeButton("btnSinglePlayer", start.transform, () => menu.Navigate(MenuManager.MenuPanel.SINGLE_PLAYER_GAME_TYPE), "single_player");
        MakeButton("btnMultiPlayer", start.transform, () => menu.Navigate(MenuManager.MenuPanel.MULTI_PLAYER_GAME_TYPE), "multi_player");
        start.ExitUp = MakeButton("btnSettings", start.transform, () => menu.Navigate(MenuManager.MenuPanel.SETTINGS), "settings");
        var profileObject = UI("Profile", start.transform);
        Label("lblPlayerName", profileObject.transform, "player_name");
        var nameField = UI("inputName", profileObject.transform).AddComponent<InputField>();
        Label("lblPlayersOnline", profileObject.transform);
        var profile = profileObject.AddComponent<UIPlayerProfile>();
        // The typed value is discarded, and the profile is only told that the name changed.
        nameField.onValueChanged.AddListener(_ => profile.OnNameChange());
        elements.StartPanel = start;

        var coins = Panel<UISinglePlayerCoins>("SinglePlayerCoinsPanel", ui);
        coins.GameTypeImage = UI("imgGameType", coins.transform).AddComponent<Image>();
        coins.GameTypeText = Label("lblGameType", coins.transform);
        coins.GameTypeTextures = new GameTypeImages { Ball = new Sprite { name = "Ball" }, Football = new Sprite { name = "Football" }, Bomb = new Sprite { name = "Bomb" } };
        coins.Coins = new Button[12];
        for (int i = 0; i < coins.Coins.Length; i++)
        {
            // The loop index is copied, so each lambda keeps its own level; coin0 starts level 0
            // and its label reads "1".
            int level = i;
            coins.Coins[i] = MakeButton("coin" + i, coins.transform, () => coins.StartGame(level));
            Label("lblCoin" + i, coins.Coins[i].transform, null, (i + 1).ToString());
            coins.Coins[i].gameObject.AddComponent<Animator>();
        }
        coins.DefaultButton = coins.ExitUp = coins.Coins[0];
        elements.SinglePlayerCoinsPanel = coins;

        var gameType = Panel<UIGameTypePanel>("GameTypePanel", ui);
        // The three buttons pass 0, 1 and 2 to SetGameMode, in the order Classic, Football, Bomb.
        gameType.DefaultButton = MakeButton("btnClassic", gameType.transform, () => gameType.SetGameMode(0), "classic");
        MakeButton("btnFootball", gameType.transform, () => gameType.SetGameMode(1), "football");
        gameType.ExitUp = MakeButton("btnBomb", gameType.transform, () => gameType.SetGameMode(2), "bomb");
        elements.GameTypePanel = gameType;

        var multi = Panel<UIMultiplayer>("MultiPlayerPanel", ui);
        multi.DefaultButton = multi.ExitUp = MakeButton("btnStart", multi.transform, multi.StartGame, "start");
        elements.MultiPlayerPanel = multi;

        var settings = Panel<UISettings>("SettingsPanel", ui);
        settings.ResLabel = Label("lblResolution", settings.transform, "resolution");
        settings.ResDropdown = UI("ddResolution", settings.transform).AddComponent<Dropdown>();
        settings.ResDropdown.onValueChanged.AddListener(settings.OnResolutionChanged);
        settings.FullscreenLabel = Label("lblFullscreen", settings.transform, "fullscreen");
        settings.FullscreenCheckbox = UI("tglFullscreen", settings.transform).AddComponent<Toggle>();
        settings.FullscreenCheckbox.onValueChanged.AddListener(settings.OnFullscreenToggle);
        Label("lblVolume", settings.transform, "volume");
        settings.VolumeSlider = UI("sldVolume", settings.transform).AddComponent<Slider>();
        // The slider runs from -80 to 0, and each change is passed to OnVolumeChange.
        settings.VolumeSlider.minValue = -80f;
        settings.VolumeSlider.maxValue = 0f;
        settings.VolumeSlider.onValueChanged.AddListener(settings.OnVolumeChange);
        settings.RestorePurchasesButton = MakeButton("btnRestorePurchases", settings.transform, settings.OnRestorePurchases, "restore_purchases");
        settings.DefaultButton = settings.ResDropdown;
        settings.ExitUp = settings.VolumeSlider;
        elements.SettingsPanel = settings;

        var endRound = Panel<UIPanel>("EndRoundPanel", ui);
        endRound.DefaultButton = endRound.ExitUp = MakeButton("btnEndRoundOk", endRound.transform, () => menu.Navigate(MenuManager.MenuPanel.START), "ok");
        elements.EndRoundPanel = endRound;

        var message = Panel<MessageUI>("MessagePanel", ui);
        message.MessageText = Label("lblMessage", message.transform);
        message.DefaultButton = message.ExitUp = MakeButton("btnMessageOk", message.transform, menu.Back, "ok");
        elements.MessagePanel = message;

        var wait = Panel<UIWaitWheel>("WaitPanel", ui);
        UI("imgWheel", wait.transform).AddComponent<Image>();
        // The wait panel has no button of its own, so it points at the shared exit button, as the
        // IAP panel does.
        wait.DefaultButton = wait.ExitUp = exit;
        elements.WaitPanel = wait;

        var kickstarter = Panel<UIKickstarter>("KickstarterPanel", ui);
        Label("lblKickstarter", kickstarter.transform, "kickstarter_text");
        kickstarter.DefaultButton = kickstarter.ExitUp = MakeButton("btnKickstarter", kickstarter.transform, kickstarter.OpenKickstarter, "buy_full_version");
        elements.KickstarterPanel = kickstarter;

        var explain = Panel<UIExplain>("ExplainPanel", ui);
        Label("lblExplain", explain.transform, "explain_text");
        var dontShow = UI("tglDontShowAgain", explain.transform).AddComponent<Toggle>();
        Label("lblDontShowAgain", dontShow.transform, "dont_show_again");
        dontShow.onValueChanged.AddListener(explain.OnToggleChanged);
        explain.DefaultButton = explain.ExitUp = MakeButton("btnExplainOk", explain.transform, explain.OnButtonOk, "ok");
        elements.ExplainPanel = explain;

        // Shown at load, as the scene holds it, so that it finds the purchaser for Restore purchases.
        var iap = Panel<UIIAP>("IAPPanel", ui, true);
        Label("lblIAP", iap.transform, "buy_full_version");
        iap.DefaultButton = iap.ExitUp = exit;
        elements.IAPPanel = iap;

        // Assigned last, after every panel has been built and stored in elements.
        menu.UIElements = elements;
    }

    // The game.

    static void BuildMain()
    {
        // The prefabs from an earlier BuildMain are destroyed and the list emptied, so loading
        // Main again starts from new prefabs.
        foreach (var old in Prefabs) UnityEngine.Object.DestroyImmediate(old);
        Prefabs.Clear();

        var camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 30f, -40f);
        camera.gameObject.AddComponent<PostProcessingBehaviour>();
        var pp = camera.gameObject.AddComponent<PPSelector>();
        pp.MobileProfile = new PostProcessingProfile { name = "Mobile" };
        pp.DesktopProfile = new PostProcessingProfile { name = "Desktop" };

        var floor = Make("Floor");
        floor.AddComponent<Ground>();
        floor.AddComponent<Collider>();

        var difficulty = Add<DifficultyManager>("DifficultyManager");
        // Each curve runs in a straight line from its value at 0 to its value at 1; Agressive
        // gives 5 at 0, 3.5 at 0.5 and 2 at 1.
        difficulty.Agressive = Curve(0f, 5f, 1f, 2f);
        difficulty.AgressiveHousekeeping = Curve(0f, 2f, 1f, 3f);
        difficulty.Mixed = Curve(0f, 2f, 1f, 4f);
        difficulty.Defensive = Curve(0f, 5f, 1f, 1f);
        difficulty.Sniper = Curve(0f, 0f, 1f, 3f);
        difficulty.AgainstHuman = Curve(0f, 0f, 1f, 5f);

        var levelGenerator = Add<LevelGenerator>("LevelGenerator");
        levelGenerator.GoalLength = 10f;
        levelGenerator.GoalLengthSmall = 6f;
        levelGenerator.TreeCount = 12;
        levelGenerator.BushCount = 8;
        // These three are made prefabs but are not put in the network pool.
        levelGenerator.BandePrefab = Prefab(Make("Bande"));
        levelGenerator.TreePrefab = Prefab(Make("Tree"));
        levelGenerator.BushPrefab = Prefab(Make("Bush"));

        Add<FlyController>("FlyController");
        var music = Add<MusicLibrary>("MusicLibrary");
        music.WinSong = music.gameObject.AddComponent<AudioSource>();

        var gui = BuildHud();
        // The HUD is built before the goal; the goal prefab is then handed to the level generator.
        levelGenerator.GoalPrefab = BuildGoal();

        var spawner = Add<PowerUpSpawner>("PowerUpSpawner");
        var pickups = new List<PowerUp>();
        // One pickup is built for each PowerUp.Type value and named from it, e.g. "PickupRun", and
        // each is pooled under that name.
        foreach (PowerUp.Type type in Enum.GetValues(typeof(PowerUp.Type)))
        {
            var pickup = Make("Pickup" + type).AddComponent<PowerUp>();
            pickup.PowerUpType = type;
            pickup.gameObject.AddComponent<PhotonView>();
            // The trigger collider is what lets PowerUp.OnTriggerEnter react to a player running
            // into the pickup.
            pickup.gameObject.AddComponent<Collider>().isTrigger = true;
            pickups.Add(pickup);
            Pool(pickup.gameObject);
        }
        spawner.Prefabs = pickups.ToArray();

        var managerObject = Make("GameManager");
        var manager = managerObject.AddComponent<GameManager>();
        managerObject.AddComponent<AudioSource>();
        // Key points (2,2), (5,4), (10,8), (30,20); at 20 the value is 8 + (20-10)/(30-10) ×
        // (20-8) = 14.
        manager.PlayerBallRatio = Curve(2f, 2f, 5f, 4f, 10f, 8f, 30f, 20f);
        // Only the Player prefab gets a Controller; the Enemy prefab is otherwise built the same
        // way.
        manager.PlayerPrefab = BuildPlayer("Player", true);
        manager.EnemyPrefab = BuildPlayer("Enemy", false);
        manager.BallPrefab = BuildBall("Ball");
        manager.FootBallPrefab = BuildBall("Football");
        manager.BombPrefab = BuildBomb();
        Pool(Make("GameInfo", null, typeof(PhotonView), typeof(GameInfo)));
        Pool(Make("PlayerInfo", null, typeof(PhotonView), typeof(PlayerInfo)));
    }

    /// <summary>
    /// Stores the object under its own name in the pool's ResourceCache, so two pooled objects with
    /// the same name would replace each other.
    /// </summary>
    static void Pool(GameObject prefab) => PhotonNetwork.PrefabPool.ResourceCache[prefab.name] = Prefab(prefab);

    static GUIManager BuildHud()
    {
        var canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        var guiObject = UI("GUI", canvas.transform);
        var gui = guiObject.AddComponent<GUIManager>();
        var ui = guiObject.transform;
        gui.GoalText = Label("lblGoal", ui);
        gui.CounterText = Label("lblCounter", ui);
        Label("lblAlive", ui, "alive");
        gui.CircleText = Label("lblTimer", ui);

        var tab = UI("TabPanel", ui).AddComponent<UITabPanel>();
        Label("lblPlayers", tab.transform, "players");
        Label("lblWins", tab.transform, "wins");
        MakeButton("btnLeave", tab.transform, tab.OnLeave, "leave");
        var lines = UI("Lines", tab.transform).transform;
        // A single line is built, placed at a local y of 200 and handed to the tab panel as
        // FirstLine.
        var line = UI("Line", lines).AddComponent<UILine>();
        line.Player = Label("lblLinePlayer", line.transform);
        line.State = Label("lblLineState", line.transform);
        line.Points = Label("lblLinePoints", line.transform);
        line.transform.localPosition = new Vector3(0f, 200f, 0f);
        tab.FirstLine = line;
        gui.TabPanel = tab;

        // PanelDied has no parent and is made a prefab instead of staying in the HUD.
        var died = UI("PanelDied", null);
        Label("lblDied", died.transform);
        gui.PanelDied = Prefab(died).AddComponent<UIPanelDied>();

        gui.Crosshair = UI("Crosshair", ui);
        gui.Crosshair.AddComponent<Image>();
        gui.Finger = UI("Finger", ui).AddComponent<Animator>();
        gui.BurgerMenu = (RectTransform)UI("BurgerMenu", ui).transform;
        // The burger button has no textId, so it gets no label; clicking it calls ToggleTab.
        MakeButton("btnBurger", gui.BurgerMenu, gui.ToggleTab);

        gui.PowerUpRun = Bar("PowerUpRun", ui);
        gui.PowerUpWall = Bar("PowerUpWall", ui);
        gui.PowerUpShield = Bar("PowerUpShield", ui);
        gui.PowerUpGravityGun = Bar("PowerUpGravityGun", ui);
        gui.PowerUpFrostGun = Bar("PowerUpFrostGun", ui);

        var joystick = UI("Joystick", ui).AddComponent<FixedJoystick>();
        joystick.background = (RectTransform)UI("JoystickBackground", joystick.transform).transform;
        // The joystick background is 200 by 200, positioned at (150, 150), and the handle is its
        // child.
        joystick.background.sizeDelta = new Vector2(200f, 200f);
        joystick.background.position = new Vector3(150f, 150f, 0f);
        joystick.handle = (RectTransform)UI("JoystickHandle", joystick.background).transform;
        UI("KickButton", ui).AddComponent<FixedButton>();
        UI("TouchField", ui).AddComponent<FixedTouchField>();
        return gui;
    }

    static PowerUpUI Bar(string name, Transform parent)
    {
        var bar = UI(name, parent).AddComponent<PowerUpUI>();
        bar.Bar = UI("Bar", bar.transform).AddComponent<Image>();
        return bar;
    }

    static Goal BuildGoal()
    {
        var goal = Make("Goal").AddComponent<Goal>();
        goal.gameObject.AddComponent<AudioSource>();
        var t = goal.transform;
        // Each mesh child gets its own new Standard material named "Default".
        goal.NetMesh = Renderer<MeshRenderer>("NetMesh", t).gameObject;
        goal.StopMesh = Renderer<MeshRenderer>("StopMesh", t).gameObject;
        goal.GoalMesh = Renderer<MeshRenderer>("GoalMesh", t).gameObject;
        goal.LineMesh = Renderer<MeshRenderer>("LineMesh", t).gameObject;
        goal.WallMesh = Renderer<MeshRenderer>("WallMesh", t).gameObject;
        goal.SideSmall = Make("SideSmall", t);
        goal.Side = Make("Side", t);
        goal.FlagMesh = Make("FlagMesh", t);
        goal.GoalTrigger = Add<GoalTrigger>("GoalTrigger", t);
        goal.GoalTrigger.gameObject.AddComponent<Collider>().isTrigger = true;
        goal.PlayerNamePrefab = Prefab(UI("PlayerName", null)).AddComponent<Text>();
        // The goal becomes a prefab only after all its children are attached.
        Prefab(goal.gameObject);
        return goal;
    }

    static Player BuildPlayer(string name, bool local)
    {
        var go = Make(name);
        var player = go.AddComponent<Player>();
        // Only the local player gets CameraShake: it rises from 0 at time 0 to 1 at 0.5 and falls
        // back to 0 at 1, so it gives 0.5 at 0.25.
        if (local) go.AddComponent<Controller>().CameraShake = Curve(0f, 0f, 0.5f, 1f, 1f, 0f);
        go.AddComponent<PowerUpPlayerLogic>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        go.AddComponent<Collider>();
        Add<AudioSource>("LoopSound", go.transform);
        // ShootRange and GroundTrigger are child objects with their own trigger colliders,
        // separate from the body's collider.
        Add<ShootRange>("ShootRange", go.transform).gameObject.AddComponent<Collider>().isTrigger = true;
        Add<GroundTrigger>("GroundTrigger", go.transform).gameObject.AddComponent<Collider>().isTrigger = true;
        var amature = Add<Amature>("Amature", go.transform);
        var body = Add<SkinnedMeshRenderer>("Body", amature.transform);
        body.sharedMaterials = new[] { Mat("rikot"), Mat("Skin") };
        Add<GoalPointer>("GoalPointer", go.transform).gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Mat("Arrow");
        Prefab(go);
        return player;
    }

    static Ball BuildBall(string name)
    {
        var go = Make(name, null, typeof(PhotonView), typeof(Rigidbody), typeof(AudioSource), typeof(TrailRenderer), typeof(Collider));
        go.AddComponent<FrictionJoint3D>().Friction = 0.01f;
        Make("Debug", go.transform);
        var ball = go.AddComponent<Ball>();
        // The child is looked up by the name "Debug" given just above.
        ball.Debug = go.transform.Find("Debug").gameObject;
        ball.CollisionSound = new AudioClip { name = "Kick" };
        // Pooled under its name, so "Ball", "Football" and "Bomb" each get their own entry.
        Pool(go);
        return ball;
    }

    static Bomb BuildBomb()
    {
        // BuildBall has already pooled this object under "Bomb", so the parts added below end up
        // on the pooled object itself.
        var ball = BuildBall("Bomb");
        var t = ball.transform;
        Renderer<SkinnedMeshRenderer>("BombBody", t);
        var radius = Make("ExplosionRadius", t);
        var rings = radius.AddComponent<ParticleSystemRenderer>();
        rings.sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "Rings" };
        // The tint is a color with alpha 0.
        rings.sharedMaterial.SetColor("_TintColor", new Color(1f, 0.3f, 0f, 0f));
        // The explosion radius is a trigger collider, which ExplosionRadius works with.
        radius.AddComponent<Collider>().isTrigger = true;
        radius.AddComponent<ExplosionRadius>();
        var bomb = ball.gameObject.AddComponent<Bomb>();
        bomb.ExplodeParticleSystem = Add<ParticleSystem>("Explosion", t);
        // Smoke is a child of the explosion particle system, not of the bomb itself.
        Add<ParticleSystem>("Smoke", bomb.ExplodeParticleSystem.transform);
        bomb.Fuse = Add<RopeRoot>("Fuse", t);
        bomb.ExplosionSound = new AudioClip { name = "Explosion" };
        return bomb;
    }
}
