/*
 * Turns mouse movement into camera rotation in one of two modes. Each frame Update adds the scaled
 * mouse delta to an accumulated yaw and pitch. In normal mode it rotates the grandparent camera
 * handler and the orientation transform, with yaw offset by a saved base rotation. In constrained
 * mode it rotates only this transform locally. ChangeConstraint switches modes and zeroes both
 * angles; when leaving constrained mode it also saves the orientation's rotation as the new base,
 * so the view does not snap back.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class CameraController : MonoBehaviour
{
    #region Variables
    [SerializeField][Tooltip("this is the horizontal sensitivity of the camera  ")] private float m_sensX = 1f;
    [SerializeField][Tooltip("this is the vertical sensitivity of the camera  ")] private float m_sensY = 1f;
    [SerializeField] private float m_xAngle = 30f;
    [SerializeField] private float m_yAngle = 30f;

    [SerializeField] private Transform m_orientation = null;
    [SerializeField][Tooltip("Camera handler  ")] private GameObject m_camerahandler = null;
    [SerializeField][Tooltip("Camera handler  ")] private GameObject m_camerahandlerChild = null;

    private float m_xRot = 0f;
    private float m_yRot = 0f;
    // Creep
    public bool m_isConstraint = false;

    public Quaternion m_lastCameraHandlerRotation;

    #endregion

    #region Functions
    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // These lookups overwrite any Inspector values, and they need this object to have both a
        // parent and a grandparent.
        m_camerahandler = this.transform.parent.transform.parent.gameObject;
        m_camerahandlerChild = this.transform.parent.gameObject;


    }

    // Update is called once per frame
    void Update()
    {
        #region InputCalcul

        // Raw axis values are scaled by the fixed timestep and the sensitivity, then added to the
        // running totals; moving the mouse up lowers m_xRot, which pitches the view upward.
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * m_sensX;
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * m_sensY;
        m_yRot += mouseX;
        m_xRot -= mouseY;
        #endregion

        #region Constraint

        #region Normal
        if (m_isConstraint == false)
        {
            m_xRot = Mathf.Clamp(m_xRot, -90f, 90f);

            // Yaw is relative to the saved base: with a base yaw of 90 and m_yRot of 30, the
            // handler faces 120 degrees.
            m_camerahandler.transform.rotation =
                            Quaternion.Euler(
                            m_xRot,
                            m_lastCameraHandlerRotation.eulerAngles.y + m_yRot,
                            0);
            m_orientation.rotation =
                Quaternion.Euler(
                0,
                1 * (m_lastCameraHandlerRotation.eulerAngles.y + m_yRot),
                0);
        }
        #endregion


        #region Creep 
        else
        {
            // Pitch is not clamped on this path, so it can pass 90 degrees while constrained.
            transform.localRotation =
                    Quaternion.Euler(
                        m_xRot,
                        m_yRot,
                        0);
        }

        #endregion
        #endregion

    }

    public void ChangeConstraint(bool bol)
    {
        if (bol == true)
        {
            this.m_xRot = 0f;
            this.m_yRot = 0f;

            m_isConstraint = true;
        }
        else
        {

            this.m_xRot = 0f;
            this.m_yRot = 0f;

            m_isConstraint = false;

            // Keeping the orientation's current facing as the base lets normal mode resume from it
            // while m_yRot restarts at zero.
            m_lastCameraHandlerRotation = m_orientation.transform.rotation;
            this.transform.localRotation = Quaternion.identity;
        }


    }

    #endregion
}
