/*
 * Publishes the most recently awakened instance and its text component through a static field.
 */
using TMPro;
using UnityEngine;

public class SpeedTextUi : MonoBehaviour
{
    public static SpeedTextUi instance;

    public TextMeshProUGUI m_text;

    private void Awake()
    {
        instance = this;
        m_text = GetComponent<TextMeshProUGUI>();
    }
}
