/*
 * Counts elapsed level time on screen and submits it to a leaderboard. Update advances the count
 * only after two things have happened: a game-start signal (the onGameStart event or any scene
 * load) and a player-move event. Counting stops once level completion is flagged. Completion also
 * hands the unrounded time to m_leaderboard. A reset event stops the count, zeroes it and clears
 * the completion flag.
 */
using ScreenLevelsCatalog.Pooling;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TimerUI : MonoBehaviour
{
    #region Internal and private variables

    // References
    [Header(" // -------------- REFERENCES -------------- // ")]
    [SerializeField] private LeaderBoard m_leaderboard;
    private TextMeshProUGUI m_TextMeshProUGUI;

    // Data
    bool m_isGameStart;
    bool m_playerMoved;
    float m_currentTimer;
    int roundedTimer;

    bool m_isLevelCompleted;
    #endregion

    #region Design variables
    [Header(" // -------------- DESIGN VARIABLES -------------- // ")]
    [SerializeField] public int NumberOfTimerDecimals = 3;
    #endregion

    #region Unity Lifecycle

    private void Awake()
    {
        m_TextMeshProUGUI = GetComponent<TextMeshProUGUI>();
        m_TextMeshProUGUI.text = m_currentTimer.ToString() + "s";
    }

    private void OnEnable()
    {
        GameManager.onGameStart += GameManager_onGameStart;
        GameManager.onLevelComplete += GameManager_OnLevelComplete;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        PlayerStateManager.onPlayerMove += PlayerManager_onPlayerMove;
        PlayerStateManager.onResetTimer += PlayerManager_onResetTimer;

    }

    /// <summary>
    /// Any scene load counts as a game start, so counting can begin even if onGameStart never
    /// fires.
    /// </summary>
    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
    {
        m_isGameStart = true;
    }

    private void OnDisable()
    {
        GameManager.onGameStart -= GameManager_onGameStart;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;

        GameManager.onLevelComplete -= GameManager_OnLevelComplete;
        PlayerStateManager.onPlayerMove -= PlayerManager_onPlayerMove;
        PlayerStateManager.onResetTimer -= PlayerManager_onResetTimer;
    }

    private void Update()
    {
        // Both flags are required, and only a reset clears m_playerMoved again.
        if (!m_isGameStart || !m_playerMoved)
        {
            return;
        }
        if (!m_isLevelCompleted)
        {
            UpdateTimer();
        }
    }

    #endregion

    #region Methods

    public void UpdateTimer()
    {
        // Calcul sur 4 decimals
        m_currentTimer += Time.deltaTime;
        // Truncates to four decimals: 12.34567 s becomes 123456 here, then 12.3456 after the
        // division below.
        roundedTimer = (int)(m_currentTimer * 10000f);

        float valTimer = roundedTimer;
        valTimer /= 10000f;
        m_TextMeshProUGUI.text = valTimer.ToString() + "s";
    }

    private void GameManager_onGameStart()
    {
        m_isGameStart = true;
    }

    /// <summary>
    /// The flag is set before submitting, so Update stops advancing the time from the next frame.
    /// </summary>
    private void GameManager_OnLevelComplete()
    {
        m_isLevelCompleted = true;
        SubmitScore();
    }

    private void PlayerManager_onPlayerMove()
    {
        m_playerMoved = true;
    }

    private void PlayerManager_onResetTimer()
    {
        // Clearing m_isLevelCompleted re-arms counting; the next move event restarts it from 0.
        m_playerMoved = false;
        m_currentTimer = 0;
        m_isLevelCompleted = false;
        m_TextMeshProUGUI.text = m_currentTimer.ToString() + "s";
    }

    private void SubmitScore()
    {
        // roundedTimer counts ten-thousandths of a second, so runs under 0.0002 s are not
        // submitted; a missing leaderboard also skips submission.
        if (m_leaderboard != null && roundedTimer > 1)
        {
            // Sends the untruncated float, not the four-decimal value shown on screen.
            m_leaderboard.m_valueToDatabase = m_currentTimer;
            m_leaderboard.CallSendLeaderboard(m_currentTimer);
        }
    }

    #endregion Methods
}
