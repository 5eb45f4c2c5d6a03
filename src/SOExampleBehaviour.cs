/*
 * Draws an on-screen button that instantiates the prefab held by the assigned ScriptableObject.
 */
using UnityEngine;

public class SOExampleBehaviour : MonoBehaviour 
{
	public SOExample myScriptableObject;
	
    void OnGUI() {
        if (GUI.Button(new Rect(0, 0, 300, 100), "INSTANTIATE")) {
            Instantiate(myScriptableObject.prefab);
        }
    }
}
