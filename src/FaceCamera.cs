/*
 * Turns this object every frame to face the pole's position.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    [SerializeField]
    Transform pole;

    private void Update()
    {
        transform.LookAt(pole.position);
    }
}
