/*
 * Turns its own collider into a trigger. When a player on a layer in targetMask enters, it raises
 * onPlayerGetNewSpawn with the assigned spawn transform, or with the singleton scene manager's
 * start position when no spawn transform is assigned.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    [SerializeField] private LayerMask targetMask;
    [SerializeField] private Transform PlayerSpawnPoint;

    private void Start()
    {
        // Set isTrigger to True
        GetComponent<Collider>().isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (((1 << other.gameObject.layer) & targetMask.value) != 0)
        {
            if (other.TryGetComponent(out PlayerStateManager playerManager))
            {
                // In the fallback path, the event still fires, but with the level start position;
                // the early return keeps the null transform from being sent.
                if (PlayerSpawnPoint == null)
                {
                    Debug.LogWarning($"PlayerSpawn point = {PlayerSpawnPoint} tentative ailleurs");
                    if (SingletonSceneManager.Instance != null)
                    {
                        GameManager.onPlayerGetNewSpawn?.Invoke(SingletonSceneManager.Instance.m_playerStartPosition);
                        Debug.Log("Le spawn a été attribué avec succès au Start position du niveau");
                    }
                    else
                    {
                        // Neither spawn source exists, so no event is raised.
                        Debug.LogError("Impossible de Set le SpawnPoint au joueur");
                    }
                    return;
                }
                GameManager.onPlayerGetNewSpawn?.Invoke(PlayerSpawnPoint);
            }
        }
    }
}
