/*
 * Drives the flat owner as a state machine kept in currentActionPriority. Each Update first tests
 * sight of every player and ends the game on a sighting; otherwise the current state runs. Every
 * new goal goes through Action, which stores the target and next state and holds the owner still
 * for one second before the walk begins. On arrival the owner switches to Acting and snaps onto
 * the target's interaction pose after saving its own. When the action time runs out it is put back
 * and RandomAction picks the next target. Smell interrupts acting or wandering, and TriggerNoise
 * sends it to sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public enum FlatOwnerActionType
{
    Acting,
    MovingToRandomAction,
    FollowingStinkyPlayer,
    FollowingSound,
    StayingStillBeforeAction,
    GameOver,
}

public class FlatOwner : MonoBehaviour
{
    [SerializeField]
    private Navigation navigation;

    public PlayerStateController[] players;
    /// <summary>
    /// Rebuilt by CheckForPlayerSight at the start of every Update, so it always holds this frame's
    /// indices into players of those in view.
    /// </summary>
    private List<int> seenPlayers;

    private const float VIEWING_DISTANCE = 20f;
    /// <summary>
    /// Full cone angle in degrees; a player counts as inside when within half of it, 55 degrees, of
    /// forward.
    /// </summary>
    private float fieldOfView = 110f;

    private Vector3 currentTarget;
    private float currentActionTime = 0f;

    /// <summary>
    /// Pose saved just before snapping to an interaction transform, restored when the action ends.
    /// </summary>
    private Vector3 lastReachedTargetTransformPosition;
    private Quaternion lastReachedTargetTransformRotation;

    private string currentArrivalAnimatorTrigger;

    public Animator animator;

    public FlatOwnerActionType currentActionPriority = FlatOwnerActionType.Acting;
    /// <summary>
    /// Seconds spent in StayingStillBeforeAction before walking to a new target.
    /// </summary>
    private const float TIME_TO_WAIT_BEFORE_MOVING_TO_NEW_ACTION = 1f;
    public float timeSpentWithAction = 0f;
    public float timeSpentStayingStillBeforeAction = 0f;
    private float timeSpentWalkingToTarget = 0f;
    private FlatOwnerActionTarget[] actionTargets;
    public Sprite smellSprite;
    public SpriteRenderer actionSpriteRenderer;

    /// <summary>
    /// Optional exact pose to snap to on arrival; null leaves the owner where navigation stopped
    /// it.
    /// </summary>
    private Transform transformToGoToOnAction;

    /// <summary>
    /// State applied once the one-second pause ends.
    /// </summary>
    private FlatOwnerActionType actionToDoAfterStayingStillShortly;

    private void Start()
    {
        players = FindObjectsOfType<PlayerStateController>();
        actionTargets = FindObjectsOfType<FlatOwnerActionTarget>();
        // The owner starts in Acting with an action time of 0, so on the first frame the timer
        // expires, the owner is returned to this saved spawn pose and RandomAction picks the first
        // target.
        SetLastTargetTransformToCurrent();
    }

    private void Update()
    {
        CheckForPlayerSight();

        // Sight is checked before any other behaviour, so being seen overrides smell and noise, but
        // not the game-over state.
        if (seenPlayers.Count > 0 && currentActionPriority != FlatOwnerActionType.GameOver)
        {
            // The seen player's position becomes the target; GameManager.GameOver ignores calls
            // once the game has stopped, so only the first sighting ends the round.
            Action(FlatOwnerActionType.GameOver, null, players[seenPlayers[0]].transform.position, 3f);
            GameManager.GameOver(0);
        }
        else
        {
            switch (currentActionPriority)
            {
                case FlatOwnerActionType.Acting:

                    animator.SetFloat("Speed", 0f);
                    // Keeps the agent parked on its current spot while the action plays.
                    navigation.setDestination(transform.position);
                    timeSpentWithAction += Time.deltaTime;

                    // Time up
                    if (timeSpentWithAction > currentActionTime)
                    {
                        timeSpentWithAction = 0f;

                        Debug.Log("Finished Action = true");
                        animator.SetBool("FinishedAction", true);

                        // Restoring the saved pose comes before RandomAction, which only records
                        // the new target and pauses the owner where it was restored.
                        ReturnFromActionTransformToLastTargetTransform();
                        RandomAction();

                    }

                    // Checked after the timer, so a smell overrides a random action chosen in the
                    // same frame, since Action overwrites the stored target.
                    CheckForPlayerSmell();
                    break;
                case FlatOwnerActionType.MovingToRandomAction:
                    animator.SetFloat("Speed", 2f);
                    timeSpentWalkingToTarget += Time.deltaTime;
                    CheckArrival();
                    CheckForPlayerSmell();
                    break;
                case FlatOwnerActionType.FollowingStinkyPlayer:
                    // The walk timer runs five times faster here, so the 15-second cap in
                    // CheckArrival ends a chase after 3 seconds even if the player is never
                    // reached.
                    timeSpentWalkingToTarget += Time.deltaTime * 5f;
                    CheckArrival();
                    break;
                case FlatOwnerActionType.StayingStillBeforeAction:
                    animator.SetFloat("Speed", 0f);
                    timeSpentStayingStillBeforeAction += Time.deltaTime;

                    // Wait time passed
                    if (timeSpentStayingStillBeforeAction > TIME_TO_WAIT_BEFORE_MOVING_TO_NEW_ACTION)
                    {
                        EndStayingStillAndStartMovement();
                    }

                    break;
                case FlatOwnerActionType.FollowingSound:
                    timeSpentWalkingToTarget += Time.deltaTime;
                    CheckArrival();
                    break;

                case FlatOwnerActionType.GameOver:
                    // No destination is set here; the owner keeps whatever destination was last
                    // given.
                    animator.SetFloat("Speed", 2f);
                    break;
            }
        }
    }

    private void CheckArrival()
    {
        // The 15-second timeout treats the target as reached, so an unreachable or moving target
        // cannot stall the owner.
        if (ArrivedAtCurrentTarget() || timeSpentWalkingToTarget > 15f)
        {
            timeSpentWalkingToTarget = 0;
            timeSpentWithAction = 0f;
            currentActionPriority = FlatOwnerActionType.Acting;

            TriggerActionOnArrival();
        }
    }

    private void EndStayingStillAndStartMovement()
    {
        timeSpentStayingStillBeforeAction = 0f;
        currentActionPriority = actionToDoAfterStayingStillShortly;
        navigation.setDestination(currentTarget);

        // A target already reached as the pause ends skips the walking state and starts the action
        // at once.
        if (ArrivedAtCurrentTarget())
        {
            TriggerActionOnArrival();
        }
    }

    private void TriggerActionOnArrival()
    {
        // Runs before Acting begins so the saved pose is the one navigation stopped at.
        SetActionTransform();

        timeSpentWithAction = 0f;
        currentActionPriority = FlatOwnerActionType.Acting;

        // Without a trigger, as for smell, no animation is started and FinishedAction is left as
        // it was.
        if (currentArrivalAnimatorTrigger != null)
        {
            animator.SetBool("FinishedAction", false);
            animator.SetTrigger(currentArrivalAnimatorTrigger);
        }
    }

    private void RandomAction()
    {
        // Integer Random.Range excludes the upper bound, so index is 0 to Length-1; if it repeats
        // the current target it steps to the next one with wraparound, e.g. with 3 targets index 2
        // becomes 0.
        int index = Random.Range(0, actionTargets.Length);
        if (actionTargets[index].transform.position == currentTarget)
        {
            // Current target reached again, choose another...
            index++;
            if (index >= actionTargets.Length)
            {
                index = 0;
            }
        }

        FlatOwnerActionTarget actionTarget = actionTargets[index];

        string animationToPlay = actionTarget.animationToPlay;
        Sprite actionIconSprite = actionTarget.icon;
        // Jitters the configured time by up to 1.5 seconds either way: an actionTime of 5 yields
        // 3.5 to 6.5 seconds.
        float actionTime = actionTarget.actionTime + Random.Range(-1.5f, 1.5f);
        Vector3 actionPosition = actionTarget.transform.position;

        Action(
            FlatOwnerActionType.MovingToRandomAction,
            actionIconSprite,
            actionPosition,
            actionTime,
            animationToPlay,
            actionTarget.interactionTransform
        );
    }

    private void CheckForPlayerSight()
    {
        seenPlayers = new List<int>();
        for (int i = 0; i < players.Length; i++)
        {
            // Hiding players are never seen, wherever they stand.
            if (players[i].currentState == PlayerState.Hiding)
            {
                continue;
            }

            Transform currentPlayer = players[i].transform;
            Vector3 directionToPlayer = currentPlayer.position - transform.position;
            float angleBetweenEnemyAndPlayer = Vector3.Angle(directionToPlayer, transform.forward);

            if (angleBetweenEnemyAndPlayer < fieldOfView * 0.5f)
            {
                RaycastHit hit;
                // The ray must hit the player's own collider first within 20 units; any other
                // collider in between blocks sight.
                if (Physics.Raycast(transform.position, directionToPlayer.normalized, out hit, VIEWING_DISTANCE))
                {
                    if (hit.collider.gameObject == players[i].gameObject)
                    {
                        seenPlayers.Add(i);
                    }
                    else
                    {
                        // something is blocking player from view
                    }
                }
            }
        }
    }

    private void CheckForPlayerSmell()
    {
        // Starting at 0 with a strict comparison means a player with smell 0 is never chosen, and
        // ties go to the lowest index.
        float biggestSmell = 0f;
        int playerWithBiggestSmell = -1;

        for (int i = 0; i < players.Length; i++)
        {
            Vector3 playerPosition = players[i].transform.position;
            float radius = players[i].getSmellRadius();
            // Only players closer than their own getSmellRadius count.
            if (Vector3.Distance(playerPosition, transform.position) < radius)
            {
                if (players[i].smell > biggestSmell)
                {
                    biggestSmell = players[i].smell;
                    playerWithBiggestSmell = i;
                }
            }
        }

        if (playerWithBiggestSmell > -1)
        {
            Debug.Log("Smelled a player!");
            animator.SetBool("FinishedAction", true);
            // An action time of 0 means the owner only sniffs at the spot: after arrival the
            // Acting timer exceeds 0 on the next frame and a random action follows.
            Action(FlatOwnerActionType.FollowingStinkyPlayer, smellSprite, players[playerWithBiggestSmell].transform.position, 0f);
        }
    }

    /// <summary>
    /// Entry point for distractions; the sound position becomes the target and timeToCleanUp the
    /// time spent there.
    /// </summary>
    public void TriggerNoise(Sprite noiseSprite, Vector3 soundPosition, float timeToCleanUp, string animatorTriggerOnArrival = null)
    {
        Debug.Log("Noise!");
        animator.SetBool("FinishedAction", true);
        Action(FlatOwnerActionType.FollowingSound, noiseSprite, soundPosition, timeToCleanUp, animatorTriggerOnArrival);
    }

    public void Die()
    {
        // Parks the agent where it stands and enters GameOver directly, without the pause Action
        // would add, so the owner stays put for the death animation.
        currentTarget = transform.position;
        navigation.setDestination(currentTarget);
        currentActionPriority = FlatOwnerActionType.GameOver;

        animator.SetBool("FinishedAction", false);
        animator.SetTrigger("Death");
    }

    private void Action(
        FlatOwnerActionType actionType,
        Sprite sprite,
        Vector3 position,
        float timeActionTakesWhenThere,
        string animatorTriggerOnArrival = null,
        Transform positionToGoTo = null
    )
    {
        // Resets the action timer and routes every new goal through the one-second pause; the real
        // state waits for EndStayingStillAndStartMovement.
        timeSpentWithAction = 0f;

        actionToDoAfterStayingStillShortly = actionType;
        currentActionPriority = FlatOwnerActionType.StayingStillBeforeAction;

        currentTarget = position;
        // The owner holds where it stands during the pause; the path is requested when the pause ends.
        navigation.setDestination(transform.position);
        currentActionTime = timeActionTakesWhenThere;
        currentArrivalAnimatorTrigger = animatorTriggerOnArrival;

        Debug.Log("Animation to play on arrival: " + currentArrivalAnimatorTrigger);

        transformToGoToOnAction = positionToGoTo;

        ShowSprite(sprite);
    }

    private void ReturnFromActionTransformToLastTargetTransform()
    {
        // Teleports back rather than walking, and points the agent at the same spot so it does not
        // head anywhere else.
        navigation.setDestination(lastReachedTargetTransformPosition);
        transform.position = lastReachedTargetTransformPosition;
        transform.rotation = lastReachedTargetTransformRotation;
    }

    private void SetLastTargetTransformToCurrent()
    {
        lastReachedTargetTransformPosition = transform.position;
        lastReachedTargetTransformRotation = transform.rotation;
    }

    private void SetActionTransform()
    {
        // Saving before the snap matters: saving after would record the interaction pose and the
        // owner would never leave it.
        SetLastTargetTransformToCurrent();

        if (transformToGoToOnAction != null)
        {
            navigation.setDestination(transformToGoToOnAction.position);
            transform.position = transformToGoToOnAction.position;
            transform.rotation = transformToGoToOnAction.rotation;
        }
    }

    private void ShowSprite(Sprite sprite)
    {
        actionSpriteRenderer.sprite = sprite;
    }

    private bool ArrivedAtCurrentTarget()
    {
        // Arrival is whatever Navigation reports, which needs a complete path with no distance
        // left.
        return navigation.checkReachedDestination();
    }

}
