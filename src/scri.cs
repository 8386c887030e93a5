/*
 * On start, loads NextSceneName only if the SceneHandler object is active; otherwise nothing
 * happens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class scri : MonoBehaviour
{
    public GameObject SceneHandler;
    public string NextSceneName;

    void Start()
    {
        if (SceneHandler.activeSelf)
        {
            SceneManager.LoadScene(NextSceneName);
        }
    }
}
