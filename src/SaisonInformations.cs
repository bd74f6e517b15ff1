using TMPro;
using UnityEngine;

public class SaisonInformations : MonoBehaviour
{
    [SerializeField] private string m_saisonName = "Season_X";
    [SerializeField] private TextMeshProUGUI m_saisonNameTxt; // Référence de texte du nom de la saison.

    private void Awake()
    {
        // Set only once, in Awake.
        m_saisonNameTxt.text = m_saisonName; // Insertion du text dans le texte concerné du nom de la saison.
    }
}
