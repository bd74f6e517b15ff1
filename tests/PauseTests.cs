/*
 * Checks the in-game pause menu of Level_1 and the leaderboard's stage buttons. Escape toggles
 * pause; the menu buttons resume, open the bindings, quit or leave; and Next, Previous and Restart
 * move between levels. AssertPaused judges pausing from three things together: time scale 0,
 * GameManager's settings flag and a visible cursor.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class PauseTests : GameTest
{
    /// <summary>
    /// The pause menu's element named root. Its display is Flex while the menu shows and None while
    /// it is hidden.
    /// </summary>
    static VisualElement Root => UIController.Instance.m_UiDocumentOption.rootVisualElement.Q<VisualElement>("root");

    static void AssertPaused(bool paused)
    {
        Assert.Equal(paused ? 0f : 1f, Time.timeScale);
        Assert.Equal(paused, GameManager.m_isInGameSettings);
        Assert.Equal(paused, Cursor.visible);
    }

    /// <summary>
    /// Next, Previous and Restart sit on the leaderboard canvas, which is shown directly so they
    /// can be clicked without finishing a run.
    /// </summary>
    static void ShowBoard() => UIController.Instance.m_leaderboardCanvas.SetActive(true);

    [Fact]
    public void EscapePausesAndThePauseMenuButtonsWork()
    {
        Load("Level_1");
        Run("wait 0.06", "tap escape", "wait 0.04");
        AssertPaused(true);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Root.style.display == DisplayStyle.Flex);

        Run("tap escape", "wait 0.04");
        AssertPaused(false);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Root.style.display == DisplayStyle.None);

        // B_Back resumes the game just like a second Escape.
        Run("tap escape", "wait 0.04", "click B_Back", "wait 0.04");
        AssertPaused(false);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Root.style.display == DisplayStyle.None);

        // B_SetBindings shows the bindings canvas and keeps the game paused, with the menu still
        // displayed.
        Run("tap escape", "wait 0.04", "click B_SetBindings", "wait 0.04");
        Assert.True(UIController.Instance.m_canvasBindings.activeSelf);
        Assert.True(Root.style.display == DisplayStyle.Flex);
        AssertPaused(true);

        Run("click B_Quit", "wait 0.04");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PauseMenuLeavesForHubOrMenu()
    {
        Load("Level_1");
        // Leaving through B_Hub or B_Menu restores time scale 1, and a later Escape in a freshly
        // loaded level pauses again.
        Run("wait 0.06", "tap escape", "wait 0.04", "click B_Hub", "wait 0.1");
        Assert.Equal("Hub", Active);
        AssertPaused(false);

        Load("Level_1");
        Run("wait 0.06", "tap escape", "wait 0.04", "click B_Menu", "wait 0.1");
        Assert.Equal("MenuScene", Active);
        Assert.Equal(1f, Time.timeScale);

        Load("Level_1");
        Run("wait 0.06", "tap escape", "wait 0.04");
        AssertPaused(true);
    }

    [Fact]
    public void NextPreviousAndRestartStage()
    {
        Load("Level_1");
        ShowBoard();
        Run("click Next", "wait 0.1");
        Assert.Equal("Level_2", Active);

        ShowBoard();
        Run("click Previous", "wait 0.1");
        Assert.Equal("Level_1", Active);

        // Restart reloads the level: the old player compares equal to null as a destroyed Unity
        // object, the new one starts before z 1, and the board is hidden.
        PlayerStateManager player = Object.FindObjectOfType<PlayerStateManager>();
        player.transform.position = new Vector3(0, 1, 10);
        ShowBoard();
        Run("click Restart", "wait 0.1");
        Assert.Equal("Level_1", Active);
        Assert.True(player == null);
        Assert.True(Object.FindObjectOfType<PlayerStateManager>().transform.position.z < 1);
        Assert.False(UIController.Instance.m_leaderboardCanvas.activeSelf);
    }

    [Fact]
    public void PreviousNeverLoadsIndexZeroAndNextStopsAtTheLastLevel()
    {
        Load("Level_1");
        // A destroyed GameManager would compare equal to null, so a live one shows the scene was
        // not reloaded. Previous on Level_1 and Next on Level_2 change nothing.
        GameManager manager = GameManager.Instance;
        UIController.Instance.OnPreviousStageButton();
        Host.Wait(0.1f);
        Assert.Equal("Level_1", Active);
        Assert.True(manager != null, "Level_1 was reloaded");

        Load("Level_2");
        manager = GameManager.Instance;
        UIController.Instance.OnNextStageButton();
        Host.Wait(0.1f);
        Assert.Equal("Level_2", Active);
        Assert.True(manager != null, "Level_2 was reloaded");
    }

    [Fact]
    public void RebindJumpToJ()
    {
        Load("Level_1");
        PlayerStateManager player = Object.FindObjectOfType<PlayerStateManager>();
        // While waiting for a key, the player's input uses the UI action map. After J is pressed,
        // the label reads J, the Player map is back and the game runs.
        Run("wait 0.06", "tap escape", "wait 0.04", "click B_SetBindings", "click RebindJump", "wait 0.04");
        Assert.Equal("UI", player.m_playerInput.currentActionMap.name);

        Run("tap j", "wait 0.04");
        Assert.Equal("J", Find<TMPro.TextMeshProUGUI>("JumpKey").text);
        Assert.Equal("Player", player.m_playerInput.currentActionMap.name);
        AssertPaused(false);

        // Space no longer jumps, while J does.
        Run("wait 0.1", "tap space", "wait 0.1");
        Assert.True(player.m_playerRigidbody.velocity.y < 0.1f, "space still jumps");
        Run("tap j", "wait 0.06");
        Assert.True(player.m_playerRigidbody.velocity.y > 1f, "j does not jump");
    }
}
