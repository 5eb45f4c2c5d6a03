/*
 * Runs a named method on a target script when the object is touched or the mapped key is pressed,
 * and tints the renderer red while that key is held.
 */
using UnityEngine;

public class PadButton : MonoBehaviour {

	
	public Renderer rend;
	public MonoBehaviour script;
	public string methodToRun;
	public GameInputKey gamePadKey;

	private void OnTouchDown()
	{
		if (script != null)
		{
			script.Invoke(methodToRun,0f);
		}
	}
	
    void Update() {
	    // Input is ignored while the rebind window is open.
	    if(InputRebindWindow.isEnabled) return;
		if(FlowManager.GetKeyDown(Options.GetKeys(gamePadKey)))
		{
			if(script != null)
			{
				script.Invoke(methodToRun,0f);
			}
		}

		if(FlowManager.GetKey(Options.GetKeys(gamePadKey)))
		{
			rend.material.color = Color.red;
		}else{
			rend.material.color = Color.white;
		}
	}
}
