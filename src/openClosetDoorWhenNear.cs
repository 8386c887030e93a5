/*
 * Sets _isNear on both animators when any collider enters this trigger and clears it on any exit,
 * so both always share the flag.
 */
using UnityEngine;

public class openClosetDoorWhenNear : MonoBehaviour
{
    [SerializeField]
    private Animator animator1;
    [SerializeField]
    private Animator animator2;

    void OnTriggerEnter()
    {
        animator1.SetBool("_isNear", true);
        animator2.SetBool("_isNear", true);
    }

    void OnTriggerExit()
    {
        animator1.SetBool("_isNear", false);
        animator2.SetBool("_isNear", false);
    }
}
