/*
 * Checks the run timer, the online leaderboard and the ghost of Level_1 against a server reached
 * through Post. Seed uses Post to store times for lb_level_1, and the first test uses it to create
 * an account. Runs end through RunToFinish, which holds W and then moves the player next to the
 * finish. WaitForPlace then waits until DatabaseManager holds the sent time as the player's best
 * and LeaderBoard has filled its rows. The ghost tests follow PlayerRecreation's recording list,
 * its saved best list and the phantom that steps through the saved positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class TimerTests : GameTest
{
    static DatabaseManager Db => DatabaseManager.Instance;
    static LeaderBoard Board => LeaderBoard.Instance;
    static UIController Ui => UIController.Instance;
    static string TimerText => Find<TextMeshProUGUI>("Timer").text;
    static Transform PlayerAt => UnityEngine.Object.FindObjectOfType<PlayerStateManager>().transform;
    static PlayerRecreation Ghost => UnityEngine.Object.FindObjectOfType<PlayerRecreation>();

    static void Seed(string pseudo, string time) =>
        Post("SetLeaderboard.php", ("leaderboard_key", "lb_level_1"), ("player_time", time), ("player_pseudo", pseudo));

    static void LoadLevel(string scene, string pseudo = "Runner")
    {
        // Sets the logged-in pseudo before the level loads, since the run's time is sent under it.
        // An empty pseudo is refused by the server.
        Db.currentUserPseudoLogged = pseudo;
        Load(scene);
    }

    // Places the running player just before the finish (z 80) and lets it run in.
    static void RunToFinish(float seconds)
    {
        Run("press w", "wait " + seconds);
        PlayerAt.position = new Vector3(0, 1, 78.6f);
        WaitFor(() => Ui.m_leaderboardCanvas.activeSelf, 1);
    }

    static void WaitForPlace(float best) => WaitFor(() => Db.playerIsInLeaderboardBestTime == best && Board.m_playersDataUI.Count > 0);

    /// <summary>
    /// Formats a time like the leaderboard rows, rounded to four decimals: 0.523456 gives
    /// "0.5235s".
    /// </summary>
    static string Shown(float time) => (float)Math.Round(time, 4) + "s";

    /// <summary>
    /// Counts the digits after the point: "3.1416s" gives 4 and "0s" gives 0.
    /// </summary>
    static int Decimals(string time) => time.TrimEnd('s').Split('.').Skip(1).FirstOrDefault()?.Length ?? 0;

    [Fact]
    public void RegisteredRunIsTimedSentAndRanked()
    {
        // Registers, logs in through the UI, then enters Level_1 by placing the player at z 5.2 in
        // the hub.
        Post("register.php", ("username", "runner"), ("password", "secret1"), ("userpseudo", "Runner"));
        Seed("Zed", "99.5");
        Run("type Name runner", "type Password secret1", "click Login");
        WaitFor(() => Active == "Hub");
        PlayerAt.position = new Vector3(0, 1, 5.2f);
        WaitFor(() => Active == "Level_1");
        Run("wait 0.3");
        // Level_1 has a leaderboard, so the no-leaderboard message is empty, and the timer starts
        // at "0s".
        Assert.Equal("", Ui.m_NoLeaderboardsAvailable.text);
        Assert.Equal("0s", TimerText);
        RunToFinish(0.4f);
        float sent = Board.m_valueToDatabase;
        WaitForPlace(sent);
        // The stopped timer must not move, and it shows the sent time cut down by at most 0.0001.
        string stopped = TimerText;
        Run("wait 0.2");
        Assert.Equal(stopped, TimerText);
        Assert.InRange(float.Parse(stopped.TrimEnd('s')), sent - 0.0001f, sent);
        Assert.InRange(sent, 0.4f, 0.8f);

        // The fresh time beats Zed's 99.5, so Runner ranks first. The board always has 10 rows,
        // and on the first level Next is enabled and Previous is not.
        Assert.Equal(new[] { "Runner", "Zed" }, Db.currentTopUserLeaderboard);
        Assert.Equal(("Runner", 1), (Db.playerIsInLeaderboardPseudo, Db.playerIsInLeaderboardBestRank));
        Assert.Equal(10, Board.m_playersDataUI.Count);
        PlayerDataUi first = Board.m_playersDataUI[0], second = Board.m_playersDataUI[1];
        Assert.Equal(("1", "Runner", Shown(sent)), (first.m_playerPosition.text, first.m_playerName.text, first.m_playerTime.text));
        Assert.Equal(("2", "Zed", "99.5s"), (second.m_playerPosition.text, second.m_playerName.text, second.m_playerTime.text));
        Assert.True(Ui.m_nextStageButton.interactable);
        Assert.False(Ui.m_previousStageButton.interactable);
    }

    [Fact]
    public void WithoutAPseudoTheServerRefusesTheTime()
    {
        LoadLevel("Level_1", "");
        RunToFinish(0.2f);
        // The server logs the missing pseudo. Nothing is ranked, no row is made and the rank stays
        // 0.
        WaitFor(() => Host.Log.Contains("Missing field + player_pseudo"));
        Run("wait 0.2");
        Assert.Empty(Db.currentTopUserLeaderboard);
        Assert.Empty(Board.m_playersDataUI);
        Assert.Equal(0, Db.playerIsInLeaderboardBestRank);
    }

    [Fact]
    public void TimesAreCutToFourDecimalsAndRowsFollowTheDisplayType()
    {
        Seed("Amy", "3.14159265");
        Seed("Bob", "12.345678");
        LoadLevel("Level_1");
        // DESC lists the longer times first: Bob's 12.345678 shows as "12.3457s" and Amy's
        // 3.14159265 as "3.1416s". Runner's time comes third, while its rank is still 1.
        Board.m_displayType = LeaderBoard.LeaderboardDisplayType.DESC;
        Time.timeScale = 0.3333f;
        RunToFinish(0.6f);
        float sent = Board.m_valueToDatabase;
        WaitForPlace(sent);

        // The timer label keeps three or four decimals and stays within 0.0001 below the sent
        // time.
        Assert.InRange(Decimals(TimerText), 3, 4);
        Assert.InRange(float.Parse(TimerText.TrimEnd('s')), sent - 0.0001f, sent);
        Assert.Equal(new[] { "Bob", "Amy", "Runner" }, Db.currentTopUserLeaderboard);
        Assert.Equal(new[] { "12.3457s", "3.1416s" }, Board.m_playersDataUI.Take(2).Select(r => r.m_playerTime.text));
        Assert.Equal(Shown(sent), Board.m_playersDataUI[2].m_playerTime.text);
        Assert.Equal(1, Db.playerIsInLeaderboardBestRank);
        // The rounding is for the rows only: DatabaseManager keeps the server's times.
        Assert.Equal(new[] { 12.345678f, 3.14159265f, sent }, Db.currentTopTimesLeaderboard);
    }

    [Fact]
    public void TutorialClearsScoresAndLastLevelHasNoNext()
    {
        LoadLevel("Level_2");
        // Level_2 has no leaderboard, so the score texts are empty and the message says so. As the
        // last level, it offers Previous but not Next.
        Assert.Equal(new[] { "", "", "" }, new[] { Ui.m_playerScores.text, Ui.m_playerNames.text, Ui.m_playerPositionScore.text });
        Assert.Equal("No leaderboard for this level", Ui.m_NoLeaderboardsAvailable.text);
        RunToFinish(0.2f);
        Assert.False(Ui.m_nextStageButton.interactable);
        Assert.True(Ui.m_previousStageButton.interactable);
    }

    [Fact]
    public void ResetClearsTimerBoardAndGhostThenAFasterRunMovesTheBest()
    {
        LoadLevel("Level_1");
        RunToFinish(0.5f);
        float slow = Board.m_valueToDatabase;
        WaitForPlace(slow);
        // R clears the timer to "0s", hides the board and moves the phantom back to the first
        // saved position.
        Run("release w", "tap r");
        DateTime reset = DateTime.Now;
        Assert.Equal("0s", TimerText);
        Assert.False(Ui.m_leaderboardCanvas.activeSelf);
        Assert.Equal(Ghost.m_bestPlayerPhantom.l_positions[0], Ghost.m_playerPhantom.transform.position);

        // Reaching the finish 0.5 s after the reset does not show the board. The test then returns
        // to the start and waits until 2.1 s have passed since the reset before the timed run.
        Run("wait 0.5");
        PlayerAt.position = new Vector3(0, 1, 80);
        Run("wait 0.3");
        Assert.False(Ui.m_leaderboardCanvas.activeSelf);
        PlayerAt.position = new Vector3(0, 1, 0);
        Run("wait " + (2.1 - (DateTime.Now - reset).TotalSeconds));
        RunToFinish(0.1f);
        // The second, shorter run must be faster, and its time takes the first row.
        float fast = Board.m_valueToDatabase;
        Assert.True(fast < slow);
        WaitForPlace(fast);
        Assert.Equal(Shown(fast), Board.m_playersDataUI[0].m_playerTime.text);
        Assert.Equal(10, Board.m_playersDataUI.Count);
    }

    [Fact]
    public void GhostRecordsFromTheMoveStepsTheBestRunAndKSavesIt()
    {
        LoadLevel("Level_1");
        PlayerRecreation ghost = Ghost;
        List<Vector3> best = ghost.m_bestPlayerPhantom.l_positions;
        Run("tap r", "wait 0.4");
        Assert.Empty(ghost.l_currentPositions);
        Assert.Equal(best[0], ghost.m_playerPhantom.transform.position);
        // BezierFollow runs the stored positions (z 0..30 for the first curve) at half a curve a second.
        Transform follower = ghost.transform;
        // After 0.4 s, at half a curve a second, the follower is at t 0.2. With control points at
        // z 0, 10, 20 and 30 the curve's z is 30t, so about 6, with 3 to 12 allowed.
        Vector3 along = follower.position;
        Assert.Equal((0f, 1f), (along.x, along.y));
        Assert.InRange(along.z, 3, 12);

        Run("press w", "wait 0.95");
        // 0.95 s more adds about 0.475 of t, which is 14.25 in z.
        Assert.InRange(follower.position.z - along.z, 13, 15.5f);
        List<Vector3> run = ghost.l_currentPositions;
        int count = run.Count;
        // The recording gains a position about every 0.3 s: 3 or 4 after 0.95 s, then two more
        // after 0.6 s, each further along z. The phantom steps through the best list in the same
        // rhythm.
        Assert.InRange(count, 3, 4);
        Assert.Equal(best[count - 1], ghost.m_playerPhantom.transform.position);
        Run("wait 0.6");
        Assert.Equal(count + 2, run.Count);
        Assert.True(run.Zip(run.Skip(1)).All(p => p.Second.z > p.First.z));
        Assert.Equal(best[4], ghost.m_playerPhantom.transform.position);

        // K saves the current list itself as the best and starts a new, empty recording.
        Run("tap k");
        Assert.Same(run, ghost.m_bestPlayerPhantom.l_positions);
        Assert.Empty(ghost.l_currentPositions);
    }

    [Fact]
    public void ResetAfterSavingAnEmptyRunLeavesTheGhostAndClearsTheRecording()
    {
        LoadLevel("Level_1");
        PlayerRecreation ghost = Ghost;
        // Saving right after a reset stores an empty best. A reset then clears the recording,
        // leaves the phantom where it is and logs no exception.
        Run("tap r", "tap k", "press w", "wait 0.4", "release w");
        Assert.Empty(ghost.m_bestPlayerPhantom.l_positions);
        Assert.NotEmpty(ghost.l_currentPositions);
        Vector3 phantom = ghost.m_playerPhantom.transform.position;
        Run("tap r");
        Assert.Empty(ghost.l_currentPositions);
        Assert.Equal(phantom, ghost.m_playerPhantom.transform.position);
        Assert.DoesNotContain(Host.Log, line => line.StartsWith("Exception"));
    }

    [Fact]
    public void PauseStopsTheGhostSampling()
    {
        LoadLevel("Level_1");
        PlayerRecreation ghost = Ghost;
        Run("tap r", "press w", "wait 0.35", "release w", "tap escape");
        // With time scale 0, neither the recording nor the phantom changes over 0.7 s. 0.35 s
        // after resuming, exactly one position has been added.
        Assert.Equal(0, Time.timeScale);
        int count = ghost.l_currentPositions.Count;
        Vector3 phantom = ghost.m_playerPhantom.transform.position;
        Run("wait 0.7");
        Assert.Equal((count, phantom), (ghost.l_currentPositions.Count, ghost.m_playerPhantom.transform.position));
        Run("tap escape", "wait 0.35");
        Assert.Equal(count + 1, ghost.l_currentPositions.Count);
    }

    [Fact]
    public void HighscoresHasTenRowsTwentyApart()
    {
        LoadLevel("Level_1");
        Transform entries = UnityEngine.Object.FindObjectOfType<HighscoreTable>().m_entryContainer;
        // The container's first child is an inactive template. The ten rows after it are active
        // and placed 20 apart downward, from 0 to -180.
        Assert.Equal(11, entries.childCount);
        Assert.False(entries.GetChild(0).gameObject.activeSelf);
        for (int i = 0; i < 10; i++)
        {
            Transform row = entries.GetChild(i + 1);
            Assert.True(row.gameObject.activeSelf);
            Assert.Equal(new Vector2(0, -20 * i), row.GetComponent<RectTransform>().anchoredPosition);
        }
    }
}
