/*
 * On Awake, clones a template ten times under a container and stacks the copies downward, one
 * m_templateHeight apart.
 */
using UnityEngine;

public class HighscoreTable : MonoBehaviour
{
    public Transform m_entryContainer;
    public Transform m_entryTemplate;
    public Transform m_posText;
    public Transform m_nameText;
    public Transform m_scoreText;
    public float m_templateHeight = 20f;

    private void Awake()
    {
        // Hiding the template keeps only the copies visible.
        m_entryTemplate.gameObject.SetActive(false); 

        for (int i = 0; i < 10; i++)
        {
            Transform entryTransform = Instantiate(m_entryTemplate, m_entryContainer);
            RectTransform entryRectTransform = entryTransform.GetComponent<RectTransform>();
            // Example: with the default height 20, the row for i = 3 sits at y = -60.
            entryRectTransform.anchoredPosition = new Vector2(0, -m_templateHeight * i);
            entryTransform.gameObject.SetActive(true);
        }
    }
}
