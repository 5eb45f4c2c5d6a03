/*
 * Copies the serialized sorting layer and order onto the renderer on Awake, in edit mode too.
 */
using UnityEngine;
[ExecuteInEditMode]
public class TextSortingLayer : MonoBehaviour
{

	public int sortingLayerID;
	public int sortingOrder;

	void Awake()
	{
		GetComponent<Renderer>().sortingLayerID = sortingLayerID;
		GetComponent<Renderer>().sortingOrder = sortingOrder;
	}

}
