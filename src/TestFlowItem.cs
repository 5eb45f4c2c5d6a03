/*
 * A simple IFlowItem for exercising FlowManager navigation. It registers with FlowManager while
 * enabled and deregisters when disabled, and it shows its state by tinting its renderer's
 * material: red when selected, white when deselected and green when accepted. Priority, area and
 * deselect permission come from its public fields.
 */
using UnityEngine;

public class TestFlowItem : MonoBehaviour, IFlowItem {
	//IFlowItem methods
	public int				priority;
	public bool				canDeselect;
	public int				areaNo;

	void IFlowItem.Drag ( Vector3 dir ) {	
	}

	public int GetFlowArea () {
		return areaNo;
	}

	void Start () {
		// Unity calls OnEnable before Start, so this item is already registered when Create runs.
		FlowManager.Create();
	}

	void OnEnable () {
		FlowManager.RegisterItem( this );
	}

	void OnDisable () {
		FlowManager.DeregisterItem( this );
	}

	public void Select () {
		GetComponent<Renderer>().material.color = Color.red;
	}

	public void Deselect () {
		GetComponent<Renderer>().material.color = Color.white;
	}

	public bool Accept () {
		GetComponent<Renderer>().material.color = Color.green;
		return true;
	}

	public Vector2 GetFlowPos () {
		// The implicit conversion to Vector2 drops the z coordinate.
		return transform.position;
	}

	public bool IsInteractable () {
		return true;
	}

	public int GetFlowPriority () {
		return priority;
	}

	public override string ToString () {
		return string.Format("[TestFlowItem={0}]", name);
	}

	public bool CanDeselect () {
		return canDeselect;
	}
	//End IFlowItem methods
}
