/*
 * Holds a target script and a method name, with no behaviour of its own.
 */
using UnityEngine;

public class QTEButton : MonoBehaviour {

	public MonoBehaviour control;
	public string methodToCall;
}
