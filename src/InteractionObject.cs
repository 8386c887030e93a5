/*
 * Holds the inspector-set data for an object the player can use: its interaction type, animation
 * trigger, icon and related components.
 */
using UnityEngine;

public class InteractionObject : MonoBehaviour
{
    private Animator animator;
    public InteractionObjectType type;
    public string animationToPlay;
    public Sprite icon;
    public Transform interactionTransform;

    public Animator animatorToPlayOnUse;
    public AudioSource audioSource;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public Sprite GetIcon(){
        return icon;
    }
}
