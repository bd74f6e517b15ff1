using TMPro;
using UnityEngine;

public class LevelInformations : MonoBehaviour
{
    [Header(" // --- TEXTS REFERENCES --- // ")]
    [SerializeField] private TextMeshProUGUI m_levelNameTxt; // Référence de texte du nom du lvl.
    [SerializeField] private TextMeshProUGUI m_playerNamesText; // Référence de texte du nom du joueur.
    [SerializeField] private TextMeshProUGUI m_playerTimesText; // Référence de texte du temps du joueur.

    [Header(" // --- DATAS INFOS --- // ")]
    [SerializeField] private string m_levelName; // Variable du nom du niveau.
    [SerializeField] private string m_playerNames; // Variable du nom de joueur à mettre pour le meilleur temps du niveau.
    [SerializeField] private string m_playerTimes; // Variable des temps du joueur sur la map qui va être affiché.

    /// <summary>
    /// The serialized strings are copied once. Changing the fields later does not update the texts,
    /// and all three text references must be assigned.
    /// </summary>
    private void Awake()
    {
        m_playerNamesText.text = m_playerNames; // Insertion du text dans le texte concerné du joueur.
        m_playerTimesText.text = m_playerTimes; // Insertion du text dans le texte concerné des temps du joueur.
        m_levelNameTxt.text = m_levelName; // Insertion du text dans le texte concerné du nom du niveau.
    }
}
