/*
 * Simpler touch dispatcher: each call walks Input.touches and binds any touch that begins inside
 * AreaTouch on an AbstractButton under the layers mask to that button by finger ID. It then
 * forwards that finger's moves as OnTouchDrag with the absolute position and its end as OnRelease.
 * There is no rotation finger, so the returned vector stays Vector2.zero.
 */
using UnityEngine;
using System.Collections.Generic;
using com.ootii.Messages;
using System;


public class TouchScreenValSimple
{
	#region structures
	public Rect AreaTouch;
	public struct MyTouch
	{
		public TouchPhase phase;
		public Vector3 touchPosition, deltaMove;
		public int fingerID;

		public MyTouch(TouchPhase _phase, Vector3 _positon, Vector3 _move, int _finger)
		{
			phase = _phase;
			touchPosition = _positon;
			deltaMove = _move;
			fingerID = _finger;
		}
	}

	public struct TouchData
	{
		public IClickable script;
		public int layer;

		public TouchData(IClickable s, int l)
		{
			script = s;
			layer = l;
		}
	}
	#endregion

	#region variables
	/// <summary>
	/// Maps a finger ID to the pressed control; an entry lives from the press until its finger ends
	/// or is cancelled.
	/// </summary>
	public Dictionary<int, TouchData> buttons = new Dictionary<int, TouchData>();
	private Vector3 lastPos = Vector3.zero;
	private Camera GUICamera;
	private int layers;
	private bool isDragging;
	public int dragLayer = 13;
	#endregion


	#region load contstructor: Load our type lists
	public TouchScreenValSimple(Rect position, Camera camera, int _layers)
	{
		AreaTouch = position;
		GUICamera = camera;
		// Layer mask used by the raycast in OnDragDirection.
		layers = _layers;

	}
	#endregion

	public bool OnTouchPress()
	{
		bool isTouched = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			isTouched = true;
		}
		return isTouched;
	}

	#region adding/removing buttons
	private void AddButton(int fingerID, IClickable script, int layer)
	{

		if (buttons.ContainsKey(fingerID))
		{
			// A finger ID seen again replaces the old entry rather than throwing.
			buttons[fingerID] = new TouchData(script, layer);
		}
		else
		{
			buttons.Add(fingerID, new TouchData(script, layer));
		}
	}

	private void RemoveButton(int fingerID, MyTouch touch)
	{
		if (buttons.ContainsKey(fingerID))
		{
			buttons[fingerID].script.OnRelease(touch.touchPosition);
			buttons.Remove(fingerID);
		}
	}

	private void TryDrag(int fingerID, MyTouch touch)
	{
		if (buttons.ContainsKey(fingerID))
		{
			buttons[fingerID].script.OnTouchDrag(touch.touchPosition);
		}
	}
	#endregion	


	public Vector2 OnDragDirection()
	{
		Vector2 combinedDrag = Vector2.zero;
		foreach (Touch touch in Input.touches)
		{
			MyTouch touch_ = new MyTouch(touch.phase, touch.position, touch.deltaPosition, touch.fingerId);

			if (touch_.phase == TouchPhase.Began)
			{
				if (AreaTouch.Contains(touch_.touchPosition))
				{
					//First check if button

					bool isDetected = false;
					IClickable refscript;

					// A zero-direction 2D raycast from the touch's world point picks a collider at
					// that point within the layers mask.
					RaycastHit2D hit = Physics2D.Raycast(GUICamera.ScreenToWorldPoint(touch_.touchPosition), Vector2.zero, 40.0f, layers);
					if (hit.collider != null)
						isDetected = true;

					if (isDetected)
					{

						IClickable script = hit.collider.GetComponent<AbstractButton>();
						refscript = script;

						if (script != null)
						{
							// Unlike TouchScreenVal, every button hit is registered, whatever its
							// layer.
							AddButton(touch_.fingerID, refscript, hit.transform.gameObject.layer);
							refscript.OnClick(touch_.touchPosition);
						}
					}
				}
			}

			if (touch_.phase == TouchPhase.Canceled || touch_.phase == TouchPhase.Ended)
			{
				if (buttons.ContainsKey(touch_.fingerID))
					RemoveButton(touch_.fingerID, touch_);
			}

			if (touch_.phase == TouchPhase.Moved)
			{
				// TryDrag ignores fingers that did not start on a button.
				TryDrag(touch_.fingerID, touch_);
			}
		}

		return combinedDrag;
	}



}
