using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code, named and wired as the scene files would hold them.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The server stand-in's base URL, from the setting GAME_SERVER; every url field points at it.
    /// </summary>
    public static string ServerUrl => Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8089";

    static string Php(string page) => ServerUrl.TrimEnd('/') + "/php/" + page;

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

    static GameManager Manager(GameManager.E_LevelType type)
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.m_levelType = type;
        manager.m_menuScene = "MenuScene";
        manager.m_hubScene = "Hub";
        manager.scenesPath = new List<string> { "Assets/Scenes/Level_1.unity", "Assets/Scenes/Level_2.unity" };
        return manager;
    }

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

    static Image Eye(Toggle toggle) => Child("Eye", toggle.transform).AddComponent<Image>();

    #endregion

    static void BuildMenu()
    {
        GameManager manager = Manager(GameManager.E_LevelType.None);

        Login login = new GameObject("Login").AddComponent<Login>();
        Transform panel = login.transform;
        login.url = Php("login.php");
        login.nameField = Field("Name", panel, login.VerifyInput);
        login.passwordField = Field("Password", panel, login.VerifyInput);
        login.passwordField.inputType = TMP_InputField.InputType.Password;
        login.passwordViewToggle = Toggle("ShowPassword", panel, login.ChangeToggleView);
        login.targetImageView = Eye(login.passwordViewToggle);
        login.m_openedEye = new Sprite { name = "OpenedEye" };
        login.m_closedEye = new Sprite { name = "ClosedEye" };
        login.logginButton = Button("Login", panel, login.OnLogin);
        login.infoText = Text("Info", panel);

        Button("NoAccount", null, login.OnNoAccountCreated);
        MainMenu mainMenu = Child("Register", null).AddComponent<MainMenu>();
        mainMenu.gameObject.AddComponent<Button>().onClick.AddListener(mainMenu.RegisterClicked);
        Button("Play", null, manager.OnPlayButtonPressed);
    }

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
}
