using System;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EndLevelTrigger : MonoBehaviour
{
    [SerializeField] private LayerMask targetMask;
    private bool m_canTrigger = true;

    private bool m_levelHasBeenCompleted;
    private bool m_canTask; 
    
    private void OnEnable()
    {
        PlayerStateManager.onResetTimer += OnResetTimer;

        m_canTask = true;
    }

    private void OnDisable()
    {
        PlayerStateManager.onResetTimer -= OnResetTimer;
    }

    /// <summary>
    /// Re-arms 2 seconds after a reset. Task.Delay counts real time, so pausing does not extend it.
    /// </summary>
    private async void OnResetTimer()
    {
        await Task.Delay(2000);
        if (!m_canTask)
        {
            return;
        }

        m_levelHasBeenCompleted = false;
        m_canTrigger = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_canTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Matches when the mask holds the collider's layer. Completion fires once and is re-armed
        // only by a timer reset.
        if (((1 << other.gameObject.layer) & targetMask) != 0 && !m_levelHasBeenCompleted && m_canTrigger )
        {
            m_levelHasBeenCompleted = true;
            m_canTrigger = false;
            GameManager.onLevelComplete?.Invoke();
        }
    }
}
