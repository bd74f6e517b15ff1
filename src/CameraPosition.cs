using UnityEngine;

public class CameraPosition : MonoBehaviour
{
    [SerializeField] private float m_offSetY = 1f;

    [SerializeField] private Transform m_playerBody;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Follows the body in world space at a fixed height offset; rotation is left to
        // CameraController.
        this.gameObject.transform.position = new Vector3(0f, m_offSetY, 0f) + m_playerBody.position;
    }

}
