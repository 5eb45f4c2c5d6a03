/*
 * Holds a single GameObject reference set in the Inspector and has no behaviour.
 */
using UnityEngine;

public class ReferenceSpawner : MonoBehaviour 
{
	public GameObject go;
}
