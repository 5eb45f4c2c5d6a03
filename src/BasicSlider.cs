/*
 * Turns pointer clicks, drags and directional flow-navigation input into a horizontal slider value
 * clamped to [s1, s2], and moves the knob transform t so its local x equals that value. Screen
 * input is converted to world x relative to sliderCenter and scaled by speed, while Drag adds
 * dir.x times dragSpeed to the last value. Both drag paths raise onChange before moving the knob;
 * OnClick moves it without raising onChange. While enabled the component is registered with
 * FlowManager, and Accept toggles FlowManager's drag mode, which the sprite shows through its
 * _Alpha value.
 */
using UnityEngine;
using System;

[Serializable]
public class BasicSlider : AbstractButton, IClickable, IFlowItem {

    public Transform t;
    public float s1 = -0.2f, s2 = 0.47f, speed = 0.5f, dragSpeed = 0.01f;
    [HideInInspector]
    public float lastPos;
    public Camera cam;
    public Transform sliderCenter;

    [HideInInspector]
    public Vector3 sliderPos = Vector3.zero;
    public event Action<float> onChange;
    public int priority;
    protected SpriteRenderer rend;
    protected bool initialized = false;

    public int areaNo;
    public Vector3 selectionOffset;

    public bool canDeselect = true;

	public int GetFlowArea() {
		return areaNo;
	}

	public void Awake(){
		Init ();
		lastPos = sliderPos.x;
	}

	/// <summary>
	/// Runs only once, so SetStartPosition can call it before Awake. The camera falls back to
	/// OrthoCam.cam and then Camera.main, and sliderCenter falls back to that camera's transform.
	/// </summary>
	protected void Init() {
		if (initialized) return;

		rend = GetComponent<SpriteRenderer> ();
		sliderPos = t.localPosition;
		if (cam == null) {
			if (OrthoCam.cam != null) {
                cam = OrthoCam.cam;
            } else {
                cam = Camera.main;
            }
		}

		if (sliderCenter == null) {
            sliderCenter = cam.transform;
		}

		initialized = true;
		
	}

	public override void OnClick(Vector2 touchPos) {
        if (IsInteractable()) {
            // Example: a touch at world x 1.0 with sliderCenter at 0 and speed 0.5 gives 0.5,
            // which is clamped to s2 = 0.47.
            lastPos = (cam.ScreenToWorldPoint(touchPos).x - sliderCenter.position.x) * speed;
            lastPos = Mathf.Clamp(lastPos, s1, s2);
            SetStartPosition(lastPos);
        }
	}
	
	public override void OnTouchDrag(Vector2 pos) {
        // Checks the global flag directly, so an override of IsInteractable does not affect touch
        // drags.
        if (Global.inputEnabled == false)
            return;
        
        lastPos = (cam.ScreenToWorldPoint(pos).x - sliderCenter.position.x) * speed;
        lastPos = Mathf.Clamp(lastPos, s1, s2);
        if (onChange != null)
            onChange(lastPos);
        SetStartPosition(lastPos);
	}

	public override void OnRelease(Vector2 touchPos){
	}

    public void SetStartPosition(float newPosition){
        Init();
        // Only x changes; y and z keep the values copied from t in Init.
        sliderPos.x = newPosition;
        lastPos = newPosition;
        t.localPosition = sliderPos;
    }

    // Register the slider in the flow manager
    protected virtual void OnEnable()
    {
        FlowManager.RegisterItem(this);
    }

    protected virtual void OnDisable()
    {
        FlowManager.DeregisterItem(this);
    }

    public void Select()
    {
        DragEfect(FlowManager.IsDragEnabled());
    }

    public void Deselect()
    {
        DragEfect(FlowManager.IsDragEnabled());
    }

    protected virtual void Pressed()
    {
        FlowManager.DragSwitch();
        Select();
    }

    private void DragEfect(bool dragEnabled)
    {
        if (dragEnabled)
        {
            rend.material.SetFloat("_Alpha", .3f);
        }
        else
        {
            rend.material.SetFloat("_Alpha", 0);
        }
    }



    /// <summary>
    /// Returns true only when the slider is interactable and canDeselect is set; Pressed still runs
    /// when canDeselect is false.
    /// </summary>
    public virtual bool Accept()
    {
        if (IsInteractable())
        {
            Pressed();
            if (canDeselect)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether this Widget `isInteractable`.
    /// </summary>
    /// <returns><c>true</c> if this Widget is enabled; otherwise, <c>false</c>.</returns>
    public virtual bool IsInteractable()
    {
        return Global.inputEnabled;
    }

    public Vector2 GetFlowPos()
    {
		return (Vector2) (transform.position + selectionOffset);
    }

    public int GetFlowPriority()
    {
        return priority;
    }
    public virtual void Drag(Vector3 dir)
    {
        if (IsInteractable())
        {
            // Example: dir.x 10 with dragSpeed 0.01 moves the value by 0.1 before clamping.
            lastPos += dir.x * dragSpeed;
            lastPos = Mathf.Clamp(lastPos, s1, s2);
            if (onChange != null)
                onChange(lastPos);
            SetStartPosition(lastPos);
        }
    }

    public bool CanDeselect()
    {
        return canDeselect;
    }

    public override string ToString()
    {
        return "[BASIC SLIDER] " + transform.GetFullPath();
    }

}
