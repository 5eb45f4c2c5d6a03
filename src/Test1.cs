/*
 * Toggles go's active state each time Escape is pressed.
 */
using UnityEngine;

public class Test1 : MonoBehaviour
{
	public GameObject go;

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			go.SetActive(!go.activeInHierarchy);
		}
	}
}
