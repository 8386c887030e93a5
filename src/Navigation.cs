/*
 * Wraps this object's NavMeshAgent for FlatOwner's destination and arrival checks.
 */
using UnityEngine;
using UnityEngine.AI;

public class Navigation : MonoBehaviour
{
    private Transform player;

    private NavMeshAgent nav;
    [SerializeField]
    private Animator animator;

    void Awake()
    {
        nav = GetComponent<NavMeshAgent>();
    }

    public void setDestination(Vector3 dest)
    {
        nav.SetDestination(dest);
    }

    void Update() {
        
    }

    public bool checkReachedDestination()
    {
        float remainingDistance = nav.remainingDistance;
        // Arrival needs a finite remaining distance, a complete path and exactly zero distance
        // left; a partial or invalid path never counts.
        return remainingDistance != Mathf.Infinity && nav.pathStatus == NavMeshPathStatus.PathComplete && nav.remainingDistance == 0;
    }
}
