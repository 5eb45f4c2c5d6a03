/*
 * Handles trigger entry, also in edit mode, with an empty handler.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class TriggerTest : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
	{
	}
}
