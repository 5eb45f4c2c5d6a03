/*
 * Holds an array of NavMeshAgent references and a private time field, with no methods.
 */
using UnityEngine;

public class NavMeshDebug : MonoBehaviour
{
    public NavMeshAgent[] agents;

    float time;
}
