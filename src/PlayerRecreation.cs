/*
 * Samples the player's position every m_echatillonageTime seconds. At the same rate it moves a
 * ghost object through the stored best run, one stored point per tick. Both stop while
 * m_canTakePosition is false: a timer reset or a pause turns it off, and player movement or a
 * resume turns it on again. A reset also clears the current recording and rewinds the ghost.
 * SetNewPlayerPhantom, called by the K key or by onBestScore, makes the current recording the
 * stored best run inside the PlayerPositions asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerRecreation : MonoBehaviour
{
    public static PlayerRecreation Instance;

    [Header(" // --------- References --------- // ")]
    public PlayerPositions m_bestPlayerPhantom;

    public GameObject m_playerPhantom;
    public LeaderBoard m_leaderboardInScene;

    public delegate void OnBestScore();

    public static OnBestScore onBestScore;

    public PlayerStateManager m_player;

    [Header(" // --------- Properties --------- // ")] [SerializeField]
    private float m_echatillonageTime = 0.3f;

    private bool m_isPlaying = true;
    public List<Vector3> l_currentPositions = new List<Vector3>();
    private bool m_canTakePosition = true;
    private bool m_displayBestPlayer = true;
    public Vector3 m_nextPositions;
    public int m_positionIndex;

    private void Awake()
    {
        // Keeps the first instance; any later one leaves Instance unchanged.
        Instance = Instance != null ? Instance : this;
    }


    private void OnEnable()
    {
        PlayerStateManager.onPlayerMove += OnPlayerMove;
        PlayerStateManager.onResetTimer += ResetTimer;
        GameManager.onGamePause += GameManager_onGamePause;
        GameManager.onGameResume += GameManager_onGameResume;
        onBestScore += OnBestScoreCalled;
        // Start launches the sampling loop; after OnDisable ended it, enabling starts it again.
        if (!m_isPlaying) StartCoroutine(SetPhantomMovementRoutine(m_echatillonageTime));
    }

    private void OnDisable()
    {
        PlayerStateManager.onPlayerMove -= OnPlayerMove;
        PlayerStateManager.onResetTimer -= ResetTimer;
        GameManager.onGamePause -= GameManager_onGamePause;
        GameManager.onGameResume -= GameManager_onGameResume;
        onBestScore -= OnBestScoreCalled;
        m_isPlaying = false;
    }

    void Start()
    {
        StartCoroutine(SetPhantomMovementRoutine(m_echatillonageTime));
    }

    IEnumerator SetPhantomMovementRoutine(float _delay)
    {
        m_isPlaying = true;
        // Clearing m_isPlaying in OnDisable ends this loop at its next check.
        while (m_isPlaying)
        {
            PhantomMovement();
            // WaitForSeconds runs on scaled time, so the loop stalls while timeScale is 0.
            yield return new WaitForSeconds(_delay);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            SetNewPlayerPhantom();
        }
    }

    void PhantomMovement()
    {
        if (m_canTakePosition)
        {
            l_currentPositions.Add(m_player.transform.position);
        }

        // With 50 stored points the index runs from 0 to 49 over 50 ticks, 15 s at 0.3 s each;
        // after that the ghost stays on the last point.
        if (m_displayBestPlayer && m_bestPlayerPhantom.l_positions.Count > m_positionIndex && m_canTakePosition)
        {
            m_playerPhantom.transform.position = m_bestPlayerPhantom.l_positions[m_positionIndex];
            m_positionIndex++;
        }
    }

    public void SetNewPlayerPhantom()
    {
        // The asset receives the list object itself and the recorder gets a new list, so later
        // samples never change the stored run.
        m_bestPlayerPhantom.l_positions = l_currentPositions;
        l_currentPositions = new List<Vector3>();
    }

    private void ResetTimer()
    {
        m_canTakePosition = false;
        // An empty stored run leaves the ghost where it is. Recording stays off until the player
        // moves again.
        if (m_bestPlayerPhantom.l_positions.Count > 0) m_playerPhantom.transform.position = m_bestPlayerPhantom.l_positions[0];
        l_currentPositions = new List<Vector3>();
        // Rewinds playback so that the next tick shows stored point 0.
        m_positionIndex = 0;
    }

    private void OnPlayerMove()
    {
        m_canTakePosition = true;
    }

    private void GameManager_onGamePause()
    {
        m_canTakePosition = false;
    }

    private void GameManager_onGameResume()
    {
        m_canTakePosition = true;
    }

    /// <summary>
    /// A best score stores the current recording the same way the K key does.
    /// </summary>
    private void OnBestScoreCalled()
    {
        SetNewPlayerPhantom();
    }
}
