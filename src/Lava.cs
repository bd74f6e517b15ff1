/*
 * When an object on layer 3 enters this trigger and carries a PlayerStateManager, DieFromLava is
 * called on it, with debug logs along the way.
 */
using UnityEngine;

public class Lava : MonoBehaviour
{
    
    private void OnTriggerEnter(Collider other)
    {
        int triggerLayer = other.gameObject.layer;

        if (triggerLayer == 3)
        {
            Debug.Log("0");
            if (other.gameObject.TryGetComponent<PlayerStateManager>(out PlayerStateManager player))
            {
                Debug.Log("dfrrgtrgtrg");
                player.DieFromLava();
            }
        }
    }
}
