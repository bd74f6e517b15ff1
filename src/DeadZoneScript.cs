using UnityEngine;

public class DeadZoneScript : MonoBehaviour
{
    [SerializeField] private LayerMask targetMask;
    private void OnTriggerEnter(Collider other)
    {
        // This matches only when targetMask holds exactly the collider's single layer. A mask with
        // two layers never matches.
        if (1 << other.gameObject.layer == targetMask.value)
        {
            if (other.TryGetComponent(out PlayerStateManager playerManager))
            {
                GameManager.onPlayerDeath?.Invoke();
            }
        }
    }
}
