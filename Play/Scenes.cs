/*
 * Registers five scenes with Host, each with a builder that creates its GameObjects and components
 * in code and wires fields and UI callbacks by hand. Register first runs MakeAssets, which loads
 * the input actions and pause-menu tree from the app's base directory. MakeAssets also makes the
 * ghost data and the Player, Link and Row prefabs, all kept in static fields. The builders read
 * those fields, so they depend on Register having run. Fields are set either directly or by name
 * through With. All server URLs come from Php, so the one GAME_SERVER setting points login,
 * registration and leaderboard requests at the same base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;

/// <summary>
/// Builds each scene's objects in code, named and wired as the scene files would hold them. The levels are a
/// straight course along +z; layers: player 3, ground 6, walls 7.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These layer numbers are used both for GameObject.layer and for the masks. The player prefab
    /// and the ground and wall boxes must agree with the masks given to PlayerStateManager and the
    /// triggers.
    /// </summary>
    const int PlayerLayer = 3, GroundLayer = 6, WallLayer = 7;
    /// <summary>
    /// Only bit 3 is set here (value 8). It is given to the level's triggers as targetMask or
    /// m_targetLayer.
    /// </summary>
    static readonly LayerMask PlayerMask = 1 << PlayerLayer;

    /// <summary>
    /// Filled by MakeAssets and shared by every later build; null until Register runs.
    /// </summary>
    static InputActionAsset s_actions;
    static InputActionReference s_jump;
    static VisualTreeAsset s_pauseMenu;
    static GameObject s_player, s_link, s_row;
    /// <summary>
    /// Holds one PlayerPositions per key. BuildLevel hands the same object to the leaderboard's
    /// phantom and to the ghost recreation.
    /// </summary>
    static Dictionary<LeaderBoard.LeaderBoardKey, PlayerPositions> s_ghosts;

    /// <summary>
    /// Paths are relative to AppContext.BaseDirectory, not the current directory.
    /// </summary>
    static string Asset(string file) => Path.Combine(AppContext.BaseDirectory, file);

    /// <summary>
    /// The server stand-in's base URL, from the setting GAME_SERVER; every url field points at it.
    /// </summary>
    public static string ServerUrl => Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8089";

    /// <summary>
    /// A trailing slash is trimmed first, so a base of "X/" with "login.php" still gives
    /// "X/php/login.php" with one slash.
    /// </summary>
    static string Php(string page) => ServerUrl.TrimEnd('/') + "/php/" + page;

    /// <summary>
    /// Every call rebuilds the assets before registering. The lambdas tie Level_1 to lb_level_1 as
    /// a Level and Level_2 to lb_level_2 as a Tutorial.
    /// </summary>
    public static void Register()
    {
        MakeAssets();
        Host.RegisterScene("MenuScene", BuildMenu);
        Host.RegisterScene("Level_1", () => BuildLevel(LeaderBoard.LeaderBoardKey.lb_level_1, GameManager.E_LevelType.Level));
        Host.RegisterScene("Level_2", () => BuildLevel(LeaderBoard.LeaderBoardKey.lb_level_2, GameManager.E_LevelType.Tutorial));
        Host.RegisterScene("Hub", BuildHub);
        Host.RegisterScene("RegistrationScene", BuildRegistration);
    }

    #region Builders

    /// <summary>
    /// Every scene builds its own GameManager. Its menu and hub names match the names registered in
    /// Register.
    /// </summary>
    static GameManager Manager(GameManager.E_LevelType type)
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.m_levelType = type;
        manager.m_menuScene = "MenuScene";
        manager.m_hubScene = "Hub";
        manager.scenesPath = new List<string> { "Assets/Scenes/Level_1.unity", "Assets/Scenes/Level_2.unity" };
        return manager;
    }

    /// <summary>
    /// SetParent without keeping world position, then localPosition, so position is relative to the
    /// parent, or a world position when there is no parent.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 position = default)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Child(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Verify runs after every text change, whatever the new text, so the form checks again after
    /// each edit or "type" command.
    /// </summary>
    static TMP_InputField Field(string name, Transform parent, UnityAction verify)
    {
        TMP_InputField field = Child(name, parent).AddComponent<TMP_InputField>();
        field.onValueChanged.AddListener(_ => verify());
        return field;
    }

    static Button Button(string name, Transform parent, UnityAction click)
    {
        Button button = Child(name, parent).AddComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    static Toggle Toggle(string name, Transform parent, UnityAction changed)
    {
        Toggle toggle = Child(name, parent).AddComponent<Toggle>();
        toggle.onValueChanged.AddListener(_ => changed());
        return toggle;
    }

    /// <summary>
    /// The Image on this Eye child is handed to Login or Registration as targetImageView.
    /// </summary>
    static Image Eye(Toggle toggle) => Child("Eye", toggle.transform).AddComponent<Image>();

    /// <summary>
    /// Sets each named field through Host.SetField and returns the target, so calls can chain as in
    /// Spawn.
    /// </summary>
    static T With<T>(T target, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields) Host.SetField(target, field, value);
        return target;
    }

    static BoxCollider AddBox(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Makes a root object at a world centre with one box collider. It is on layer 0 and solid
    /// unless told otherwise.
    /// </summary>
    static GameObject Box(string name, Vector3 center, Vector3 size, int layer = 0, bool trigger = false)
    {
        GameObject go = Child(name, null, center);
        go.layer = layer;
        AddBox(go, size, trigger);
        return go;
    }

    /// <summary>
    /// Created with a RectTransform, so HighscoreTable's entry container and template are UI rects.
    /// </summary>
    static Transform Rect(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    /// <summary>
    /// Other code finds the Canvas through this Transform, as BuildLevel's
    /// GetComponent&lt;Canvas&gt; does.
    /// </summary>
    static Transform NewCanvas(string name) => Child(name, null).AddComponent<Canvas>().transform;

    /// <summary>
    /// "Start" where the player begins, and the SingletonSceneManager that spawns the player prefab there if
    /// the scene holds none.
    /// </summary>
    static Transform Spawn()
    {
        Transform start = Child("Start", null, new Vector3(0, 1, 0)).transform;
        // m_player gets the prefab by name, while the start point is a plain field set on the
        // returned component.
        With(Child("SingletonSceneManager", null).AddComponent<SingletonSceneManager>(), ("m_player", s_player))
            .m_playerStartPosition = start;
        return start;
    }

    #endregion

    /// <summary>
    /// Builds the login form under a "Login" object, plus three root buttons. NoAccount and Play
    /// are made through Button; Register carries a MainMenu, and its own Button calls
    /// RegisterClicked.
    /// </summary>
    static void BuildMenu()
    {
        GameManager manager = Manager(GameManager.E_LevelType.None);

        Login login = new GameObject("Login").AddComponent<Login>();
        Transform panel = login.transform;
        login.url = Php("login.php");
        login.nameField = Field("Name", panel, login.VerifyInput);
        login.passwordField = Field("Password", panel, login.VerifyInput);
        // The password field starts masked.
        login.passwordField.inputType = TMP_InputField.InputType.Password;
        login.passwordViewToggle = Toggle("ShowPassword", panel, login.ChangeToggleView);
        login.targetImageView = Eye(login.passwordViewToggle);
        // These sprites are empty and named, so the two eye states can be told apart by name.
        login.m_openedEye = new Sprite { name = "OpenedEye" };
        login.m_closedEye = new Sprite { name = "ClosedEye" };
        login.logginButton = Button("Login", panel, login.OnLogin);
        login.infoText = Text("Info", panel);

        Button("NoAccount", null, login.OnNoAccountCreated);
        MainMenu mainMenu = Child("Register", null).AddComponent<MainMenu>();
        // The Register button shares one object with its MainMenu, so the listener and its
        // component live on the same GameObject.
        mainMenu.gameObject.AddComponent<Button>().onClick.AddListener(mainMenu.RegisterClicked);
        Button("Play", null, manager.OnPlayButtonPressed);
    }

    /// <summary>
    /// Follows the login form's pattern with a third Pseudo field. Each field has its own hint
    /// text, every edit calls VerifyInput, and Submit calls Register.
    /// </summary>
    static void BuildRegistration()
    {
        Registration registration = new GameObject("Registration").AddComponent<Registration>();
        Transform panel = registration.transform;
        registration.url = Php("register.php");
        registration.nameField = Field("Name", panel, registration.VerifyInput);
        registration.passwordField = Field("Password", panel, registration.VerifyInput);
        registration.passwordField.inputType = TMP_InputField.InputType.Password;
        registration.pseudoField = Field("Pseudo", panel, registration.VerifyInput);
        registration.infoTextUserName = Text("NameHint", panel);
        registration.infoTextPassword = Text("PasswordHint", panel);
        registration.infoTextPlayerName = Text("PseudoHint", panel);
        registration.passwordViewToggle = Toggle("ShowPassword", panel, registration.OnChangePasswordViewType);
        registration.targetImageView = Eye(registration.passwordViewToggle);
        registration.m_openedEye = new Sprite { name = "OpenedEye" };
        registration.m_closedEye = new Sprite { name = "ClosedEye" };
        registration.submitButton = Button("Submit", panel, registration.Register);
        registration.infoText = Text("Info", panel);
    }

    /// <summary>
    /// The assets and prefabs, made once per Register() call as the project's asset files would hold them.
    /// </summary>
    static void MakeAssets()
    {
        // A missing asset file makes File.ReadAllText throw, so Register fails before any scene is
        // registered.
        s_actions = InputActionAsset.FromJson(File.ReadAllText(Asset("PlayerControls.inputactions")));
        // The jump reference is the "Space" action in the "Player" map. RebindingDisplay later
        // receives it as jumpAction.
        s_jump = InputActionReference.Create(s_actions.FindActionMap("Player").FindAction("Space"));
        s_pauseMenu = VisualTreeAsset.FromFile(Asset("PauseMenu.uxml"));
        s_ghosts = new Dictionary<LeaderBoard.LeaderBoardKey, PlayerPositions>
        {
            [LeaderBoard.LeaderBoardKey.lb_level_1] = Ghost(LeaderBoard.LeaderBoardKey.lb_level_1),
            [LeaderBoard.LeaderBoardKey.lb_level_2] = Ghost(LeaderBoard.LeaderBoardKey.lb_level_2),
        };
        // MakePlayer reads s_actions, so the actions must be loaded before this line.
        s_player = Host.Prefab("Player", MakePlayer);
        s_link = Host.Prefab("Link", link =>
        {
            // Each link sits 1.5 below its parent, has no gravity and a drag of 2, and carries a
            // 0.6 x 0.8 x 0.6 trigger box. BuildLevel gives this prefab to CreepCreator.
            link.transform.localPosition = new Vector3(0, -1.5f, 0);
            Rigidbody body = link.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 2;
            link.AddComponent<ConfigurableJoint>();
            link.AddComponent<CreepTrigger>();
            AddBox(link, new Vector3(0.6f, 0.8f, 0.6f), true);
        });
        s_row = Host.Prefab("Row", row =>
        {
            // Each row holds Position, Name and Time texts in that order, for the LeaderBoard made
            // in BuildLevel.
            PlayerDataUi data = row.AddComponent<PlayerDataUi>();
            data.m_playerPosition = Text("Position", row.transform);
            data.m_playerName = Text("Name", row.transform);
            data.m_playerTime = Text("Time", row.transform);
        });
    }

    /// <summary>
    /// Builds five points at height 1 on x = 0, for z = 0, 10, 20, 30 and 40. The name reads like
    /// "BestPlayer_lb_level_1". BuildLevel starts the Ghost and Phantom at the first point, (0, 1,
    /// 0).
    /// </summary>
    static PlayerPositions Ghost(LeaderBoard.LeaderBoardKey key)
    {
        PlayerPositions ghost = ScriptableObject.CreateInstance<PlayerPositions>();
        ghost.name = "BestPlayer_" + key;
        ghost.m_level = key;
        ghost.m_playerName = "Nobody";
        for (int z = 0; z <= 40; z += 10) ghost.l_positions.Add(new Vector3(0, 1, z));
        return ghost;
    }

    /// <summary>
    /// FreezeRotation keeps physics from tipping the 1 x 2 x 1 box. The camera chain is
    /// CameraHandler (0.6 up), then CameraChild, then Camera, each parented to the one before.
    /// </summary>
    static void MakePlayer(GameObject go)
    {
        go.layer = PlayerLayer;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.constraints = RigidbodyConstraints.FreezeRotation;
        AddBox(go, new Vector3(1, 2, 1), false);
        PlayerInput input = go.AddComponent<PlayerInput>();
        input.actions = s_actions;
        PlayerStateManager player = go.AddComponent<PlayerStateManager>();
        player.m_playerRigidbody = body;
        player.m_playerInput = input;
        player.m_orientation = Child("Orientation", go.transform).transform;
        player.m_playerCameraHandler = Child("CameraHandler", go.transform, new Vector3(0, 0.6f, 0));
        player.m_playerCameraChild = Child("CameraChild", player.m_playerCameraHandler.transform);
        player.m_cameraGO = Child("Camera", player.m_playerCameraChild.transform);
        // The ground mask is 1 << 6 = 64 and the wall mask 1 << 7 = 128, matching the layers given
        // to the level's Ground and Wall boxes.
        player.m_groundLayers = 1 << GroundLayer;
        player.m_wallLayerMask = 1 << WallLayer;
        player.m_wallRunSpeed = 10;
        player.m_reverseWallRunSpeed = 1;
        // The chained assignment sets all three multipliers to 2.
        player.m_wallNormalMultiplier = player.m_forwardForceMultiplier = player.m_upForceMultiplier = 2;
        player.m_creepJumpForce = 8;
    }

    /// <summary>
    /// The player is instantiated here at Start, so RebindingDisplay and PlayerRecreation below can
    /// be given this instance.
    /// </summary>
    static void BuildLevel(LeaderBoard.LeaderBoardKey key, GameManager.E_LevelType type)
    {
        Manager(type);
        Transform start = Spawn();
        GameObject playerObject = Object.Instantiate(s_player, start.position, start.rotation);
        // Instantiate names the copy "Player(Clone)"; renaming it keeps it as Player.
        playerObject.name = "Player";
        PlayerStateManager player = playerObject.GetComponent<PlayerStateManager>();

        // Along x = 0: respawn point (z 14), wall on the right (z 28..48), chain (z 64), finish (z 80).
        // Side lane at x = -4: pad (z 6), lava (z 20), dead zone (z 34).
        Box("Ground", new Vector3(0, -1, 45), new Vector3(20, 2, 110), GroundLayer);
        // This trigger is 4 wide across the lane at z 14. Its SpawnPoint child sits 0.5 lower, at
        // world height 1, the same height as Start.
        GameObject respawn = Box("RespawnPoint", new Vector3(0, 1.5f, 14), new Vector3(4, 3, 1), trigger: true);
        With(respawn.AddComponent<RespawnPoint>(), ("targetMask", PlayerMask),
            ("PlayerSpawnPoint", Child("SpawnPoint", respawn.transform, new Vector3(0, -0.5f, 0)).transform));
        // The wall is centred at x 1.4 and is 1 thick, so its inner face is at x 0.9. That is just
        // past the right side of the 1-wide player on x = 0. The wall spans z 28 to 48.
        Box("Wall", new Vector3(1.4f, 2, 38), new Vector3(1, 4, 20), WallLayer);
        Pad pad = Box("Pad", new Vector3(-4, 0.5f, 6), new Vector3(4, 1, 2), trigger: true).AddComponent<Pad>();
        // The force (0, 10, 5) pushes up and along +z.
        pad.m_forceToAdd = new Vector3(0, 10, 5);
        pad.m_targetLayer = PlayerMask;
        Box("Lava", new Vector3(-4, 0.5f, 20), new Vector3(4, 1, 2), trigger: true).AddComponent<Lava>();
        With(Box("DeadZone", new Vector3(-4, 1, 34), new Vector3(4, 2, 2), trigger: true).AddComponent<DeadZoneScript>(),
            ("targetMask", PlayerMask));
        // The chain hangs at height 5.5 over z 64. Link_0 is its first link, and CreepCreator gets
        // a count of 4 as a float plus the Link prefab.
        GameObject chain = Child("Chain", null, new Vector3(0, 5.5f, 64));
        GameObject firstLink = Child("Link_0", chain.transform);
        Rigidbody firstBody = firstLink.AddComponent<Rigidbody>();
        firstBody.useGravity = false;
        firstBody.drag = 2;
        With(chain.AddComponent<CreepCreator>(), ("m_numberOfCreep", 4f), ("m_firstCreep", firstLink), ("m_creepPrefab", s_link));
        With(Box("Finish", new Vector3(0, 1.5f, 80), new Vector3(6, 3, 1), trigger: true).AddComponent<EndLevelTrigger>(),
            ("targetMask", PlayerMask));

        // Game UI, leaderboard and its canvas.
        Transform canvas = NewCanvas("Canvas");
        TimerUI timer = Text("Timer", canvas).gameObject.AddComponent<TimerUI>();
        Text("Speed", canvas).gameObject.AddComponent<SpeedTextUi>();
        Transform leaderboardCanvas = NewCanvas("LeaderboardCanvas");
        LeaderBoard board = Child("LeaderBoard", null).AddComponent<LeaderBoard>();
        board.m_playerTemplatePrefab = s_row;
        board.m_parentToInstantiate = Child("Rows", leaderboardCanvas).transform;
        // GetComponent finds the Canvas that NewCanvas added.
        board.m_highScoreCanvas = leaderboardCanvas.GetComponent<Canvas>();
        // This is the same PlayerPositions the ghost below uses, picked by the level's key.
        board.m_roomBestPlayerPhantom = s_ghosts[key];
        board.m_leaderBoardKeyEnum = key;
        board.m_displayType = LeaderBoard.LeaderboardDisplayType.ASC;
        // All four leaderboard URLs go through Php, so they share one server base.
        With(board, ("m_sendToLeaderboardUrl", Php("SetLeaderboard.php")), ("m_getTopUserLeaderboardUrl", Php("GetTopUserLeaderboard.php")),
            ("m_getUserInLeaderboardUrl", Php("GetUserLoggedInLeaderboard.php")),
            ("m_getBestPlayerPositionsInLeaderboardUrl", Php("GetPlayerPositions.php")));
        With(timer, ("m_leaderboard", board));

        UIController ui = Child("UI", null).AddComponent<UIController>();
        ui.m_UiDocumentOption = Child("PauseMenu", null).AddComponent<UIDocument>();
        ui.m_UiDocumentOption.visualTreeAsset = s_pauseMenu;
        ui.m_eventSystem = Child("EventSystem", null).AddComponent<EventSystem>();
        ui.m_canvasGame = canvas.gameObject;
        ui.m_leaderboardCanvas = leaderboardCanvas.gameObject;
        ui.m_nextStageButton = Button("Next", leaderboardCanvas, ui.OnNextStageButton);
        ui.m_restartStageButton = Button("Restart", leaderboardCanvas, ui.OnResetStageButton);
        ui.m_previousStageButton = Button("Previous", leaderboardCanvas, ui.OnPreviousStageButton);
        ui.m_NoLeaderboardsAvailable = Text("NoLeaderboard", leaderboardCanvas, "No leaderboard for this level");
        ui.m_playerScores = Text("Scores", leaderboardCanvas, "Time");
        ui.m_playerNames = Text("Names", leaderboardCanvas, "Player");
        ui.m_playerPositionScore = Text("Positions", leaderboardCanvas, "Rank");
        // The leaderboard canvas is switched off only after its buttons and texts exist.
        leaderboardCanvas.gameObject.SetActive(false);

        // Jump key rebinding, opened from the pause menu.
        Transform bindings = NewCanvas("Bindings");
        RebindingDisplay rebind = bindings.gameObject.AddComponent<RebindingDisplay>();
        GameObject waiting = Text("Waiting", bindings, "Press a key").gameObject;
        // The button's listener is rebind.StartRebinding, so the component must exist before its
        // own fields are wired. The key label starts as "Space".
        With(rebind, ("jumpAction", s_jump), ("playerStateManager", player), ("bindingDisplayNameText", Text("JumpKey", bindings, "Space")),
            ("startRebindObject", Button("RebindJump", bindings, rebind.StartRebinding).gameObject), ("waitingForInputObject", waiting));
        waiting.SetActive(false);
        // The bindings canvas starts hidden and is handed to UIController as m_canvasBindings.
        bindings.gameObject.SetActive(false);
        ui.m_canvasBindings = bindings.gameObject;

        // The best run's ghost, the highscore rows and the route drawn as gizmos.
        PlayerPositions best = s_ghosts[key];
        // Ghost and Phantom start at the first recorded position. Every ghost from MakeAssets has
        // five points, so l_positions[0] exists.
        GameObject ghost = Child("Ghost", null, best.l_positions[0]);
        PlayerRecreation recreation = ghost.AddComponent<PlayerRecreation>();
        recreation.m_player = player;
        recreation.m_playerPhantom = Child("Phantom", null, best.l_positions[0]);
        recreation.m_bestPlayerPhantom = best;
        // BezierFollow is set to the VectorsList routine and given the same best-run data.
        With(ghost.AddComponent<BezierFollow>(), ("routineType", BezierFollow.RoutineType.VectorsList)).m_fantomDatas = best;
        HighscoreTable table = new GameObject("Highscores", typeof(RectTransform)).AddComponent<HighscoreTable>();
        table.m_entryContainer = Rect("Entries", table.transform);
        table.m_entryTemplate = Rect("Template", table.m_entryContainer);
        route path = Child("Route", null).AddComponent<route>();
        // The route runs from (0,1,0) out to x = 4 and x = -4 at height 3, then back to (0,1,30).
        // Each point becomes a child P0 to P3 of Route, and the children are passed to route as
        // controlpoints.
        Vector3[] points = { new Vector3(0, 1, 0), new Vector3(4, 3, 10), new Vector3(-4, 3, 20), new Vector3(0, 1, 30) };
        Transform[] controls = new Transform[points.Length];
        for (int i = 0; i < points.Length; i++) controls[i] = Child("P" + i, path.transform, points[i]).transform;
        With(path, ("controlpoints", controls));
    }

    /// <summary>
    /// Builds a 30 x 30 floor and two door triggers at x 0 and x 4, whose m_lvlName matches a
    /// registered level. Also adds info panels and a camera rig of its own. No player is
    /// instantiated here; there are only Spawn's Start and SingletonSceneManager.
    /// </summary>
    static void BuildHub()
    {
        Manager(GameManager.E_LevelType.Level);
        Spawn();
        Box("Ground", new Vector3(0, -1, 5), new Vector3(30, 2, 30), GroundLayer);
        With(Box("Door_Level_1", new Vector3(0, 1.5f, 6), new Vector3(2, 3, 1), trigger: true).AddComponent<RoomDoor>(), ("m_lvlName", "Level_1"));
        With(Box("Door_Level_2", new Vector3(4, 1.5f, 6), new Vector3(2, 3, 1), trigger: true).AddComponent<RoomDoor>(), ("m_lvlName", "Level_2"));

        Transform canvas = NewCanvas("Canvas");
        LevelInformations level = Child("LevelInformations", canvas).AddComponent<LevelInformations>();
        With(level, ("m_levelNameTxt", Text("LevelName", level.transform)), ("m_playerNamesText", Text("BestPlayer", level.transform)),
            ("m_playerTimesText", Text("BestTime", level.transform)), ("m_levelName", "Level_1"), ("m_playerNames", "Nobody"), ("m_playerTimes", "0s"));
        SaisonInformations season = Child("SaisonInformations", canvas).AddComponent<SaisonInformations>();
        With(season, ("m_saisonNameTxt", Text("Season", season.transform)), ("m_saisonName", "Season_1"));
        TimerBeforeNextSeason countdown = Child("TimerBeforeNextSeason", canvas).AddComponent<TimerBeforeNextSeason>();
        With(countdown, ("m_timeText", Text("Countdown", countdown.transform)), ("m_year", 2027), ("m_month", 9), ("m_day", 1));
        Text("LevelText", canvas).gameObject.AddComponent<SetLevelText>().m_levelID = 1;

        // The hub's own camera rig: the rig follows Body, its camera looks around with the mouse.
        Transform body = Child("Body", null, new Vector3(0, 1, -4)).transform;
        Transform orientation = Child("RigOrientation", body).transform;
        Child("Look", body, new Vector3(0, 0.6f, 0)).AddComponent<LookWithMouse>().playerBody = body;
        GameObject rig = Child("CameraRig", null);
        With(rig.AddComponent<CameraPosition>(), ("m_playerBody", body), ("m_offSetY", 1.5f));
        GameObject rigChild = Child("CameraRigChild", rig.transform);
        With(Child("RigCamera", rigChild.transform).AddComponent<CameraController>(), ("m_orientation", orientation));
    }
}
