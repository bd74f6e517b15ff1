using UnityEngine;

/// <summary>
/// Active while the player runs along a wall. Gravity is switched off on entry and restored in
/// ExitState. Each Update re-casts for walls and hands over to ExitWallRun when neither side hits.
/// </summary>
public class PlayerWallRunningState : PlayerBaseState
{
    #region private variables
    private PlayerStateManager m_player;
    private UnityEngine.InputSystem.InputActionMap m_inputPlayer;
    private float m_dirWallrun = 1; /// direction de la force appliquée pendant le wallrun
    private float _sensX = 0;
    private float _sensY = 0;
    public Vector3 m_lastSpeed = Vector3.zero;
    private bool m_wallRight;
    private bool m_wallLeft;
    private RaycastHit m_rightWallHit;
    private RaycastHit m_leftWallHit;
    public Vector3 m_wallNormal;


    private Vector3 m_lastWallRunDirection;

    private float m_zRotSpeed = 10f;
    private float m_yRot; // variable utilisé en interne pour la rotation de la caméra
    private float m_xRot; // variable utilisé en interne pour la rotation de la caméra
    private Quaternion m_lastCameraHandlerRotation;
    private Quaternion m_startCameraRotation;
    private bool m_reverseWallRun = false; // comportement reverse wallrun

    private float m_baseRotZ; // la rotation de la caméra sur l'axe Z entrée dans le State dans le EnterState puis sauvegarder dans sa propre variable

    #endregion

    public override void Awake(PlayerStateManager playerManager)
    {
        m_player = playerManager;
    }

    public override void EnterState(PlayerStateManager playerManager)
    {
        playerManager.m_playerRigidbody.velocity = Vector3.zero; // on reset tous les mouvements que le joueur avait au moment de faire le walkRun pour eviter de garder la force du sprint dans le wall run
        playerManager.m_playerRigidbody.useGravity = false; // pour etre sur que la gravité ne soit pas appliqué / si pour certaine map on veux que le joueur ai un peu de gravité au moment du wall run , commenter cette ligne et appliquer une valeur de force a l'axe y

        m_lastCameraHandlerRotation = playerManager.m_playerCameraHandler.transform.rotation ; // sauvegarde de la rotation de la caméra au moment d'entré dans le state
        m_startCameraRotation = playerManager.m_playerCameraHandler.transform.rotation ; // sauvegarde de la rotation de la caméra au moment d'entré dans le state

        _sensX = playerManager.m_sensX; // sauvegarde de la sensibilité X de la caméra dans une variable local au wall run state
        _sensY = playerManager.m_sensY; // sauvegarde de la sensibilité y de la caméra dans une variable local au wall run state

        m_baseRotZ = playerManager.m_playerCameraHandler.transform.rotation.eulerAngles.z; // prise de l'axe Z de la caméra au moment d'entré dans le wall run dans une variable local
        // Example: an entry roll of 350 becomes -10, so the Lerp toward -25 turns 15 degrees
        // instead of sweeping through 375.
        if (m_baseRotZ > 181f)
        {
            m_baseRotZ -= 360f; // parceque l'axe z va de 0 a 360 , le Quaternino.euler peux pas gerer des valeurs plus grande que 180 , pour ca on retire 360 a la variable pour pouvoir utiliser sa par a la suite
        }

        m_zRotSpeed = playerManager.m_lerpCameraSpeed; // la vitesse de transition en rotation que la caméra aura en ballotant au moment de wall run // variable placée dans le script player, controle de la barre d'inpétuosité

        if (Input.GetKey(KeyCode.S)) { m_reverseWallRun = true; } // s + space key = when the player jump the first time, he will have the opposite direcion when he hit the wall. have to switch input manager when using the controller // comportement reverse wallRun

        /// ---- Reset camera
        m_xRot = 0f;
        m_yRot = 0f;

        /// ---- La direction du wallrun
        m_dirWallrun = playerManager.m_reverseWallRun ? -playerManager.m_reverseWallRunSpeed : 1f; // comportement reverse wallrun

        // Re-arms the scroll-wheel jump, which the scroll path clears and only a new entry
        // restores.
        m_canJump = true;
        playerManager.m_lastCreepJumped = null;
    }

    public override void ExitState(PlayerStateManager playerManager)
    {
        // Every way out of the state has to pass here, since EnterState turned gravity off.
        playerManager.m_playerRigidbody.useGravity = true;
        m_reverseWallRun = false;
    }

    public override void OnCollisionEnter(PlayerStateManager playerManager, Collision other)
    {
    }

    public override void OnCollisionExit(PlayerStateManager playerManager, Collision other)
    {
    }

    public override void OnTriggerEnter(PlayerStateManager playerManager, Collider other)
    {
    }

    public override void OnTriggerExit(PlayerStateManager playerManager, Collider other)
    {
    }

    public override void Start(PlayerStateManager playerManager)
    {
    }

    public override void Update(PlayerStateManager playerManager)
    {
        var playerTransform = playerManager.transform;
        // Must come first: the wall flags and hit normals used below are filled by this frame's
        // raycasts.
        CheckWalls(playerTransform); // on catch les information des murs du gauche et a droite du joueur dans les variables locales du state
        if (playerManager.m_playerCurrentState != this) { return; } // the wall has ended: ExitWallRun handed over

        // Crossing the wall normal with up gives a horizontal vector along the wall. When both
        // sides hit, the right wall wins. The sign depends on the side, so the check below keeps
        // whichever of the two directions lies closer to orientation.forward.
        var wallRunDirection = Vector3.Cross(m_wallRight ? m_rightWallHit.normal : m_leftWallHit.normal, playerTransform.up); // on fait un cross entre la direction du mur droit/gauche et la direction de l'axe y du joueur de qui donne la direction du wall run

        // check si la direction du wallrun ne va pas dans une direction opposé a l'autre // sa permet de garder une constance de direction du wall run
        if ((playerManager.m_orientation.forward - wallRunDirection).magnitude > (playerManager.m_orientation.forward - -wallRunDirection).magnitude)
            wallRunDirection = -wallRunDirection;

        // The jump vectors and the next frame's ExitWallRun reuse it.
        m_lastWallRunDirection = wallRunDirection;

        // Velocity is overwritten every frame, so with gravity off the player keeps the same
        // height. On a reverse run m_dirWallrun is negative and the player moves backwards, scaled
        // by m_reverseWallRunSpeed.
        playerManager.m_playerRigidbody.velocity = m_dirWallrun * wallRunDirection * playerManager.m_wallRunSpeed;

        // Roll target for the camera: +25 degrees against a right wall, -25 against a left one.
        float baseRotZ = m_wallRight ? 25 : -25; // the max axis y rotation the will make the cam turn once he hit a wall
        // The factor is speed times deltaTime. Example: speed 10 at 60 fps closes about a sixth of
        // the remaining gap each frame. Lerp clamps, so a factor above 1 snaps straight to the
        // target.
        m_baseRotZ = Mathf.Lerp(m_baseRotZ, baseRotZ, m_zRotSpeed * Time.deltaTime); // transition a partir de la valeur de l'axe Z de la caméra (entré dans le wallrun) jusqu'a la valeur maximum

        Quaternion lookRotation = Quaternion.LookRotation(wallRunDirection); // on crée un Quaternion a partir de la direction du wallrun
        lookRotation.eulerAngles = new Vector3(lookRotation.eulerAngles.x, lookRotation.eulerAngles.y, m_baseRotZ); // on lui instancie la valeur l'axe Z en eulerAngles

        // On recup les rotation liez a la souris
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * _sensX;
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * _sensY;

        // Mouse offsets start from zero on entry and are clamped to ±30, so the look stays within
        // 30 degrees of the base rotation.
        m_yRot += mouseX;
        m_xRot -= mouseY;

        // Clamp from -30° to 30° on rotation wallrun Axis+Y
        m_xRot = Mathf.Clamp(m_xRot, -30f, 30f);
        m_yRot = Mathf.Clamp(m_yRot, -30f, 30f);

        // The base angles are read before m_startCameraRotation eases toward the run direction
        // below, so the camera follows that easing one frame late.
        float cameraXrot = m_startCameraRotation.eulerAngles.x + m_xRot;
        float cameraYrot = m_startCameraRotation.eulerAngles.y + m_yRot;

        // The base rotation turns toward the run direction, and the mouse offset is applied on top
        // of it.
        m_startCameraRotation = Quaternion.Lerp(m_startCameraRotation, Quaternion.LookRotation(wallRunDirection), playerManager.m_lerpChangeWallCameraSpeed * Time.deltaTime);
        m_player.m_playerCameraHandler.transform.rotation = Quaternion.Euler(cameraXrot, cameraYrot, m_baseRotZ);

        // jump mur et handeling de la direction en fonction de quel mur est en contacte
        if (Input.GetKeyDown(KeyCode.Space) && m_canJump)
        {
            // --------- comportement wall run double jump
            var WallPush = m_wallRight ? -1 : 1; // la force de push du mur, negative si c'est le mur de droite
            // Space does not clear m_canJump, so it works as long as a wall is detected. Only the
            // scroll path below uses up the flag.
            var reverseWallRun = playerManager.m_reverseWallRun ? 1.2f : 1; // normal wall run = 1 (ici il fait passé la valeur normal par la derniere normal du wallRun) // reverse wall run = 1.2f
            // Example: against a right wall, with the wall, forward and up multipliers at 5, 3 and
            // 4, the jump is -5 along right, plus 3 along the run direction (3.6 on a reverse run,
            // then negated by m_dirWallrun), plus 4 up.
            var wallJumpDirection = (playerManager.transform.right * m_player.m_wallNormalMultiplier * WallPush) // force horizontal du mur
                                  + ((m_lastWallRunDirection * m_player.m_forwardForceMultiplier) * m_dirWallrun * reverseWallRun) // force horizontal du forward(dernier normal du wallrun)
                                  + (playerTransform.up * m_player.m_upForceMultiplier); // le vecteur direction du wall jump | (en faite c'est le vecteur qui permet de donner la direction du wall run du joueur + force)

            playerManager.JumpFromWall(wallJumpDirection);
        }
        // Any non-zero scroll counts as a jump, and it fires only once per wall run.
        if (Input.mouseScrollDelta != Vector2.zero && m_canJump)
        {
            m_canJump = false;

            var WallPush = m_wallRight ? -1 : 1; // la force de push du mur, negative si c'est le mur de droite
            var reverseWallRun = playerManager.m_reverseWallRun ? 1.2f : 1; // normal wall run = 1 (ici il fait passé la valeur normal par la derniere normal du wallRun) // reverse wall run = 1.2f
            var wallJumpDirection = (playerManager.transform.right * m_player.m_wallNormalMultiplier * WallPush) // force horizontal du mur
                                  + ((m_lastWallRunDirection * m_player.m_forwardForceMultiplier) * m_dirWallrun * reverseWallRun) // force horizontal du forward(dernier normal du wallrun)
                                  + (playerTransform.up * m_player.m_upForceMultiplier); // le vecteur direction du wall jump | (en faite c'est le vecteur qui permet de donner la direction du wall run du joueur + force)

            playerManager.JumpFromWall(wallJumpDirection);
        }
    }

    public override void FixedUpdate(PlayerStateManager playerManager)
    {
    }

    /// <summary>
    /// former first wallCheck, test the raycast around the player on tow wall side, enter in the method "ExitWallRun" if no wall is detected on the raycast
    /// </summary>
    /// <param name="playerTransform"></param>
    private void CheckWalls(Transform playerTransform)
    {
        // The rays start m_yOffSetRaycast above the player's pivot and reach m_wallCheckDistance
        // on each side, hitting only m_wallLayerMask.
        var rayOrigin = playerTransform.position + Vector3.up * m_player.m_yOffSetRaycast;

        // visualisation du raycast droit et gauche
        Debug.DrawRay(rayOrigin, playerTransform.right * m_player.m_wallCheckDistance, Color.blue);
        Debug.DrawRay(rayOrigin, -playerTransform.right * m_player.m_wallCheckDistance, Color.green);

        // raycast left and right for creep detection
        m_wallLeft = Physics.Raycast(rayOrigin, -playerTransform.right, out m_leftWallHit, m_player.m_wallCheckDistance, m_player.m_wallLayerMask);
        m_wallRight = Physics.Raycast(rayOrigin, playerTransform.right, out m_rightWallHit, m_player.m_wallCheckDistance, m_player.m_wallLayerMask);


        // a deuxieme check wall au cas ou sa touche pas ou sa touche a l'envers
        var halfRayOrigin = playerTransform.position + Vector3.up * m_player.m_yOffSetRaycast / 2;

        // raycast left and right for creep detection
        m_wallLeft = m_wallLeft || Physics.Raycast(halfRayOrigin, -playerTransform.right, out m_leftWallHit, m_player.m_wallCheckDistance, m_player.m_wallLayerMask);
        m_wallRight = m_wallRight || Physics.Raycast(halfRayOrigin, playerTransform.right, out m_rightWallHit, m_player.m_wallCheckDistance, m_player.m_wallLayerMask);


        // if no wall is detected
        if (!m_wallLeft && !m_wallRight)
        {
            // m_lastWallRunDirection still holds the previous frame's direction here, because Update
            // sets it only after CheckWalls returns. Example: a unit direction is handed over as a
            // vector of length 10, negated on a reverse run.
            m_player.ExitWallRun(m_dirWallrun * m_lastWallRunDirection * 10, 1);
            return;
        }

    }

    [System.Obsolete] private void CameraRotation()
    {

        //rotations
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.fixedDeltaTime * _sensX;
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.fixedDeltaTime * _sensY;

        m_yRot += mouseX;
        m_xRot -= mouseY;

        // Clamp from -30° to 30° on rotation wallrun Axis+Y
        m_xRot = Mathf.Clamp(m_xRot, -30f, 30f);
        m_yRot = Mathf.Clamp(m_yRot, -30f, 30f);


        var cameraXrot = Mathf.Clamp(m_xRot + m_lastCameraHandlerRotation.eulerAngles.x, m_lastCameraHandlerRotation.eulerAngles.x - 30f, m_lastCameraHandlerRotation.eulerAngles.x + 30f); ;
        var cameraYrot = Mathf.Clamp(m_yRot + m_lastCameraHandlerRotation.eulerAngles.y, m_lastCameraHandlerRotation.eulerAngles.y - 30f, m_lastCameraHandlerRotation.eulerAngles.y + 30f); ;

        m_player.m_playerCameraHandler.transform.rotation = Quaternion.Euler(cameraXrot, cameraYrot, m_baseRotZ);
    }

    private void Rotations(Vector3 wallForward)
    {
        m_player.transform.rotation = Quaternion.LookRotation(wallForward);
        m_player.m_orientation.transform.rotation = Quaternion.LookRotation(wallForward);
        m_player.m_playerRigidbody.velocity = wallForward * m_player.m_wallRunSpeed; // on applique la vitesse wallrun et on l'oriente en fonction du forward calculé
    }

    /// <summary>
    /// Set true by EnterState and cleared by the scroll-wheel jump.
    /// </summary>
    private bool m_canJump = true;
}
