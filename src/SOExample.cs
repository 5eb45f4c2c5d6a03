/*
 * A ScriptableObject asset type that holds one prefab reference.
 */
using UnityEngine;

public class SOExample : ScriptableObject 
{
	public GameObject prefab;
}
