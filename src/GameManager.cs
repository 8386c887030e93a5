/*
 * Runs the round: a timer counts toward victory while gameIsRunning is true, and GameOver ends it
 * early. Both endings clear gameIsRunning, play a clip on this object's AudioSource and load a
 * result scene after a delay, so only the first ending takes effect. Static members reach the
 * instance set in Awake, letting other scripts end the game or broadcast distractions without a
 * reference. Escape toggles a pause menu by freezing the time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class GameManager : MonoBehaviour
{
    public float timeUntilVictory = 600;

    public float timeSinceGameStart = 0;

    [SerializeField]
    private Canvas canvas;
    private bool menuActive = false;

    /// <summary>
    /// Static, so the chosen index survives the scene load that follows.
    /// </summary>
    public static int gameOverScreen;

    public AudioClip victorySound;
    public AudioClip failureSound;

    /// <summary>
    /// Set in Awake; the static methods need a GameManager to have woken first.
    /// </summary>
    public static GameManager instance;
    public static bool gameIsRunning;
    void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        timeSinceGameStart = 0; 
        gameIsRunning = true;
        // A restart from the pause menu comes in with time still stopped.
        Time.timeScale = 1f;
    }

    void Update()
    {
        if (gameIsRunning)
        {
            instance.timeSinceGameStart += Time.deltaTime;

            if (instance.timeSinceGameStart >= timeUntilVictory)
            {
                // Cleared first so this block runs once per round; every owner is then stopped
                // with Die.
                gameIsRunning = false;
                foreach(FlatOwner fo in FindObjectsOfType<FlatOwner>())
                {
                    fo.Die();
                }
                instance.DelayThenWin();

            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            toggleMenu();
        }
    }

    public static void GameOver(int gameOverScreenIndex)
    {
        // Calls after either ending are ignored.
        if (gameIsRunning)
        {
            gameIsRunning = false;
            gameOverScreen = gameOverScreenIndex;
            Debug.Log("Index: " + gameOverScreen);

            instance.DelayThenGameOver();
        }
    }

    private void DelayThenGameOver()
    {
        AudioSource audioSource = instance.GetComponent<AudioSource>();
        audioSource.clip = instance.failureSound;
        audioSource.Play();
        Debug.Log("Game Over");
        StartCoroutine("DelayedGameOver");
    }

    private void DelayThenWin()
    {
        Debug.Log("Delay then win");
        StartCoroutine("DelayedVictory");
        AudioSource audioSource = instance.GetComponent<AudioSource>();
        audioSource.clip = instance.victorySound;
        audioSource.Play();
        Debug.Log("Victory");
    }

    IEnumerator DelayedVictory()
    {
        // WaitForSeconds uses scaled time, so opening the pause menu during this delay holds back
        // the scene change.
        yield return new WaitForSeconds(6);
        SceneManager.LoadScene("WinningScene");
    }

    IEnumerator DelayedGameOver()
    {
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene("GameOver");
    }

    public static void Distraction(InteractionObject interactionObject, Vector3 playerPosition)
    {

        foreach (FlatOwner fo in FindObjectsOfType<FlatOwner>())
        {
            // Every owner is sent to the player's position with a cleanup time of 0, playing the
            // object's animation on arrival.
            fo.TriggerNoise(interactionObject.icon, playerPosition, 0f, interactionObject.animationToPlay);
        }
    }

    private void toggleMenu()
    {
        if (menuActive)
        {
            closeMenu();
            menuActive = false;
        }
        else
        {
            openMenu();
            menuActive = true;
        }
    }

    private void closeMenu()
    {
        canvas.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }

    private void openMenu()
    {
        canvas.gameObject.SetActive(true);
        // A time scale of 0 makes Time.deltaTime 0, stopping the victory clock and all owner
        // timers.
        Time.timeScale = 0f;
    }
}
