/*
 * Shifts the _DissolveTex offset randomly in Awake, so each object's dissolve pattern differs.
 */
using UnityEngine;

public class DissolveRandomPattern : MonoBehaviour {


	// Use this for initialization
	void Awake () {
		
		transform.GetComponent<Renderer>().material.SetTextureOffset("_DissolveTex", new Vector2(Random.Range(1.0f, 10.0f) , Random.Range(1.0f, 10.0f)));
	}

}
