/*
 * Static delegates that other scripts invoke for the flow of the game: play, next and previous
 * stage, pause and resume, death, new spawn and level completion. The handlers here load the hub
 * scene, move to neighbouring build indices, restart the current scene, and switch the cursor and
 * Time.timeScale on pause and resume. On level completion they disable the next or previous stage
 * button when this scene is at either end of scenesPath. Two flags let the scene callbacks unload
 * the scene that stopped being active, or activate a freshly loaded one, and each flag is cleared
 * after one use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Scene = UnityEngine.SceneManagement.Scene;

public class GameManager : MonoBehaviour
{
    #region Events & Delegates

    public delegate void OnGamePlay();

    public static OnGamePlay onGamePlay;
    public delegate void OnPlayNextStage(int _levelToLoad);
    public static OnPlayNextStage onPlayNextStage;
    
    public delegate void OnPreviousStage(int _levelToLoad);
    public static OnPreviousStage onPreviousStage;

    public delegate void OnGameStart();

    public static OnGameStart onGameStart;

    public delegate void OnGameStop();

    public static OnGameStop onGameStop;
    
    public delegate void OnPlayerDeath();

    public static OnPlayerDeath onPlayerDeath;

    public delegate void OnPlayerGetNewSpawn(Transform _target);

    public static OnPlayerGetNewSpawn onPlayerGetNewSpawn;

    public delegate void OnLevelComplete();

    public static OnLevelComplete onLevelComplete;

    public delegate void OnGamePause();

    public static OnGamePause onGamePause;

    public delegate void OnGameResume();

    public static OnGameResume onGameResume;

    #endregion

    /// <summary>
    /// Static, so it is shared across scenes; pause sets it true and resume sets it false.
    /// </summary>
    public static bool m_isInGameSettings; //si le joueur regarde les options
    /// <summary>
    /// Awake overwrites this, so the GameManager that woke last is the one exposed.
    /// </summary>
    public static GameManager Instance { get; private set; }
    public static bool isGameStart { get; private set; }

    private bool m_shouldUnloadOldScene;
    private bool m_setActiveTheNewLoadedScene;

    private Scene oldScene;
    private Scene currentScene;

    public enum E_LevelType
    {
        Level,
        Tutorial,
        None
    }

    public E_LevelType m_levelType;
    public Scene myScene;
    public int indexOfThisScene;

    #region Serialized Properties

    [Tooltip("Mettre le int de la ou par le premier niveau des builds index")] public int m_levelToPlay = 1;

    [SerializeField] public string m_menuScene;
    [SerializeField] public string m_hubScene;
    /// <summary>
    /// Scene paths in level order; a scene's position here becomes indexOfThisScene, which decides
    /// the disabled stage buttons.
    /// </summary>
    [SerializeField] public List<string> scenesPath;

    #endregion

    #region Unity Methodes

    private void Awake()
    {
        Instance = this;
        oldScene = SceneManager.GetActiveScene();
        currentScene = SceneManager.GetActiveScene();

        myScene = gameObject.scene;
        // If this scene's path is not listed, indexOfThisScene keeps its serialized value.
        if (scenesPath.Contains(myScene.path))
        {
            indexOfThisScene = scenesPath.IndexOf(myScene.path);
        }
    }

    private void OnEnable()
    {
        onGamePlay += OnGamePlayDelegate;
        onPlayNextStage += OnPlayNextStageDelegate;
        onPreviousStage += OnPreviousStageDelegate;
        onLevelComplete += OnLevelCompleteDelegate;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        onGamePause += OnGamePauseDel;
        onGameResume += OnGameResumeDel;
    }

    private void OnDisable()
    {
        onGamePlay -= OnGamePlayDelegate;
        onPlayNextStage -= OnPlayNextStageDelegate;
        onPreviousStage -= OnPreviousStageDelegate;
        onLevelComplete -= OnLevelCompleteDelegate;
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        onGamePause -= OnGamePauseDel;
        onGameResume -= OnGameResumeDel;
    }

    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        // arg0 is the scene that stops being active and arg1 the one that becomes active.
        oldScene = arg0;
        if (m_shouldUnloadOldScene)
        {
            // Only listed scenes are unloaded, but the flag is cleared in either case.
            if (scenesPath.Contains(arg0.path))
            {
                SceneManager.UnloadSceneAsync(arg0);
            }

            m_shouldUnloadOldScene = false;
        }

        currentScene = arg1;
    }

    private void SceneManager_sceneUnloaded(Scene arg0)
    {
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // Only the first scene loaded after the flag is raised is made active.
        if (m_setActiveTheNewLoadedScene)
        {
            SceneManager.SetActiveScene(arg0);
            m_setActiveTheNewLoadedScene = false;
        }
    }

    /// <summary>
    /// Unlocks and shows the cursor for the settings UI; a timeScale of 0 freezes scaled time,
    /// including WaitForSeconds loops elsewhere.
    /// </summary>
    private void OnGamePauseDel()
    {
        m_isInGameSettings = true;

        Cursor.visible = true;

        Cursor.lockState = CursorLockMode.None;
        // stop the game
        Time.timeScale = 0;
    }

    private void OnGameResumeDel()
    {
        m_isInGameSettings = false;

        Cursor.visible = false;

        Cursor.lockState = CursorLockMode.Locked;
        // resume the game
        Time.timeScale = 1;
    }

    public void OnPlayButtonPressed()
    {
        onGamePlay?.Invoke();
    }

    private void OnGamePlayDelegate()
    {
        // A load by name with no mode given replaces all loaded scenes with the hub.
        SceneManager.LoadSceneAsync(m_hubScene);
    }

    private void OnLevelCompleteDelegate()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        if (scenesPath.Contains(gameObject.scene.path))
        {
            // With 5 paths, index 4 disables the next-stage button and index 0 disables the
            // previous-stage button; a single path disables both.
            if (indexOfThisScene == scenesPath.Count -1)
            {
                UIController.Instance.m_nextStageButton.interactable = false;
            }

            if (indexOfThisScene == 0)
            {
                UIController.Instance.m_previousStageButton.interactable = false;
            }
        }
    }

    public void OnNextStage()
    {
        // Targets are build indices, not positions in scenesPath; the bounds are checked by the
        // handlers.
        onPlayNextStage?.Invoke(myScene.buildIndex + 1);
    }
    
    public void OnPreviousStageButton()
    {
        onPreviousStage?.Invoke(myScene.buildIndex - 1);
    }

    private void OnPlayNextStageDelegate(int _levelToPlay)
    {
        // The build index is compared with the path count: with 3 paths, index 3 passes and 4 is
        // refused, and nothing loads unless this scene is listed.
        if (_levelToPlay <= scenesPath.Count)
        {
            if (scenesPath.Contains(gameObject.scene.path))
            {
                SceneManager.LoadSceneAsync(_levelToPlay);
            }
        }
    }

    private void OnPreviousStageDelegate(int _levelToPlay)
    {
        // Build index 0 is never loaded from here, because 1 is the lowest accepted target.
        if (_levelToPlay >= 1)
        {
            SceneManager.LoadSceneAsync(_levelToPlay);
        }
    }

    public void OnRestartStage()
    {
        // Reloads the current scene by name in single mode, so all of its objects are rebuilt.
        SceneManager.LoadSceneAsync(gameObject.scene.name);
    }
    #endregion
}
