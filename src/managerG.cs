/*
 * Loads the scene named in NextSceneName as soon as any key is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class managerG : MonoBehaviour
{
    public string NextSceneName;

    void Update()
    {
        if (Input.anyKeyDown)
        {
            SceneManager.LoadScene(NextSceneName);
        }
    }
}
