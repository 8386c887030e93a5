/*
 * Loads the scene named Pathfinding as soon as this object wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadScene : MonoBehaviour
{
    private void Awake()
    {
        SceneManager.LoadScene("Pathfinding");
    }
}
