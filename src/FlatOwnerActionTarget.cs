/*
 * Per-spot settings RandomAction reads when sending the owner here.
 */
using UnityEngine;

public class FlatOwnerActionTarget : MonoBehaviour
{
    public string animationToPlay;
    public float actionTime;
    public Sprite icon;

    public Transform interactionTransform;
}
