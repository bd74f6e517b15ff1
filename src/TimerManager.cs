/*
 * Displays a seconds timer whose running state is driven by static events. OnEnable subscribes the
 * handlers and OnDisable removes the same ones, so a disabled object receives no events. After a
 * player-move event, Update calls UpdateTimer each frame until the level is flagged as completed.
 * The reset event stops the timer, zeroes the count and redraws the text.
 */
using ScreenLevelsCatalog.Pooling;
using TMPro;
using UnityEngine;

/// <summary>
/// Guarantees that the GetComponent call in Awake finds a text component.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class TimerManager : MonoBehaviour
{
    #region Internal and private variables

    // References
    [Header(" // -------------- References -------------- // ")]
    [SerializeField] private LeaderBoard m_leaderboard;
    private TextMeshProUGUI m_TextMeshProUGUI;

    // Data
    bool m_isGameStart;
    bool m_playerMoved;
    float m_currentTimer;
    float m_endTimer;

    bool m_isLevelCompleted;
    #endregion

    #region Properties
    [Header(" // -------------- Properties -------------- // ")]
    [SerializeField] public int NumberOfTimerDecimals = 3;
    #endregion

    #region Unity Lifecycle

    private void Awake()
    {
        // Awake runs before OnEnable, so the text reference is set before any subscribed handler
        // can write to it.
        m_TextMeshProUGUI = GetComponent<TextMeshProUGUI>();
        // m_currentTimer starts at 0, so the first text shows "0s".
        m_TextMeshProUGUI.text = m_currentTimer.ToString() + "s";
    }

    private void OnEnable()
    {
        GameManager.onLevelComplete += GameManager_OnLevelComplete;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        PlayerStateManager.onPlayerMove += PlayerManager_onPlayerMove;
        PlayerStateManager.onResetTimer += PlayerManager_onResetTimer;
    }

    private void OnDisable()
    {
        // Each handler added in OnEnable is removed here; otherwise the static events would keep
        // calling into a disabled or destroyed object.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;

        GameManager.onLevelComplete -= GameManager_OnLevelComplete;
        PlayerStateManager.onPlayerMove -= PlayerManager_onPlayerMove;
        PlayerStateManager.onResetTimer -= PlayerManager_onResetTimer;
    }

    private void Update()
    {
        // Nothing is updated before the first move event, and nothing after completion; both
        // guards must pass.
        if (!m_playerMoved)
        {
            return;
        }
        if (m_isLevelCompleted)
        {
            return;
        }
        UpdateTimer();
    }

    #endregion

    #region Methods

    public void UpdateTimer()
    {
    }

    #endregion Methods

    #region Abonnements

    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
    {
    }

    private void GameManager_onGameStart()
    {

    }

    private void GameManager_OnLevelComplete()
    {

    }

    private void PlayerManager_onPlayerMove()
    {
        // Stays true until the reset event clears it, so only the first move matters.
        m_playerMoved = true;
    }

    private void PlayerManager_onResetTimer()
    {
        m_playerMoved = false;
        // Zeroing both the count and the text makes the display match the restarted state.
        m_currentTimer = 0;
        m_isLevelCompleted = false;
        m_TextMeshProUGUI.text = m_currentTimer.ToString() + "s";
    }
    #endregion Abonnements
}
