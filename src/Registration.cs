/*
 * Runs an account sign-up form. SetVariablesOnStart caps each input field's length, disables the
 * submit button and writes the allowed length ranges into the hint labels. VerifyInput turns
 * submit back on only once every field reaches its minimum. Register reads the three fields and
 * starts RegisterRoutine, which posts them as a form and reads a semicolon-separated reply to
 * either show a coloured message or load the menu scene. A toggle switches the password field
 * between masked and plain display.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Registration : MonoBehaviour
{
    [Header(" --- Php Register Url --- ")]
    public string url = "https://speedrun-accounts.example/php/register.php";
    #region Header et variable 
    [Header(" --- INPUTS FIELDS REFERENCES --- ")]
    public TMP_InputField nameField = null;
    public TMP_InputField passwordField = null;
    public TMP_InputField pseudoField = null;

    [Header(" --- USER NAMES VARIABLES --- ")]
    public int maxUserNameCaracterLimit = 16;
    public int minUserNameCarater = 3;
    [Header(" --- USER PASSWORD VARIABLES --- ")]
    public int maxPasswordCaracterLimit = 16;
    public int minPasswordNameCarater = 6;
    [Header(" --- USER PLAYER NAME VARIABLES --- ")]
    public int maxPlayerNameCaracterLimit = 16;
    public int minPlayerNameCarater = 3;


    [Header(" --- Set up variables VARIABLES --- ")]
    public string textsInfoPrefix = "min ";
    public string textsInfoBetween = "-";
    public string textsInfoSuffix = " max";


    [Header(" --- TEXTS REFERENCES --- ")]
    public TextMeshProUGUI infoText = null;

    public TextMeshProUGUI infoTextUserName = null;
    public TextMeshProUGUI infoTextPassword = null;
    public TextMeshProUGUI infoTextPlayerName = null;

    [Header(" --- BUTTONS REFERENCES --- ")]
    public Button submitButton = null;

    [Header(" --- TOGGLE REFERENCES --- ")]
    public Toggle passwordViewToggle = null;
    public Image targetImageView = null;
    public Sprite m_openedEye = null;
    public Sprite m_closedEye = null;


    #endregion

    #region Functions
    // Start is called before the first frame update
    void Start()
    {
        SetVariablesOnStart();
    }
    public void SetVariablesOnStart()
    {
        #region Set caracter length
        if (nameField)
        {
            // The input fields' characterLimit enforces the maximums, so VerifyInput only has to
            // check the minimums.
            nameField.characterLimit = maxUserNameCaracterLimit;
        }

        if (passwordField)
        {
            passwordField.characterLimit = maxPasswordCaracterLimit;
        }
        if (pseudoField)
        {
            pseudoField.characterLimit = maxPlayerNameCaracterLimit;

        }

        #endregion
        #region Set button to false 
        if (submitButton != null)
        {
            // Submit starts disabled, and only VerifyInput turns it back on.
            submitButton.interactable = false;
        }
        #endregion

        #region Set text caracters restrictions
        if (infoTextUserName)
        {
            // With the default values this label reads min 3-16 max.
            infoTextUserName.text = textsInfoPrefix + minUserNameCarater + textsInfoBetween + maxUserNameCaracterLimit + textsInfoSuffix;
        }
        if (infoTextPassword)
        {
            infoTextPassword.text = textsInfoPrefix + minPasswordNameCarater + textsInfoBetween + maxPasswordCaracterLimit + textsInfoSuffix;
        }
        if (infoTextPlayerName)
        {
            infoTextPlayerName.text = textsInfoPrefix + minPlayerNameCarater + textsInfoBetween + maxPlayerNameCaracterLimit + textsInfoSuffix;
        }

        #endregion

        #region set eyes state
        if (targetImageView && m_closedEye)
        {
            targetImageView.sprite = m_closedEye;
        }
        #endregion

    }
    public void Register()
    {
        // recuperation to the data to send to php

        string nameText = nameField.text;
        string passwordText = passwordField.text;
        string pseudoText = pseudoField.text;

        // The request runs as a coroutine, so frames keep running while the server answers.
        StartCoroutine(RegisterRoutine(nameText, passwordText, pseudoText, url));
    }
    IEnumerator RegisterRoutine(string user, string password, string pseudo, string url)
    {
        WWWForm form = new WWWForm();
        // These are the field names the server script receives.
        form.AddField("username", user);
        form.AddField("password", password);
        form.AddField("userpseudo", pseudo);

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            // The coroutine resumes here once the request finishes, and the using block disposes
            // of the request afterwards.
            yield return www.SendWebRequest();
            // A network or HTTP failure is logged and shown in infoText.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
                infoText.text = www.error;
                infoText.color = Color.red;
            }
            else
            {

                Debug.Log("Form upload complete! " + www.downloadHandler.text);

                // Splite the text to verify id first false, or true second is the info text
                string[] infoString = www.downloadHandler.text.Split(';');

                // For a reply of 1;ok, infoString holds 1 and ok.
                Debug.Log(infoString[0]);
                if (infoString.Length > 1) Debug.Log(infoString[1]);
                // Status 1 shows the message in green and loads MenuScene, status 0 shows it in
                // red, and any other status leaves infoText unchanged.
                if (infoString[0] == "1")
                {
                    //Comptecréé
                    infoText.text = infoString[1];
                    infoText.color = Color.green;
                    SceneManager.LoadScene("MenuScene");
                }
                else if (infoString[0] == "0")
                {
                    //error
                    infoText.text = infoString[1];
                    infoText.color = Color.red;

                }

            }

        }
    }

    public void VerifyInput()
    {

        // Example: a 3-character name, a 5-character password and a 4-character player name keep
        // submit disabled, because the password minimum is 6.
        if (nameField.text.Length >= minUserNameCarater &&
            passwordField.text.Length >= minPasswordNameCarater &&
            pseudoField.text.Length >= minPlayerNameCarater)
        {
            submitButton.interactable = true;
        }
        else
        {
            submitButton.interactable = false;
        }
    }


    //change password view
    public void OnChangePasswordViewType()
    {
        if (targetImageView)
        {
            // On shows the password as plain text with the open eye; off masks it and shows the
            // closed eye. ForceLabelUpdate redraws the field so the change appears at once.
            if (passwordViewToggle.isOn)
            {
                if (m_openedEye)
                {
                    targetImageView.sprite = m_openedEye;
                }
                // If passwordField is missing, only the icon changes.
                if (passwordField)
                {
                    passwordField.inputType = TMP_InputField.InputType.Standard;
                    passwordField.ForceLabelUpdate();
                    return;
                }
            }
            else
            {
                if (m_closedEye)
                {
                    targetImageView.sprite = m_closedEye;
                }
                if (passwordField)
                {
                    passwordField.inputType = TMP_InputField.InputType.Password;
                    passwordField.ForceLabelUpdate();
                    return;
                }
            }
        }
        else
        {
            Debug.LogError("Missing reference dans la target View", this);
        }
    }
    #endregion
}
