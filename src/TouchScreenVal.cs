/*
 * Polls Unity touches on each call and splits them two ways: touches that start on an
 * AbstractButton inside AreaTouch are bound to that button by finger ID and receive click, drag
 * and release calls, while one free finger becomes the rotation finger whose movement speed is
 * returned as a look direction. The buttons dictionary and rotationFingerId carry state between
 * calls, so OnDragDirection must be called every frame to see each phase.
 */
using UnityEngine;
using System.Collections.Generic;
using com.ootii.Messages;
using System;

public class TouchScreenVal
{
	#region structures
	public Rect AreaTouch;
	public struct MyTouch
	{
		public TouchPhase phase;
		public Vector3 touchPosition, deltaMove;
		public int fingerID;
		public float deltaTime;

		public MyTouch(TouchPhase _phase, Vector3 _positon, Vector3 _move, int _finger, float _deltaTime)
		{
			phase = _phase;
			touchPosition = _positon;
			deltaMove = _move;
			fingerID = _finger;
			deltaTime = _deltaTime;
			// A zero deltaTime becomes 1, which avoids dividing by zero; OnDragDirection then
			// treats any value of 1 or more as missing and uses Time.smoothDeltaTime.
			if (_deltaTime == 0)
				deltaTime = 1;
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

	public int rotationFingerId = -1, zoomFingerID = -1;
	/// <summary>
	/// Maps a finger ID to the control it pressed; fingers in here are never taken as the rotation
	/// finger.
	/// </summary>
	public Dictionary<int, TouchData> buttons = new Dictionary<int, TouchData>();
	private Vector3 lastPos = Vector3.zero;
	private Vector2 controllerPositionTemp, controllerPositionNext;
	/// <summary>
	/// Number of moves over which rotation speed ramps up to full.
	/// </summary>
	internal int frameDelay = 5;
	private float aimDamp = 0.3f;
	private Vector2 delta = Vector2.zero;
	private bool firstRotationEnded = false;
	private Camera GUICamera;
	private bool isDragging;
	private int delayedFrames;
	private float mod;
	#endregion


	#region load contstructor: Load our type lists
	public TouchScreenVal(Rect position, Camera camera)
	{
		AreaTouch = position;
		GUICamera = camera;
		buttons = new Dictionary<int, TouchData>(10);
		mod = 8.0f / (Screen.width / Screen.dpi);
		RaycastHit2D hit = Physics2D.Raycast(GUICamera.ScreenToWorldPoint(Vector2.zero), Vector2.zero, 20f, 545288192);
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
			buttons[fingerID].script.Released(touch.touchPosition, fingerID);
			buttons.Remove(fingerID);
		}
	}

	private void TryDrag(int fingerID, MyTouch touch)
	{
		if (buttons.ContainsKey(fingerID))
		{
			// Layer 13 controls get the finger's movement since the last frame; others get its
			// absolute position.
			if (buttons[fingerID].layer == 13)
				buttons[fingerID].script.OnTouchDrag(touch.deltaMove);
			else
				buttons[fingerID].script.OnTouchDrag(touch.touchPosition);
		}
	}
	#endregion

	public Vector2 OnDragDirection()
	{
		Vector2 combinedDrag = Vector2.zero;
		foreach (Touch touch in Input.touches)
		{
			MyTouch touch_ = new MyTouch(touch.phase, touch.position, touch.deltaPosition, touch.fingerId, touch.deltaTime);

			if (touch_.phase == TouchPhase.Began)
			{
				if (AreaTouch.Contains(touch_.touchPosition))
				{
					//First check if button

					bool isDetected = false;
					IClickable refscript;

					RaycastHit2D hit = Physics2D.Raycast(GUICamera.ScreenToWorldPoint(touch_.touchPosition), Vector2.zero, 20f, 545288192);
					if (hit.collider != null)
						isDetected = true;


					if (isDetected)
					{
						IClickable script = hit.collider.GetComponent<AbstractButton>();
						refscript = script;

						if (script != null)
						{

							// Layer 13 and 23 controls are held by the finger; layer 14 is held
							// and also gets a drag at once; other buttons are only clicked and not
							// kept.
							if (hit.transform.gameObject.layer == 13 || hit.transform.gameObject.layer == 23)
							{
								AddButton(touch_.fingerID, refscript, hit.transform.gameObject.layer);
								refscript.Clicked(touch_.touchPosition, touch_.fingerID);
							}
							else if (hit.transform.gameObject.layer == 14)
							{
								AddButton(touch_.fingerID, refscript, 14);
								refscript.Clicked(touch_.touchPosition, touch_.fingerID);
								refscript.OnTouchDrag(touch_.touchPosition);
							}
							else
								refscript.Clicked(touch_.touchPosition, touch_.fingerID);
						}
					}
					// Only one rotation finger at a time: a new touch takes the role only if none
					// is held, it is not the zoom finger and it did not claim a held button.
					if (rotationFingerId == -1 && zoomFingerID != touch_.fingerID && !buttons.ContainsKey(touch_.fingerID))
					{
						firstRotationEnded = false;
						controllerPositionNext = new Vector2(touch_.touchPosition.x, touch_.touchPosition.y);
						controllerPositionTemp = controllerPositionNext;
						delayedFrames = 0; //reset
						rotationFingerId = touch_.fingerID;
					}
				}
				else
				{
				}
			}

			if (touch_.phase == TouchPhase.Canceled || touch_.phase == TouchPhase.Ended)
			{
				// Releasing the rotation finger frees the role for the next touch.
				if (touch_.fingerID == rotationFingerId)
				{
					rotationFingerId = -1;
				}
				else
				{
					if (buttons.ContainsKey(touch_.fingerID))
						RemoveButton(touch_.fingerID, touch_);
				}
			}

			if (touch_.phase == TouchPhase.Moved)
			{
				if (touch_.fingerID == rotationFingerId)
				{
					float realDeltaTime = touch_.deltaTime;
					if (realDeltaTime >= 1) //Workaround for when delta time is 1 on the first frame of input (which is an issue with the new input system in Unity 4.6)
					{
						realDeltaTime = Time.smoothDeltaTime;
					}
					//Damping at the beginning of rotation
					if (delayedFrames < frameDelay)
					{
						// With frameDelay 5 the first five moves are scaled 1/5 through 5/5; the
						// sixth takes the next branch, which pushes delayedFrames past frameDelay
						// so later moves use the last branch.
						delayedFrames++;
						delta.x = touch_.deltaMove.x / (realDeltaTime) * delayedFrames / frameDelay;
						delta.y = (touch_.deltaMove.y) / (realDeltaTime) * delayedFrames / frameDelay;
					}
					else if (delayedFrames == frameDelay && frameDelay != 0)
					{
						delta.x = touch_.deltaMove.x / (realDeltaTime);
						delta.y = (touch_.deltaMove.y) / (realDeltaTime);
						delayedFrames++;
					}
					else
					{
						delta.x = ((touch_.deltaMove.x) / (realDeltaTime));
						delta.y = ((touch_.deltaMove.y) / (realDeltaTime));
					}
					// Only the rotation finger adds here, so the sum holds at most one touch's
					// speed.
					combinedDrag += delta;
				}
				else
				{
					if (buttons.ContainsKey(touch_.fingerID))
					{
						TryDrag(touch_.fingerID, touch_);
					}
				}
			}

			if (touch_.phase == TouchPhase.Stationary)
			{

			}
		}
		// A rotation move of 10 pixels in 0.02 s gives 500, returned as 5.
		return combinedDrag / 100;
	}
}
