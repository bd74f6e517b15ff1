/*
 * Records this object's world position into m_playersPosition once per frame until GameManager
 * raises onLevelComplete. The handler then stops the recording and calls SaveToFile when
 * IsFirstPlayer returns true. The event subscription follows the component's enabled state.
 */
using System.Collections.Generic;
using UnityEngine;


public class PositionRecorder : MonoBehaviour
{
    public List<Vector3> m_playersPosition;
    private bool m_isGameFinished = false;
    private bool m_isPlayerFirst = false;
    private void OnEnable()
    {
        GameManager.onLevelComplete += OnLevelCompleted;
    }
    private void OnDisable()
    {
        GameManager.onLevelComplete -= OnLevelCompleted;
    }

    // Start is called before the first frame update
    void Start()
    {

    }
    void OnLevelCompleted()
    {
        m_isPlayerFirst = IsFirstPlayer();
        m_isGameFinished = true;
        if (m_isPlayerFirst)
        {
            SaveToFile();
        }
    }
    bool IsFirstPlayer()
    {

        return true;
    }
    public void SaveToFile()
    {
    }
    // Update is called once per frame
    void Update()
    {
        if (!m_isGameFinished)
        {
            m_playersPosition.Add(this.transform.position);
        }
    }



}
