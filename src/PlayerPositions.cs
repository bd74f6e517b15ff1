/*
 * Asset for one recorded run: level key, time, player name and the sampled positions that ghost
 * scripts replay.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Player Positions")]
public class PlayerPositions : ScriptableObject
{
    public LeaderBoard.LeaderBoardKey m_level;
    [SerializeField] public float m_time;
    [SerializeField] public string m_playerName = "Error";
    public List<Vector3> l_positions = new List<Vector3>();
}
