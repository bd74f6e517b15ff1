/*
 * Holds inspector references that link a scene's leaderboard to a player-name input field and its
 * confirm button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour
{
    public LeaderBoard m_leaderboard;
    [Tooltip("juste pour le main menu sinon laisser à none")]
    public TMP_InputField m_playerInputField;
    public Button m_ValidPlayerNameButton;
    string m_playerName;
}
