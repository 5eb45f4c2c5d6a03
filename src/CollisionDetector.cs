/*
 * On the first trigger entry, calls methodName on script, then deactivates its object so it fires
 * only once.
 */
using UnityEngine;

public class CollisionDetector : MonoBehaviour
{
    public MonoBehaviour script;
    public string methodName;
    public LayerMask mask;

    void OnTriggerEnter(Collider other)
    {
        script.Invoke(methodName, 0f);
        gameObject.SetActive(false);
    }
}
