using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Moves this object along cubic Bezier curves. The points come either from routes, each with four
/// child control points, or from the recorded positions in m_fantomDatas.
/// </summary>
public class BezierFollow : MonoBehaviour
{
    // Objet pour choisir ou récupérer en run le meilleur fantôme du niveau
    public PlayerPositions m_fantomDatas;

    // ----- WORKING VARIABLES WITH TRANSFORMS ------
    [Header(" // ---- WORKING WITH GAMEOBJECTS ---- // ")] [SerializeField]
    private Transform[] routes;

    [SerializeField] private RoutineType routineType;
    [SerializeField] private int routeToGo;

    // Clock of spline tracing
    [SerializeField] private float tParam = 0f;

    // Vector of trajectory's x, y and z objects in space
    [SerializeField] private Vector3 fantomPosition;

    // ----- DESIGN VARIABLES ------
    [Header(" // ---- DESIGN VARIABLES ---- // ")] [SerializeField] [Tooltip("vitesse à laquelle se déplace l'objet ")]
    private float speedModifier = 0.5f;

    // ----- BOOLEAN TO PREVENT OUT OF LOOP ------
    [Header(" // ---- DEBUG VALUES DO NOT SET ---- // ")] [SerializeField]
    private bool coroutineAllowed = true;

    // Type de trajectoire à choisir sur le GameObject
    public enum RoutineType
    {
        GameObjects,
        VectorsList
    };


    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        routeToGo = 0;
        tParam = 0f;
        coroutineAllowed = true;
    }

    // Update is called once per frame

    void Update()
    {
        // Each coroutine clears coroutineAllowed on entry and sets it again when it ends. So only
        // one runs at a time, and Update starts the next one the frame after.
        if (coroutineAllowed)
        {
            switch (routineType)
            {
                case RoutineType.GameObjects:
                    StartCoroutine(GoByTheRoute(routeToGo));
                    break;

                case RoutineType.VectorsList:
                    StartCoroutine(MoveOnBezierCurve(m_fantomDatas.l_positions));
                    break;
            }
        }
    }

    IEnumerator GoByTheRoute(int routeNumber)
    {
        coroutineAllowed = false;

        // Each route needs at least four children, and only the first four are used.
        Vector3 p0 = routes[routeNumber].GetChild(0).position;
        Vector3 p1 = routes[routeNumber].GetChild(1).position;
        Vector3 p2 = routes[routeNumber].GetChild(2).position;
        Vector3 p3 = routes[routeNumber].GetChild(3).position;

        while (tParam < 1)
        {
            // With speedModifier 0.5, one curve takes 2 seconds whatever its length.
            tParam += Time.deltaTime * speedModifier;


            // Cubic Bezier: t = 0 gives p0 and t = 1 gives p3. The last step can take t past 1 by
            // one frame's increment.
            fantomPosition = Mathf.Pow(1 - tParam, 3) * p0 + 3 * Mathf.Pow(1 - tParam, 2) * tParam * p1 +
                             3 * (1 - tParam) * Mathf.Pow(tParam, 2) * p2 + Mathf.Pow(tParam, 3) * p3;
            transform.position = fantomPosition;

            yield return new WaitForEndOfFrame();
        }

        tParam = 0f;
        routeToGo += 1;

        // Wraps to the first route, so the routes loop endlessly.
        if (routeToGo > routes.Length - 1)
        {
            routeToGo = 0;
        }

        coroutineAllowed = true;
    }

    IEnumerator MoveOnBezierCurve(List<Vector3> points)
    {
        coroutineAllowed = false;

        float t = 0.0f;
        int currentIndex = 0;

        // Consecutive curves share an end point (0–3, 3–6, …). With 8 points, two curves are drawn
        // and points 6 and 7 are left for the linear pass. With fewer than 4 points, no curve
        // runs.
        while (currentIndex < points.Count - 3)
        {
            Vector3 p0 = points[currentIndex];
            Vector3 p1 = points[currentIndex + 1];
            Vector3 p2 = points[currentIndex + 2];
            Vector3 p3 = points[currentIndex + 3];

            while (t < 1f)
            {
                t += Time.deltaTime * speedModifier;

                Vector3 fantomPosition = Mathf.Pow(1 - t, 3) * p0 + 3 * Mathf.Pow(1 - t, 2) * t * p1 +
                                         3 * (1 - t) * Mathf.Pow(t, 2) * p2 + Mathf.Pow(t, 3) * p3;
                transform.position = fantomPosition;

                yield return null;
            }

            t = 0.0f;
            currentIndex += 3; // on se déplace de 3 points à la fois pour la courbe de Bézier
        }

        // t is 0 here after the curve loop. Leftover points are joined by straight lines at the
        // same speed.
        while (currentIndex < points.Count - 1)
        {
            // Interpoler linéairement entre les derniers points de la courbe
            Vector3 fantomPosition = Vector3.Lerp(points[currentIndex], points[currentIndex + 1], t);
            transform.position = fantomPosition;

            t += Time.deltaTime * speedModifier;

            if (t >= 1f)
            {
                t = 0.0f;
                currentIndex += 1;
            }

            yield return null;
        }


        // The replay restarts from the first point on the next Update. An empty list ends at once
        // and restarts every frame.
        coroutineAllowed = true;
    }
}
