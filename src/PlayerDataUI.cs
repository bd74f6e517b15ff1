/*
 * Holds three text labels for a player's position, time and name.
 */
using TMPro;
using UnityEngine;

public class PlayerDataUi : MonoBehaviour
{
    public TextMeshProUGUI m_playerPosition;
    public TextMeshProUGUI m_playerTime;
    public TextMeshProUGUI m_playerName;
}
