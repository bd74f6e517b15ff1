/*
 * Raises the global player-death event when a collider on a masked layer that carries a
 * PlayerStateManager enters this trigger.
 */
using UnityEngine;

public class DeadZoneScript : MonoBehaviour
{
    [SerializeField] private LayerMask targetMask;
    private void OnTriggerEnter(Collider other)
    {
        // Matches when targetMask holds the collider's layer.
        if (((1 << other.gameObject.layer) & targetMask.value) != 0)
        {
            if (other.TryGetComponent(out PlayerStateManager playerManager))
            {
                // The null-conditional skips the call when nothing subscribes to onPlayerDeath.
                GameManager.onPlayerDeath?.Invoke();
            }
        }
    }
}
