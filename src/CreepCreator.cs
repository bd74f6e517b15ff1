/*
 * Builds a chain of links at Awake: starting from m_firstCreep, it spawns copies of m_creepPrefab,
 * each parented to and joint-connected to the link before it. It stores the rigidbody, position
 * and rotation of the spawned links as they are made. On each timer reset from PlayerStateManager
 * it puts those links back in their stored poses with zero velocity. Spawned links that carry a
 * CreepTrigger are given this creator as their parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreepCreator : MonoBehaviour
{
    [SerializeField] private float m_numberOfCreep;
    [SerializeField] private float m_distanceUnder = 2f;
    [SerializeField] private GameObject m_firstCreep; // first
    [SerializeField] private GameObject m_creepPrefab; // creep

    [SerializeField]
    private List<GameObject> l_creeps = new List<GameObject>(); // stockage des creep
    private List<Rigidbody> l_rbCreeps = new List<Rigidbody>();
    private List<Quaternion> l_rotCreeps = new List<Quaternion>();
    private List<Vector3> l_posCreeps = new List<Vector3>();
    private GameObject m_lastCreep;

    private void Awake()
    {
        // With a count of 1 or less nothing is spawned and the lists stay empty, so a reset does
        // nothing; the count is a float, so 4 gives i = 0..2, three spawned links.
        if (m_numberOfCreep <= 1)
        {
            return;
        }

        for (int i = 0; i < m_numberOfCreep - 1; i++)
        {
            GameObject newChildObj;

            // Parenting each copy to the previous one nests the whole chain under m_firstCreep.
            if (m_lastCreep) newChildObj = Instantiate(m_creepPrefab, m_lastCreep.transform);
            else newChildObj = Instantiate(m_creepPrefab, m_firstCreep.transform);

            l_creeps.Add(newChildObj);

            if (newChildObj.TryGetComponent<ConfigurableJoint>(out ConfigurableJoint joint))
            {
                // Each link's pose is stored when the next link joins it, and the last one's after the
                // loop. The first link is never stored, so a reset does not move it.
                if (m_lastCreep != null)
                {
                    Rigidbody rb = m_lastCreep.GetComponent<Rigidbody>();
                    l_rbCreeps.Add(rb);
                    l_rotCreeps.Add(rb.transform.rotation);
                    l_posCreeps.Add(rb.transform.position);
                    joint.connectedBody = m_lastCreep.GetComponent<Rigidbody>();
                }
                else
                {
                    joint.connectedBody = m_firstCreep.GetComponent<Rigidbody>();
                }
            }

            if (newChildObj.TryGetComponent<CreepTrigger>(out CreepTrigger creepTrigger))
            {
                creepTrigger.m_parent = this;
            }

            m_lastCreep = newChildObj;
        }

        // Reached only after the loop ran at least once, so m_lastCreep is set here.
        Rigidbody lastRb = m_lastCreep.GetComponent<Rigidbody>();
        l_rbCreeps.Add(lastRb);
        l_rotCreeps.Add(lastRb.transform.rotation);
        l_posCreeps.Add(lastRb.transform.position);
    }

    private void OnEnable()
    {
        PlayerStateManager.onResetTimer += PlayerStateManager_OnResetTimer;
    }

    private void OnDisable()
    {
        PlayerStateManager.onResetTimer -= PlayerStateManager_OnResetTimer;
    }

    private void PlayerStateManager_OnResetTimer()
    {
        // The three lists are appended together, so index i names the same link in each.
        for (int i = 0; i < l_rbCreeps.Count; i++)
        {
            // FreezeAll is held while pose and velocity are written and is then replaced by None,
            // so every link ends unconstrained, whatever constraints it had before.
            l_rbCreeps[i].constraints = RigidbodyConstraints.FreezeAll;

            l_rbCreeps[i].transform.position = l_posCreeps[i];
            l_rbCreeps[i].transform.rotation = l_rotCreeps[i];

            l_rbCreeps[i].velocity = Vector3.zero;

            l_rbCreeps[i].constraints = RigidbodyConstraints.None;
        }
    }
}
