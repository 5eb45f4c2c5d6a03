/*
 * Grays its renderer's material fully as soon as the object awakes.
 */
using UnityEngine;

public class DeactivateButton : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<Renderer>().material.SetFloat("_GrayscaleFactor", 1f);
	}
}
