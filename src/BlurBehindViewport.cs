/*
 * Calls BlurBehind.SetViewport before this camera renders and BlurBehind.ResetViewport after it,
 * in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Blur Behind Viewport")]
public class BlurBehindViewport : MonoBehaviour {

	void OnPreRender() {
		
		BlurBehind.SetViewport ();
	}
	void OnPostRender() {
		
		BlurBehind.ResetViewport ();
	}

}
