/*
 * IsFirstPlayer points the best ghost at this object's own recording list, sharing the same list
 * object, and returns m_canTakePosition.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerFantom : MonoBehaviour
{
    private List<Vector3> m_fantomRecordingPositions = new List<Vector3>();
    private PlayerPositions m_bestFantomInLevel;
    private bool m_canTakePosition = true;

    public bool IsFirstPlayer()
    {
        m_bestFantomInLevel.l_positions = m_fantomRecordingPositions;
        return m_canTakePosition;
    }
}
