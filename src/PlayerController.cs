/*
 * Moves the player with a CharacterController and handles using interaction objects. Input is
 * taken relative to this transform but steers a separate object tagged Player, which is also
 * snapped onto an object's interaction pose when space is pressed. The object last entered by
 * trigger is remembered for that. Releasing space asks PlayerStateController to return to normal,
 * and its ReturnedToNormal event moves the tagged object back below this one. Height is pinned
 * every frame.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float speed = 4.0f;
    public float gravity = 20.0f;
    private Vector3 moveDirection = Vector3.zero;

    private CharacterController controller;
    public Transform startPosition;
    private Transform player;

    public SpriteRenderer iconRenderer;
    public PlayerStateController playerStateController;

    private InteractionObject interactionObject = null;


    public Animator animator;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        player = GameObject.FindGameObjectWithTag("Player").transform;

        this.gameObject.transform.position = startPosition.position;
        this.gameObject.transform.rotation = startPosition.rotation;
        this.gameObject.transform.localScale = startPosition.localScale;

        // Registered once here so every return to normal undoes the snap made in interact.
        playerStateController.ReturnedToNormal.AddListener(cancleInteraction);
    }

    void Update()
    {
        if (playerStateController.CanAct())
        {
            move();
            interact();
        }
        // Checked outside the CanAct block so releasing space is still handled while acting is
        // blocked.
        if (Input.GetKeyUp("space") && interactionObject != null) // to have the same behaviour as eat/sleep/distract
        {
            playerStateController.ReturnToNormalOncePossible();
        }

        // Pins the height to 0.86, the same offset cancleInteraction subtracts when placing the
        // tagged object.
        transform.position = new Vector3(transform.position.x, 0.86f, transform.position.z);
    }

    private void interact()
    {
        if (Input.GetKeyDown("space"))
        {
            if (interactionObject != null)
            {
                player.position = interactionObject.interactionTransform.position;
                player.rotation = interactionObject.interactionTransform.rotation;
                player.localScale = interactionObject.interactionTransform.localScale;

                playerStateController.DoAction(interactionObject);

                if (interactionObject.audioSource != null)
                {
                    interactionObject.audioSource.Play();
                }

                if (interactionObject.animatorToPlayOnUse != null)
                {
                    interactionObject.animatorToPlayOnUse.SetTrigger("Play");
                }
            }
        }
    }

    private void cancleInteraction()
    {
        player.position = transform.position + new Vector3(0, -0.86f, 0);
        player.localScale = Vector3.one;
    }

    private void move()
    {
        moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        moveDirection = transform.TransformDirection(moveDirection);
        // Normalizing keeps speed constant: diagonal input (1,0,1) still moves 4 units per second
        // rather than about 5.7.
        moveDirection = moveDirection.normalized * speed;

        if (moveDirection != Vector3.zero)
        {
            // Turns a fifth of the way toward the move direction each frame, so turning speed
            // depends on frame rate.
            player.rotation = Quaternion.Slerp(player.rotation, Quaternion.LookRotation(moveDirection.normalized), 0.2f);
            animator.SetFloat("speed", 2f);
        }
        else
        {
            animator.SetFloat("speed", 0f);
        }

        controller.Move(moveDirection * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider col)
    {
        interactionObject = col.GetComponent<InteractionObject>();

        if (interactionObject != null)
        {
            Sprite icon = interactionObject.GetIcon();
            iconRenderer.sprite = icon;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        // Any trigger exit clears the object, even while another trigger still overlaps.
        interactionObject = null;
        iconRenderer.sprite = null;
    }
}
