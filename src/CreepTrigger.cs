/*
 * Back-reference to the CreepCreator that spawned this link, assigned during that creator's Awake.
 */
using UnityEngine;

public class CreepTrigger : MonoBehaviour
{
    public CreepCreator m_parent;
}
