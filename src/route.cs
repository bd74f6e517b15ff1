/*
 * Draws in the editor a cubic Bézier from the four control points as 21 spheres, at t = 0, 0.05 …
 * 1. It also draws the handle lines from point 0 to 1 and from point 2 to 3, which show the
 * tangents at the two ends.
 */
using UnityEngine;

public class route : MonoBehaviour
{
    [SerializeField] private Transform[] controlpoints;

    private Vector3 gizmosPositions;

    private void OnDrawGizmos()
    {
        for (int i = 0; i <= 20; i++)
        {
            float t = i * 0.05f;
            gizmosPositions = Mathf.Pow(1 - t, 3) * controlpoints[0].position +
                              3 * Mathf.Pow(1 - t, 2) * t * controlpoints[1].position +
                              3 * (1 - t) * Mathf.Pow(t, 2) * controlpoints[2].position +
                              Mathf.Pow(t, 3) * controlpoints[3].position;

            Gizmos.DrawSphere(gizmosPositions, 0.25f);
        }

        Gizmos.DrawLine(controlpoints[0].position, controlpoints[1].position);
        Gizmos.DrawLine(controlpoints[2].position, controlpoints[3].position);
    }
}
