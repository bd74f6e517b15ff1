using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;
using Cursor = UnityEngine.Cursor;

/// <summary>
/// Drives the pause menu from one UIDocument and shows or hides the leaderboard canvas. Awake
/// assigns Instance unconditionally, so the last instance to wake replaces any earlier one.
/// </summary>
public class UIController : MonoBehaviour
{
    public EventSystem m_eventSystem;
    public GameObject m_canvasGame;
    public GameObject m_canvasBindings;
    [Header(" ----- UIDOCUMENT----- ")]
    public UIDocument m_UiDocumentOption;
    // Root Element
    VisualElement m_rootElement;
    VisualElement m_root;
    // Buttons
    public Button m_backDoc;
    public Button m_hubDoc;
    public Button m_menuDoc;
    public Button m_setBindingsButton;
    public Button m_quitDoc;
    [Header(" ----- Options Buttons ----- ")]
    public UnityEngine.UI.Button m_backButton;
    public UnityEngine.UI.Button m_hubButton;
    public UnityEngine.UI.Button m_menuButton;
    public UnityEngine.UI.Button m_quitButton;
    [Header(" ----- Highscores Buttons ----- ")]
    public UnityEngine.UI.Button m_nextStageButton;
    public UnityEngine.UI.Button m_restartStageButton;
    public UnityEngine.UI.Button m_previousStageButton;
    [Header("----- OPTIONNAL REFERENCES -----")]
    public GameObject m_leaderboardCanvas;
    // Main Leaderboard Field Management. On this level, we only keep the fields variables
    public TextMeshProUGUI m_NoLeaderboardsAvailable; // Information field for the Tutorial Level
    public TextMeshProUGUI m_playerScores; // Scores display field
    public TextMeshProUGUI m_playerNames; // Name display field
    public TextMeshProUGUI m_playerPositionScore; // Position display field
    // Singleton instance
    public static UIController Instance { get; private set; }
    // On Awake
    private void Awake()
    {
        // Singleton pattern Assignment
        Instance = this;
    }
    // On OnEnable
    private void OnEnable()
    { 
        // Action tied to the leaderboards' activation
        GameManager.onLevelComplete += OnLevelComplete;
        // Deactivate the leaderboards on level restart
        PlayerStateManager.onResetTimer += OnResetTimer;

        // UIDocument root Element
        m_rootElement = m_UiDocumentOption.rootVisualElement;
        // Q returns null when no element matches, so "root" must exist in the document or Update
        // throws on the first Escape.
        m_root = m_rootElement.Q<VisualElement>("root");
        // Buttons declaration
        m_backDoc = m_rootElement.Q<Button>("B_Back");
        m_hubDoc = m_rootElement.Q<Button>("B_Hub");
        m_menuDoc = m_rootElement.Q<Button>("B_Menu");
        m_setBindingsButton = m_rootElement.Q<Button>("B_SetBindings");
        m_quitDoc = m_rootElement.Q<Button>("B_Quit");
        // Actions
        m_backDoc.clicked += M_backDoc_clicked;
        m_hubDoc.clicked += M_hubDoc_clicked;
        m_menuDoc.clicked += M_menuDoc_clicked;
        m_setBindingsButton.clicked += M_setBindingsButton_clicked;
        m_quitDoc.clicked += M_quitDoc_clicked;
        // Our action that check if we're replaying or not
        PlayerStateManager.onResetTimer += PlayerStateManager_OnResetTimer ;
    }
    // OnDisable
    private void OnDisable()
    {
        // These are static events, so the handlers must be removed here. Otherwise they keep
        // calling this component after it is disabled or destroyed.
        GameManager.onLevelComplete -= OnLevelComplete;
        // Deactivate the leaderboards on level restart
        PlayerStateManager.onResetTimer -= OnResetTimer;

        // Actons disabling
        m_backDoc.clicked -= M_backDoc_clicked;
        m_hubDoc.clicked -= M_hubDoc_clicked;
        m_menuDoc.clicked -= M_menuDoc_clicked;
        m_setBindingsButton.clicked -= M_setBindingsButton_clicked;
        m_quitDoc.clicked -= M_quitDoc_clicked;
        // Both reset handlers hide the leaderboard, so the canvas ends up off after any reset
        // whatever order they run in.
        PlayerStateManager.onResetTimer -= PlayerStateManager_OnResetTimer;
    }
    // On Start
    private void Start()
    { 
        // Runs once and needs GameManager.Instance assigned by then, otherwise it throws.
        CheckingForLeaderBoard();
    }

    // On Update
    private void Update()
    {
        // The button Esc enable the UIDocument
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles the menu root. Showing it shows the cursor and releases it; hiding it
            // hides the cursor and locks it.
            if (m_root.style.display == DisplayStyle.None)
            {
                m_root.style.display = DisplayStyle.Flex;
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }

            else
            { 
                m_root.style.display = DisplayStyle.None;
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }

    // called by PlayerStateManager.onResetTimer
    void OnResetTimer()
    { 
        // Deactivate the leaderboard on level reset 
        if (m_leaderboardCanvas != null)
        {
            m_leaderboardCanvas.SetActive(false);
        }
    }

    // Called by GameManager.onLevelComplete
    void OnLevelComplete()
    { 
        // Activate the leaderboards (required by the game manager)
        if (m_leaderboardCanvas != null)
        {
            m_leaderboardCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// PlayButton refers to the starting botton inside of the GameManager.cs
    /// </summary>
    public void OnPlayButton()
    {
        GameManager.Instance.OnPlayButtonPressed();
    }

    // UIDocumetn fetching 
    private void M_backDoc_clicked()
    {
        // The bool that switch for UIDocuments and the following depending Canvas
        GameManager.m_isInGameSettings = false;
        // Every class is called inside of the settings.
        GameManager.onGameResume?.Invoke();
        m_root.style.display = DisplayStyle.None;
    }
    private void M_hubDoc_clicked()
    {
        // Bringing back every class that needs to be reactivated
        GameManager.onGameResume?.Invoke();
        // The resume handlers run synchronously before the load is requested.
        SceneManager.LoadSceneAsync(GameManager.Instance.m_hubScene);
    }

    private void M_menuDoc_clicked()
    {
        GameManager.m_isInGameSettings = false;
        // Next Scene is called
        SceneManager.LoadSceneAsync(GameManager.Instance.m_menuScene);
        // Time reinitialized (if times stops - Dual Levels for exemple)
        Time.timeScale = 1;
    }

    private void M_setBindingsButton_clicked()
    {
        m_root.style.display = DisplayStyle.Flex;
        m_canvasBindings.SetActive(true);
    }
    private void M_quitDoc_clicked()
    {
        // This has no effect when running in the Editor.
        Application.Quit();
    }

    // Only for the moment, if we need to use the same buttons for the game, it means we should
    // pass them pass the 3D Scene, like in Dragonshard.
    // NEXT SCENE
    public void OnNextStageButton()
    {
        GameManager.Instance.OnNextStage();
    }
    //
    // RESET SCENE
    public void OnResetStageButton()
    {
        GameManager.Instance.OnRestartStage();
    }
    //
    // PREVIOUS SCENE
    public void OnPreviousStageButton()
    {
        GameManager.Instance.OnPreviousStageButton();
    }


    // CALLING THE COROUTINE CONTAINING THE SCORE RETRIEVING DATA DIRECTLY FROM THE SCORE RETRIEVER SCRIPT
    public void CheckingForLeaderBoard()
    {
        // Only Level and Tutorial are handled; any other level type leaves every field as it is.
        switch (GameManager.Instance.m_levelType)
        {
            case GameManager.E_LevelType.Level:
                {
                    // Clear the information field on regular levels
                    if (m_NoLeaderboardsAvailable)
                    {
                        m_NoLeaderboardsAvailable.text = "";
                    }
                    break;
                }
            case GameManager.E_LevelType.Tutorial:
                {
                    // Disable all the text fields that displays a name or a score on tutorial levels
                    if (m_playerScores)
                    {
                        m_playerScores.text = "";
                    }

                    if (m_playerNames)
                    {
                        m_playerNames.text = "";
                    }

                    if (m_playerPositionScore)
                    {
                        m_playerPositionScore.text = "";
                    }


                    break;
                }
        }
    }

    // UNITY EVENTS USED TO CONTROL THE UI
    public void ObjectActive(GameObject _target, bool _condition)
    {
        // This throws if _target is null.
        _target.SetActive(_condition);
    }
    public void FlipFlop()
    {
    }

    public void PlayerStateManager_OnResetTimer()
    {
        // Deactivate the leaderboard on level reset
        if (m_leaderboardCanvas != null)
        {
            m_leaderboardCanvas.SetActive(false);
        }
    }
}
