/*
 * Moves tr by a decaying kick each frame, clamping actualPosition to the range -4 to 0 and passing
 * it to SetXLocal.
 */
using UnityEngine;

public class QucikRoller : MonoBehaviour
{
	public Transform tr;
	private float startPosition;
	public float OldActualPosition;
	public float actualPosition;
	
	private float kick;

	private void Update()
	{
		if(Mathf.Abs(kick)>0.0025f)
		{
			OldActualPosition = ((int)actualPosition);
			actualPosition+=kick;
			
			if(actualPosition>0f) {kick = 0f; actualPosition = 0f;}
			if(actualPosition<-4f) {kick = 0f; actualPosition =-4f;}
			
			tr.SetXLocal(actualPosition);
			// The kick loses one hundredth of itself each frame, for example 0.1 becomes 0.099,
			// until it drops to 0.0025 or below.
			kick -= (kick/100);
		}
		
		if(OldActualPosition != (int)actualPosition)
		{
			OldActualPosition = ((int)actualPosition);
		}
	}
}
