/*
 * Drives the login screen. On start it applies the character limits, disables the login button,
 * sets the closed-eye sprite and prefills the name and password saved in PlayerPrefs. VerifyInput
 * enables the button only when both minimum lengths are met. OnLogin saves the entered values and
 * posts them to the login endpoint. On a status "1" reply it copies the user's id, username and
 * pseudo into DatabaseManager and then loads the Hub scene. ChangeToggleView switches the password
 * field between masked and plain text and shows the matching eye sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Login : MonoBehaviour
{
    #region LOGIN
    [Header(" --- Php Login Url --- ")]
    public string url = "https://games.example/php/login.php";
    #endregion

    #region INPUTS VARIABLES METHODS
    [Header(" --- USER NAMES VARIABLES --- ")]
    public int maxUserNameCaracterLimit = 16; 
    public int minUserNameCarater = 3;

    [Header(" --- USER PASSWORD VARIABLES --- ")]
    public int maxPasswordCaracterLimit = 16;
    public int minPasswordNameCarater = 6;
    #endregion

    #region INPUTS FIELD REFERENCE
    [Header(" --- INPUTS FIELDS REFERENCES --- ")]
    public TMP_InputField nameField;
    public TMP_InputField passwordField;
    #endregion

    #region TEXT REFERENCES
    [Header(" --- TEXTS REFERENCES --- ")]
    public TextMeshProUGUI infoText;
    #endregion

    #region BUTTONS REFERENCES
    [Header(" --- BUTTONS REFERENCES --- ")]
    public Button logginButton;
    #endregion

    #region TOGGLE REFERENCES
    [Header(" --- TOGGLE REFERENCES --- ")]
    public Toggle passwordViewToggle;
    public Image targetImageView;
    public Sprite m_openedEye;
    public Sprite m_closedEye;
    #endregion

    private void Start() {
        SetVariablesOnStart();
        GetInfosFromComputer();
    }

    public void GetInfosFromComputer(){
        // GetString returns an empty string for a missing key, so on first launch neither field is
        // touched.
        string currentUserPseudoLogged = PlayerPrefs.GetString("playersName");
        string currentUserPasswordLogged = PlayerPrefs.GetString("playersPassword");

        if(currentUserPseudoLogged != string.Empty)
        {
            nameField.text = currentUserPseudoLogged;
        }

        if(currentUserPasswordLogged != string.Empty)
        {
            passwordField.text = currentUserPasswordLogged;
        }
    }

    public void SetInfosForComputer(string _playerPseudo, string _playerPassword){
        // Both values are stored under fixed PlayerPrefs keys, and GetInfosFromComputer reads them
        // back on the next start.
        PlayerPrefs.SetString("playersName", _playerPseudo);
        PlayerPrefs.SetString("playersPassword", _playerPassword);
    }

    public void SetVariablesOnStart()
    {
        if(nameField)
            nameField.characterLimit = maxUserNameCaracterLimit;
        if(passwordField)
            passwordField.characterLimit = maxPasswordCaracterLimit;
        if(logginButton != null)
            logginButton.interactable = false;  

        if (targetImageView && m_closedEye)
        {
            targetImageView.sprite = m_closedEye;
        }
    }

    public void OnLogin()
    {
        string username = nameField.text;
        string password = passwordField.text;

        // The values are saved before the request, so they are kept even when the login fails.
        SetInfosForComputer(username, password);

        StartCoroutine(LoginRoutine(url, username, password));
    }

    IEnumerator LoginRoutine(string url, string user, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", user);
        form.AddField("password", password);

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                infoText.text = www.error;
                infoText.color = Color.red;
            }
            else
            {
                Debug.Log("Form upload complete! " + www.downloadHandler.text);

                // A status "1" reply is read as status;message;id;username;pseudo, and the text
                // shown is the message followed by " as " and the username.
                List<string> debugMessageFromPhp = new List<string>(www.downloadHandler.text.Split(new[] {';'}));

                if(debugMessageFromPhp[0] == "1"){
                    infoText.text =  debugMessageFromPhp[1] + " as " + debugMessageFromPhp[3];
                    infoText.color = Color.green;
                    // int.Parse throws on a non-numeric id, which ends the routine before the
                    // username, pseudo or scene change are applied.
                    DatabaseManager.Instance.currentUserIDLogged = int.Parse(debugMessageFromPhp[2]);
                    DatabaseManager.Instance.currentUsernameLogged = debugMessageFromPhp[3];
                    DatabaseManager.Instance.currentUserPseudoLogged = debugMessageFromPhp[4];

                    SceneManager.LoadScene("Hub");
                } else if (debugMessageFromPhp[0] == "0"){
                    infoText.text = debugMessageFromPhp[1];
                    infoText.color = Color.red;
                }
            }
        }
    }

    public void VerifyInput()
    {
        // Both bounds are inclusive: with the defaults, a 3-character name and a 6-character
        // password are enough.
        logginButton.interactable = (nameField.text.Length >= minUserNameCarater && passwordField.text.Length >= minPasswordNameCarater);
    }

    public void ChangeToggleView()
    {
        if(targetImageView)
        {
            // With the toggle on, the password is shown as plain text; ForceLabelUpdate redraws
            // the text already typed in the new mode.
            if (passwordViewToggle.isOn)
            {
                if(m_openedEye)
                {
                    targetImageView.sprite = m_openedEye;
                }
                if(passwordField)
                {
                    passwordField.inputType = TMP_InputField.InputType.Standard;
                    passwordField.ForceLabelUpdate();
                }
            }
            else
            {
                if(m_closedEye)
                {
                    targetImageView.sprite = m_closedEye;
                }
                if(passwordField)
                {
                    passwordField.inputType = TMP_InputField.InputType.Password;
                    passwordField.ForceLabelUpdate();
                }
            } 
        }
        else
        {
            // Without the eye image nothing changes, not even the input type.
            Debug.LogError("Missing reference dans la target View", this);
        }
    }

    public void OnNoAccountCreated()
    {
        SceneManager.LoadScene("RegistrationScene");
    }
}
