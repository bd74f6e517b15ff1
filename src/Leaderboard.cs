/*
 * Talks to a leaderboard server over HTTP POST forms and mirrors the replies into DatabaseManager
 * and a set of UI rows. On Start it records the scene's key and requests the best ghost data.
 * CallSendLeaderboard posts a finished time, and a status "1" reply chains a top-players request
 * and a request for the logged-in player's own place. Every reply is a semicolon-separated string
 * whose first field is a status code, checked before anything else is read. The top-players reply
 * fills parallel name and time lists, which create the UI rows on first use and afterwards only
 * rewrite their texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

public class LeaderBoard : MonoBehaviour
{
    #region ENUMS
    /// <summary>
    /// ToString sends each name verbatim as the leaderboard_key form field, so renaming a member
    /// changes the key the server receives; None is sent as "None" if left selected.
    /// </summary>
    public enum LeaderBoardKey{
        None,
        lb_level_1,
        lb_level_2,
        lb_level_3,
        lb_level_4,
        lb_level_5,
        lb_level_6,
        lb_level_7,
        lb_level_8,
        lb_level_9
    }

    /// <summary>
    /// Sent as the text "ASC" or "DESC" in the display_type field of the top-players request.
    /// </summary>
    public enum LeaderboardDisplayType
    {
        ASC,
        DESC
    }
    #endregion

    [Header(" // --------- REFERENCES --------- // ")]
    public GameObject m_playerTemplatePrefab;
    public Transform m_parentToInstantiate;
    public Canvas m_highScoreCanvas;
    public PlayerPositions m_roomBestPlayerPhantom;

    [Header("// --------- DO NOT SET --------- //")]
    public float m_valueToDatabase;

    [Header("// --------- ENUMS VARIABLES --------- //")]
    public LeaderBoardKey m_leaderBoardKeyEnum;
    public LeaderboardDisplayType m_displayType;
    public MidpointRounding m_roundingType;
    #region // --------- DATA LIST --------- // 
    /// <summary>
    /// GenerateUi fills this with one entry per instantiated row; SetDatasTopUsersOnUi indexes it
    /// by rank, so it must hold at least as many rows as names received.
    /// </summary>
    public List<PlayerDataUi> m_playersDataUI = new List<PlayerDataUi>();
    /// <summary>
    /// Decides whether a top-players reply creates the rows or rewrites the existing ones, so
    /// repeated submissions do not stack duplicate rows.
    /// </summary>
    private bool m_datasHasBeenInstantiated = false;
    #endregion

    #region // --------- DESIGN VARIABLES --------- //
    [Header("// --------- DESIGN VARIABLES --------- //")]
        [SerializeField] private int m_topPlayersCount = 10;
    [SerializeField] private int m_numberOfDecimals = 4;
    #endregion

        #region // --------- DATA VARIABLES --------- //
    [Header(" // --------- DATA VARIABLES --------- // ")]
    [SerializeField, Tooltip("PHP URL GET LEADERBOARD")] private string m_sendToLeaderboardUrl = "http://games.example/php/SetLeaderboard.php";
    [SerializeField] private string m_getTopUserLeaderboardUrl = "http://games.example/php/GetTopUserLeaderboard.php";
    [SerializeField] private string m_getUserInLeaderboardUrl = "http://games.example/php/GetUserLoggedInLeaderboard.php";
    #endregion

    #region SEND BEST FANTOM DATAS

    [SerializeField] private string m_fantomPlayerTableName = "fantom_player_datas";
    [SerializeField] private string m_getBestPlayerPositionsInLeaderboardUrl = "http://games.example/php/GetPlayerPositions.php";
    #endregion

    #region CLASS VARIABLES
    /// <summary>
    /// Rebuilt on each top-players reply; index i of both lists belongs to rank i + 1 as long as
    /// every time parsed.
    /// </summary>
    public List<string> m_bestUsernames = new List<string>();
    public List<float> m_bestTimes = new List<float>();
    /// <summary>
    /// Holds the last split top-players reply; it is the same list object, so it also loses the
    /// status field when that field is removed.
    /// </summary>
    public List<string> tests = new List<string>();
    #endregion

    public static LeaderBoard Instance {get; private set;}

    private void Awake() {
        // Set unconditionally, so Instance returns the most recently awakened leaderboard.
        Instance = this;
    }

    private void Start(){
        // The ghost hookup only happens when both a scene phantom and a PlayerRecreation instance
        // exist; otherwise the leaderboard still loads normally.
        if(m_roomBestPlayerPhantom != null)
        {
            if (PlayerRecreation.Instance != null)
            {
                PlayerRecreation.Instance.m_bestPlayerPhantom = m_roomBestPlayerPhantom;
                PlayerRecreation.Instance.m_leaderboardInScene = this;
            } 
        }

        // Stores the enum name, for example "lb_level_3", so other code can see which leaderboard
        // this scene uses.
        DatabaseManager.Instance.currentLeaderboardKeyLoaded = m_leaderBoardKeyEnum.ToString();

        GetBestPlayerFantomInLeaderboard();
    }

    public void CallSendLeaderboard(float time){
        SendToLeaderboard(m_sendToLeaderboardUrl, m_leaderBoardKeyEnum, time);
    }

    public void SendToLeaderboard(string url, LeaderBoardKey _leaderBoardKey, float time){
        string key = _leaderBoardKey.ToString();
        StartCoroutine(SendToLeaderboardRoutine(url, key, time));
    }

    IEnumerator SendToLeaderboardRoutine(string url, string leaderboardKey, float time)
    {
        // Invariant culture forces a '.' separator whatever the device locale; the split and
        // rejoin keeps the integer and fractional parts, so 12.5f becomes "12" and "5" and is sent
        // as "12.5".
        string[] timerTxt = time.ToString(CultureInfo.InvariantCulture).Split('.');

        WWWForm form = new WWWForm();
        form.AddField("leaderboard_key", leaderboardKey);
        form.AddField("player_time", timerTxt.Length > 1 ? timerTxt[0] + "." + timerTxt[1] : timerTxt[0]);

        // A null pseudo is replaced by "developper" and stays stored on DatabaseManager for later
        // requests; an empty string is left as it is.
        if(DatabaseManager.Instance.currentUserPseudoLogged == null)
        {
            DatabaseManager.Instance.currentUserPseudoLogged = "developper";
        }

        form.AddField("player_pseudo", DatabaseManager.Instance.currentUserPseudoLogged);

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete! " + www.downloadHandler.text);

                List<string> debugMessageFromPhp = new List<string>(www.downloadHandler.text.Split(new[] { ';' }));

                // On status "1" the top list is fetched again and the player's own place is
                // requested; status "0" carries two detail fields, which are logged.
                if (debugMessageFromPhp[0] == "1")
                {
                    StartCoroutine(GetTopUserLeaderboardRoutine(m_getTopUserLeaderboardUrl, m_displayType, m_leaderBoardKeyEnum, m_topPlayersCount));
                    GetUserLoggedPlace();
                }
                else if (debugMessageFromPhp[0] == "0")
                {
                    Debug.Log(debugMessageFromPhp[1] + " + " + debugMessageFromPhp[2]);
                }
            }
        }
    }

    IEnumerator GetTopUserLeaderboardRoutine(string url, LeaderboardDisplayType _displayType,
                                            LeaderBoardKey _key, int _maxPlayerDisplayed)
    {
        WWWForm form = new WWWForm();
        form.AddField("leaderboard_key", _key.ToString());
        form.AddField("display_type", _displayType.ToString());
        form.AddField("max_players_displayed", _maxPlayerDisplayed.ToString());

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                List<string> debugMessageFromPhp = new List<string>(www.downloadHandler.text.Split(new[] { ';' }));

                m_bestUsernames = new List<string>();
                m_bestTimes = new List<float>();

                tests = debugMessageFromPhp;

                // Only status "15" is read as data; once it is removed the list alternates name
                // and time, so "15;Ann;12.5;Bob;13.2" gives names Ann, Bob and times 12.5, 13.2.
                if (debugMessageFromPhp[0] == "15")
                {
                    debugMessageFromPhp.RemoveAt(0);

                    for (int i = 0; i < debugMessageFromPhp.Count; i += 2)
                    {
                        m_bestUsernames.Add(debugMessageFromPhp[i]);

                        float temporaryFloat;
                        // A time that fails to parse is logged and skipped, which leaves the time
                        // list shorter than the name list.
                        if (float.TryParse(debugMessageFromPhp[i + 1],
                                           NumberStyles.Float,
                                           CultureInfo.InvariantCulture,
                                           out temporaryFloat))
                        {
                            m_bestTimes.Add(temporaryFloat);
                        }
                        else
                        {
                            Debug.LogError($"un flotant ne s'est pas incrémenté dans la liste");
                        }
                    }

                    // DatabaseManager receives these same list objects; each reply builds new
                    // lists, so earlier references keep the old data.
                    DatabaseManager.Instance.currentTopUserLeaderboard = m_bestUsernames;
                    DatabaseManager.Instance.currentTopTimesLeaderboard = m_bestTimes;

                    // The first successful reply builds the rows; later replies only refresh their
                    // texts.
                    if (!m_datasHasBeenInstantiated)
                    {
                        GenerateUi();
                    }
                    else
                    {
                        SetDatasTopUsersOnUi();
                    }
                }
                else if (debugMessageFromPhp[0] == "0")
                {
                    Debug.Log(debugMessageFromPhp[1] + " + " + debugMessageFromPhp[2]);
                }
            }
        }
    }

    void GetUserLoggedPlace()
    {
        // An empty pseudo is logged and no place request is sent.
        if(DatabaseManager.Instance.currentUserPseudoLogged != string.Empty)
            StartCoroutine(GetUserLoggedPlaceInLeaderboard(m_getUserInLeaderboardUrl, m_leaderBoardKeyEnum, DatabaseManager.Instance.currentUserPseudoLogged));
        else
            Debug.Log("Erreur, tentative d'envoyer un pseudo vide ?");
    }

    IEnumerator GetUserLoggedPlaceInLeaderboard(string url, LeaderBoardKey _key, string _pseudo)
    {
        WWWForm form = new WWWForm();
        form.AddField("leaderboard_key", _key.ToString());
        form.AddField("player_pseudo", _pseudo);

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete! " + www.downloadHandler.text);

                List<string> debugMessageFromPhp = new List<string>(www.downloadHandler.text.Split(new[] { ';' }));

                // After status "15" is removed, the fields are pseudo, best time and rank, in that
                // order; a numeric field that fails to parse leaves the previous DatabaseManager
                // value in place.
                if (debugMessageFromPhp[0] == "15")
                {
                    debugMessageFromPhp.RemoveAt(0);

                    DatabaseManager.Instance.playerIsInLeaderboardPseudo = debugMessageFromPhp[0];
                    
                    if(int.TryParse(debugMessageFromPhp[2], out int playerRank))
                    {
                        DatabaseManager.Instance.playerIsInLeaderboardBestRank = playerRank;
                    }
                    else
                    {
                        Debug.Log("erreur lors du parse de la string en int concernant le rank du joueur");
                    }

                    if(float.TryParse(debugMessageFromPhp[1],
                                           NumberStyles.Float,
                                           CultureInfo.InvariantCulture,
                                           out float playerTime))
                    {
                        DatabaseManager.Instance.playerIsInLeaderboardBestTime = playerTime;
                    }
                    else
                    {
                        Debug.Log("erreur lors du parse de la string en float concernant le temps du joueur");
                    }

                }
                else if (debugMessageFromPhp[0] == "0")
                {
                    Debug.Log(debugMessageFromPhp[1]);
                }
            }
        }
    }

    public void GenerateUi()
    {
        // Row spacing scales from a 1080-pixel-high reference: at 720 pixels the factor is about
        // 0.667, so rows are 33.3 units apart and row 3 sits 100 units below the parent.
        float height = Screen.height / 1080f;

        //instancie des objets players
        for (int i = 0; i < m_topPlayersCount; i++)
        {
            // An instance without PlayerDataUi is logged and left out of the list, so every later
            // rank moves up one row.
            if(Instantiate(m_playerTemplatePrefab, m_parentToInstantiate.transform.position - Vector3.up * (50*height) * i, Quaternion.identity, m_parentToInstantiate).TryGetComponent(out PlayerDataUi dataUI))
            {
                m_playersDataUI.Add(dataUI);
            }
            else
            {
                Debug.Log($"erreur lors de l'instantiations de la data player ui: {i}");
            }
        }

        m_datasHasBeenInstantiated = true;

        SetDatasTopUsersOnUi();
    }

    public void SetDatasTopUsersOnUi()
    {
        List<float> times = new List<float>();
        // The times are copied so that rounding changes only the displayed values, not
        // m_bestTimes.
        times.AddRange(m_bestTimes);

        for (int i = 0; i < m_bestUsernames.Count; i++)
        {
            // The rank text is set even for an empty name; the name and time texts of that row
            // then keep their previous content.
            m_playersDataUI[i].m_playerPosition.text = $"{i + 1}";

            if (m_bestUsernames[i] != null && m_bestUsernames[i] != string.Empty)
            {
                m_playersDataUI[i].m_playerName.text = m_bestUsernames[i];

                // The check compares the whole string length, digits and point included, with
                // m_numberOfDecimals: 12.345678 has length 9, which is above 4, so m_roundingType
                // rounds it to 12.3457, while 1.5 (length 3) is shown unchanged.
                if(times[i].ToString().Length > m_numberOfDecimals)
                {
                    times[i] = (float)Math.Round(times[i], m_numberOfDecimals, m_roundingType);
                }

                m_playersDataUI[i].m_playerTime.text = times[i].ToString() + "s";
            }
        }
    }

    #region SEND BEST FANTOM DATAS
    public void GetBestPlayerFantomInLeaderboard()
    {
        // Requests the best ghost data for this scene's leaderboard and sends the table name in
        // the fantom_player_datas field.
        StartCoroutine(GetTopUserFantomRoutine(m_getBestPlayerPositionsInLeaderboardUrl, m_leaderBoardKeyEnum, ""));
    }

    IEnumerator GetTopUserFantomRoutine(string url, LeaderBoardKey _key, string txt)
    {
        WWWForm form = new WWWForm();
        form.AddField("leaderboard_key", _key.ToString()); 
        form.AddField("fantom_player_datas", m_fantomPlayerTableName);

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete! " + www.downloadHandler.text);

                List<string> debugMessageFromPhp = new List<string>(www.downloadHandler.text.Split(new[] { ';' }));
            }
        }
    }
    #endregion
}
