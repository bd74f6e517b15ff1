/*
 * Loads the registration scene when its public click handler runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
   public void RegisterClicked()
    {
        SceneManager.LoadScene("RegistrationScene");
        
    }
}
