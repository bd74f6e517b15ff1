/*
 * Gives scenes a shared access point that spawns the player after each scene load and wraps
 * asynchronous scene loading. It subscribes to sceneLoaded and level-complete events while
 * enabled, and on disable it unsubscribes and clears Instance. When a loaded scene has no
 * PlayerStateManager, it instantiates the player prefab at the start transform. It then caches the
 * new object and its PlayerStateManager for other scripts, such as RebindingDisplay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SingletonSceneManager : MonoBehaviour
{
    [SerializeField] private GameObject m_player;
    [SerializeField] public Transform m_playerStartPosition;
    [HideInInspector] public GameObject m_playerRefence;
    [HideInInspector] public PlayerStateManager m_playerStateManagerReference;
    
    public static SingletonSceneManager Instance { get; private set; }
    private void Awake()
    {
        // Only the first instance to wake claims Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        GameManager.onLevelComplete += GameManager_OnLevelComplete;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        GameManager.onLevelComplete -= GameManager_OnLevelComplete;
        Instance = null;
    }

    private void GameManager_OnLevelComplete()
    {

    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // Checking for any existing PlayerStateManager first keeps an existing player from being
        // duplicated.
        if (!FindObjectOfType<PlayerStateManager>())
        {
            m_playerRefence = Instantiate(m_player, m_playerStartPosition.position, Quaternion.identity);
            m_playerRefence.transform.rotation = m_playerStartPosition.rotation;

            if(m_playerRefence.GetComponentInChildren<PlayerStateManager>())
            {
                m_playerStateManagerReference = m_playerRefence.GetComponentInChildren<PlayerStateManager>();
            }
        }
    }

    public void LoadSceneAsync(int _buildIndex, LoadSceneMode mode)
    {
        SceneManager.LoadSceneAsync(_buildIndex, mode);
    }

    public void LoadSceneAsync(string _sceneName, LoadSceneMode mode)
    {
        SceneManager.LoadSceneAsync(_sceneName, mode);
    }
}
