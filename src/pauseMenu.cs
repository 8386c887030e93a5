/*
 * Button handlers that load the scene named restart or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class pauseMenu : MonoBehaviour
{
    public void restart()
    {
        SceneManager.LoadScene("restart");
    }

    public void exitGame()
    {
        Application.Quit();
    }
}
