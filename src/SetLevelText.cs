using UnityEngine;
using TMPro;

public class SetLevelText : MonoBehaviour
{
    TextMeshProUGUI m_TextMeshProUGUI;
    public int m_levelID;
    // Start is called before the first frame update
    void Start()
    {
        m_TextMeshProUGUI = gameObject.GetComponent<TextMeshProUGUI>();
        // GameManager.Instance must exist by Start. Example: id 3 shows the level type followed by
        // "_3".
        m_TextMeshProUGUI.text = GameManager.Instance.m_levelType + "_" + m_levelID;
    }


}
