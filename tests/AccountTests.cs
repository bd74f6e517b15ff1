/*
 * Tests that type into and click through the registration and login screens, then check the hint
 * and info texts, colours, password eye, button states, active scene and the user stored in
 * DatabaseManager. Every test starts in MenuScene. Accounts that a test needs are created
 * beforehand by posting straight to register.php. ServerDownTests points the client at an address
 * where the test expects the connection to be refused.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    /// <summary>
    /// Creates the account through register.php without touching the UI, so the duplicate-name and
    /// login tests begin with a known account.
    /// </summary>
    static void RegisterOnServer(string name, string password, string pseudo) =>
        Post("register.php", ("username", name), ("password", password), ("userpseudo", pseudo));

    static Registration OpenRegistration()
    {
        // The Registration object is looked up only after the 0.06 second wait, so these tests
        // rely on the registration screen being in place by then.
        Run("click Register", "wait 0.06");
        return Object.FindObjectOfType<Registration>();
    }

    [Fact]
    public void RegisterShowsTheReplyAndOpensTheMenu()
    {
        Registration registration = OpenRegistration();
        // The hints give the allowed lengths: a name of 3 to 16 characters and a password of 6 to
        // 16.
        Assert.Equal("min 3-16 max", Find<TextMeshProUGUI>("NameHint").text);
        Assert.Equal("min 6-16 max", Find<TextMeshProUGUI>("PasswordHint").text);

        Run("type Name runner_with_a_long_name", "type Password secret1", "type Pseudo Runner");
        // The typed name has 23 characters and the field keeps the first 16, "runner_with_a_lo",
        // which still meets the name minimum and so leaves Submit enabled.
        Assert.Equal("runner_with_a_lo", registration.nameField.text);
        Assert.True(registration.submitButton.interactable);

        // ShowPassword toggles: the first click shows the password as Standard text with the open
        // eye, and the second puts back Password input with the closed eye.
        Run("click ShowPassword");
        Assert.Equal(TMP_InputField.InputType.Standard, registration.passwordField.inputType);
        Assert.Same(registration.m_openedEye, registration.targetImageView.sprite);
        Run("click ShowPassword");
        Assert.Equal(TMP_InputField.InputType.Password, registration.passwordField.inputType);
        Assert.Same(registration.m_closedEye, registration.targetImageView.sprite);

        Run("click Submit");
        // A successful registration sends the player back to MenuScene, with the server's reply
        // shown in green.
        WaitFor(() => Active == "MenuScene");
        Assert.Equal("Account created", registration.infoText.text);
        Assert.Equal(Color.green, registration.infoText.color);
    }

    [Fact]
    public void RegisterWithATakenNameShowsTheRefusal()
    {
        RegisterOnServer("runner", "secret1", "Runner");
        Registration registration = OpenRegistration();
        Run("type Name runner", "type Password secret2", "type Pseudo Other", "click Submit");
        WaitFor(() => registration.infoText.text != "");
        // The extra 0.1 seconds after the reply gives any scene change time to happen, so the
        // later check that RegistrationScene is still active means something.
        Host.Wait(0.1f);

        Assert.Equal("Username already taken", registration.infoText.text);
        Assert.Equal(Color.red, registration.infoText.color);
        Assert.Equal("RegistrationScene", Active);
    }

    [Fact]
    public void SubmitNeedsEveryMinimum()
    {
        Registration registration = OpenRegistration();
        // "ab" is one character short of the name minimum, so Submit stays off even though the
        // password and pseudo are long enough.
        Run("type Name ab", "type Password secret1", "type Pseudo Abc");
        Assert.False(registration.submitButton.interactable);
        Run("type Name abc", "type Password secret");
        Assert.True(registration.submitButton.interactable);
        // "secre" has 5 characters, one below the password minimum of 6, which turns Submit off
        // again.
        Run("type Password secre");
        Assert.False(registration.submitButton.interactable);
        // A pseudo of "Ab" also disables Submit, so the pseudo needs at least 3 characters, as
        // "Abc" showed.
        Run("type Password secret", "type Pseudo Ab");
        Assert.False(registration.submitButton.interactable);
    }

    [Fact]
    public void LoginFillsTheDatabaseManagerOpensTheHubAndIsRemembered()
    {
        RegisterOnServer("runner", "secret1", "Runner");
        Login login = Object.FindObjectOfType<Login>();
        Run("type Name runner", "type Password secret1", "click ShowPassword");
        Assert.Equal(TMP_InputField.InputType.Standard, login.passwordField.inputType);
        Assert.Same(login.m_openedEye, login.targetImageView.sprite);

        Run("click Login");
        WaitFor(() => Active == "Hub");
        Assert.Equal("Logged in as runner", login.infoText.text);
        Assert.Equal(Color.green, login.infoText.color);
        // An ID of 1 means the registered account is the first one on the server, so this test
        // needs a server that starts with no accounts.
        Assert.Equal(1, DatabaseManager.Instance.currentUserIDLogged);
        Assert.Equal("runner", DatabaseManager.Instance.currentUsernameLogged);
        Assert.Equal("Runner", DatabaseManager.Instance.currentUserPseudoLogged);

        // After reloading MenuScene, the name and password from the last login come back in the
        // fields, and the Login button is already enabled.
        Load("MenuScene");
        Host.Wait(0.04f);
        Assert.Equal("runner", Find<TMP_InputField>("Name").text);
        Assert.Equal("secret1", Find<TMP_InputField>("Password").text);
        Assert.True(Find<Button>("Login").interactable);
    }

    [Fact]
    public void LoginWithAWrongPasswordShowsTheRefusal()
    {
        RegisterOnServer("runner", "secret1", "Runner");
        Login login = Object.FindObjectOfType<Login>();
        Run("type Name runner", "type Password secret2", "click Login");
        WaitFor(() => login.infoText.text != "");
        // Same reason as in the registration refusal test: the extra wait makes the check that
        // MenuScene stays active meaningful.
        Host.Wait(0.1f);

        Assert.Equal("Wrong password", login.infoText.text);
        Assert.Equal(Color.red, login.infoText.color);
        Assert.Equal("MenuScene", Active);
    }

    [Fact]
    public void LoginNeedsNameAndPasswordMinimums()
    {
        Login login = Object.FindObjectOfType<Login>();
        // "ab" is below the name minimum of 3, so Login stays disabled even though "secret" meets
        // the password minimum.
        Run("type Name ab", "type Password secret");
        Assert.False(login.logginButton.interactable);
        Run("type Name abc");
        Assert.True(login.logginButton.interactable);
        Run("type Password secre");
        Assert.False(login.logginButton.interactable);
    }
}

public class ServerDownTests : GameTest
{
    /// <summary>
    /// Port 9 on the local machine is used as an address where the login request is expected to be
    /// refused.
    /// </summary>
    public ServerDownTests() : base("http://127.0.0.1:9/") { }

    [Fact]
    public void LoginWithNoServerShowsTheErrorAndStays()
    {
        Login login = Object.FindObjectOfType<Login>();
        Run("type Name runner", "type Password secret1", "click Login");
        // The test waits until the host log has a line containing "refused", then checks that the
        // same error reaches infoText in red and that the scene does not change.
        WaitFor(() => Host.Log.Exists(line => line.Contains("refused")));

        Assert.Contains("refused", login.infoText.text);
        Assert.Equal(Color.red, login.infoText.color);
        Assert.Equal("MenuScene", Active);
    }
}
