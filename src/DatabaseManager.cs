/*
 * Holds session-wide state shared through the singleton: the logged-in user's identity, which
 * Login fills in, and leaderboard data written by LeaderBoard. The leaderboard data covers the
 * user's own entry and the current top names and times as parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class DatabaseManager : Singleton<DatabaseManager>{

    [Header(" // --- USER LOGGED --- // ")]
    public string currentUsernameLogged;
    public string currentUserPseudoLogged;
    public int currentUserIDLogged;

    [Header(" // --- CURRENT PERSONNAL USER INFO LOGGED IN LEADEBOARD --- // ")]
    public string currentLeaderboardKeyLoaded;
    public string playerIsInLeaderboardPseudo;
    public float playerIsInLeaderboardBestTime;
    public int playerIsInLeaderboardBestRank;

    [Header(" // --- CURRENT LEADERBOARD TOP PLAYERS --- // ")]
    public List<string> currentTopUserLeaderboard = new List<string>();
    public List<float> currentTopTimesLeaderboard = new List<float>();

    protected override string GetSingletonName()
    {
        return "Database Manager";
    }
}
