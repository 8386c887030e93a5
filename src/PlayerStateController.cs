/*
 * Runs the player's four needs and activity state machine each frame while the game is running.
 * Update raises smell, hunger, toilet and sleep over time and lowers whichever one the current
 * activity serves. It clamps them to 0–100 and ends the game when hunger or sleep reaches 100.
 * DoAction makes the player Incapitated, and its coroutine switches to the object's activity state
 * after a per-type delay. ReturnToNormalOncePossible only sets a flag; Update starts the return
 * coroutine once the player is no longer Incapitated, and GoToNormal resets the state and raises
 * ReturnedToNormal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerStateController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; it multiplies every need rate, so at 0.25 hunger
    /// rises 4 × 0.25 = 1 point per second.
    /// </summary>
    public static float gameSpeed = 0.25f;
    public GameObject stinkCloud;
    public UnityEvent ReturnedToNormal;

    public PlayerState currentState;
    public Animator animator;
    private AudioSource audioSource;

    //Needs
    public float smell;
    public float hunger;
    public float toilet;
    public float sleep;

    //Needs incerease
    const float SMELL_INCREASE_SPEED = 2;
    const float HUNGER_INCREASE_SPEED = 4;
    const float TOILET_INCREASE_SPEED = 3;
    const float SLEEP_INCREASE_SPEED = 3;
    /// <summary>
    /// Applied while an activity reduces its need; eating lowers hunger by 4 × 0.25 × 10 = 10
    /// points per second against the normal rise of 1.
    /// </summary>
    const float REDUCTION_FACTOR = 10;
    /// <summary>
    /// Showering uses its own larger factor: smell falls 2 × 30 × 0.25 = 15 points per second
    /// against a rise of 0.5.
    /// </summary>
    const float REDUCTION_FACTOR_SHOWER = 30;

    const float MIN_SMELL_TO_BE_NOTICEABLE = 33;

    //Action time
    const float HIDING_COOLDOWN_TIME = 0.5f;
    const float SHOWERING_COOLDOWN_TIME = 0.5f;
    const float EATING_COOLDOWN_TIME = 0.5f;
    const float TOILET_COOLDOWN_TIME = 0.5f;
    const float SLEEPING_COOLDOWN_TIME = 1f;
    const float DISTRACTION_COOLDOWN_TIME = 1f;
    /// <summary>
    /// Set by ReturnToNormalOncePossible and cleared when Update starts the return coroutine; it
    /// stays set while the player is Incapitated, so the request is retried every frame.
    /// </summary>
    bool WantsToReturnToNormal;

    void Awake(){
        currentState = PlayerState.Normal;
        ReturnedToNormal = new UnityEvent();
    }
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.gameIsRunning){
            float timeFactor = Time.deltaTime;
            // Needs are updated before the accident and death checks, so both see this frame's
            // clamped values.
            HandleNeeds(timeFactor);
            CheckForBowelAccident();
            if (!CheckForDeath()){
                if (WantsToReturnToNormal && currentState != PlayerState.Incapitated){
                    WantsToReturnToNormal = false;
                    StartCoroutine("GoToNormalAfterDelay");
                }
            }
        }
    }

    void HandleNeeds(float timeFactor){
        //Hunger
        if (currentState == PlayerState.Eating){
            hunger -= timeFactor * HUNGER_INCREASE_SPEED * gameSpeed * REDUCTION_FACTOR;
        } else {
            hunger += timeFactor * HUNGER_INCREASE_SPEED * gameSpeed;
        }
        //Smell
        if (currentState == PlayerState.Showering){
            smell -= timeFactor * SMELL_INCREASE_SPEED * REDUCTION_FACTOR_SHOWER * gameSpeed;
        } else{
            smell += timeFactor * SMELL_INCREASE_SPEED * gameSpeed;
        }
        //Sleep
        if (currentState == PlayerState.Sleeping){
            sleep -= timeFactor * SLEEP_INCREASE_SPEED * gameSpeed * REDUCTION_FACTOR;

        } else{
            sleep += timeFactor * SLEEP_INCREASE_SPEED * gameSpeed;
        }

        //WC
        if (currentState == PlayerState.Pooping){
            toilet -= timeFactor * TOILET_INCREASE_SPEED * gameSpeed * REDUCTION_FACTOR;
        } else
        {
            toilet += timeFactor * TOILET_INCREASE_SPEED * gameSpeed;
        }

        // Clamping to exactly 100 is what lets CheckForDeath test hunger and sleep with equality.
        smell = Mathf.Max(0, Mathf.Min(100, smell));
        toilet = Mathf.Max(0, Mathf.Min(100, toilet));
        hunger = Mathf.Max(0, Mathf.Min(100, hunger));
        sleep = Mathf.Max(0, Mathf.Min(100, sleep));
    }

    void CheckForBowelAccident(){
        // A full toilet need empties itself and sets smell to its maximum rather than ending the
        // game.
        if (toilet >= 100){
            smell = 100;
            toilet = 0;
        }
    }

    bool CheckForDeath(){
        // Hunger is checked first, so if both needs reach 100 on the same frame the game ends with
        // code 1.
        if (hunger == 100){
            GameManager.GameOver(1);
            return true;
        }
        if (sleep == 100){
            GameManager.GameOver(2);
            return true;
        }
        return false;
    }

    public void DoAction(InteractionObject interactionObject)
    {
        // Set at once so CanAct is false and a return request waits while the coroutine plays the
        // animation delay.
        currentState = PlayerState.Incapitated;
        StartCoroutine("DoActionAfterDelay", interactionObject);
    }

    IEnumerator DoActionAfterDelay(InteractionObject interactionObject){
        //Start animation
        var type = interactionObject.type;
        var animationTrigger = interactionObject.animationToPlay;
        animator.SetTrigger(animationTrigger);
        //When to change state
        switch (type) {
            case InteractionObjectType.HidingPlace:
                yield return new WaitForSeconds(HIDING_COOLDOWN_TIME);
                currentState = PlayerState.Hiding; 
                break;
            case InteractionObjectType.NeedFulfillment_Food:
                yield return new WaitForSeconds(EATING_COOLDOWN_TIME);
                currentState = PlayerState.Eating; 
                break;
            case InteractionObjectType.NeedFulfillment_Toilet:
                yield return new WaitForSeconds(TOILET_COOLDOWN_TIME);
                currentState = PlayerState.Pooping; 
                break;
            case InteractionObjectType.NeedFulfillment_Shower:
                yield return new WaitForSeconds(SHOWERING_COOLDOWN_TIME);
                currentState = PlayerState.Showering; 
                break;
            case InteractionObjectType.NeedFulfillment_Sleep:
                yield return new WaitForSeconds(SLEEPING_COOLDOWN_TIME);
                currentState = PlayerState.Sleeping; 
                break;
            case InteractionObjectType.Distraction:
                yield return new WaitForSeconds(DISTRACTION_COOLDOWN_TIME);
                // A distraction leaves no lasting state: after its delay it notifies GameManager
                // with the player's position and goes straight back to Normal.
                GameManager.Distraction(interactionObject, transform.position); 
                GoToNormal();
                break;
                // Types not listed return to Normal at once, without waiting.
                default: GoToNormal(); break;
        }
    }
 
    IEnumerator GoToNormalAfterDelay(){
        Debug.Log("Coroutine: GoToNormalAfterDelay");
        //return time
        animator.SetTrigger("ReturnToNormal");
        // Each activity state becomes Incapitated for its cooldown, so no new action can start
        // while the return animation plays; a Normal state matches no case and resets immediately.
        switch (currentState) {
            case PlayerState.Hiding:
                currentState = PlayerState.Incapitated;
                yield return new WaitForSeconds(HIDING_COOLDOWN_TIME);
                break;
            case PlayerState.Eating:
                currentState = PlayerState.Incapitated;
                yield return new WaitForSeconds(EATING_COOLDOWN_TIME);
                break;
            case PlayerState.Pooping:
                currentState = PlayerState.Incapitated;
                yield return new WaitForSeconds(TOILET_COOLDOWN_TIME);
                break;
            case PlayerState.Showering:
                currentState = PlayerState.Incapitated;
                yield return new WaitForSeconds(SHOWERING_COOLDOWN_TIME);
                break;
            case PlayerState.Sleeping:
                currentState = PlayerState.Incapitated;
                yield return new WaitForSeconds(SLEEPING_COOLDOWN_TIME);
                break;
            //Cant abort while incapitated
        }
        GoToNormal();
    }

    private void GoToNormal(){
        // Stopping both named coroutines keeps a pending DoActionAfterDelay from overwriting the
        // Normal state once its delay ends.
        StopCoroutine("GoToNormalAfterDelay");
        StopCoroutine("DoActionAfterDelay");
        WantsToReturnToNormal = false;
        currentState = PlayerState.Normal;
        // Listeners are notified after the state is already Normal, so CanAct returns true inside
        // their handlers.
        ReturnedToNormal.Invoke();
    }

    public void ReturnToNormalOncePossible(){
        Debug.Log("ReturnToNormalOncePossible");
        WantsToReturnToNormal = true;
    }

    //Getter
    public float getSmellRadius(){
        // Example: smell 77 gives reduced 44 and scaled 2, so the cloud is scaled to 16; a full
        // smell of 100 gives about 3.05.
        float reduced = Mathf.Max(smell - MIN_SMELL_TO_BE_NOTICEABLE, 0);
        float scaled = reduced / 22;
        // Reading the radius also updates the cloud, hiding it whenever smell is at or below 33.
        stinkCloud.SetActive(scaled > 0);
        stinkCloud.transform.localScale = new Vector3(scaled * 8, scaled * 8, scaled * 8);
        return scaled;
    }

    public bool CanAct(){
        return currentState == PlayerState.Normal;
    }
}
