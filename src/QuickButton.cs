/*
 * Enable turns the collider on and subscribes the given action to Global.anyKeyAction. Disable
 * turns the collider off and removes the stored action.
 */
using UnityEngine;
using System;

public class QuickButton : MonoBehaviour {

	public Collider2D col;
	
	private Action anyKeyAction;
	
	public void Enable(Action action)
	{
		col.enabled = true;
		anyKeyAction = action;
		Global.anyKeyAction += anyKeyAction;
	}
	
	public void Disable()
	{
		col.enabled = false;
		Global.anyKeyAction -= anyKeyAction;
	}
}
