/*
 * Sets the animator's _isNear flag when a collider enters, clearing it when one leaves.
 */
using UnityEngine;

public class openDoorWhenNear : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    void OnTriggerEnter()
    {
        animator.SetBool("_isNear", true);
    }

    void OnTriggerExit()
    {
        animator.SetBool("_isNear", false);
    }
}
