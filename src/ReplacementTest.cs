/*
 * At Start, writes the integer i as the _Mask float on both renderers' materials.
 */
using UnityEngine;

public class ReplacementTest : MonoBehaviour 
{
	public Renderer inner;
	public Renderer outer;
	public int i;

	void Start () 
	{
		inner.material.SetFloat("_Mask",(float)i);
		outer.material.SetFloat("_Mask",(float)i);
	}
	
	void Update () {
	
	}
}
