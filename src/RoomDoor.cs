using UnityEngine;
using UnityEngine.SceneManagement;

// Script placé sur chaque RoomDoor
public class RoomDoor : MonoBehaviour
{
    [SerializeField] private string m_lvlName; // Le nom du niveau vers lequel nous sommes en train de renvoyé le joueur en appuyant sur la porte.

    private void OnTriggerEnter(Collider other)
    {
        // Any collider entering loads the scene. The name must match a scene in the build.
        SceneManager.LoadSceneAsync(m_lvlName);
    }
}
