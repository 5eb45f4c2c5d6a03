/*
 * On start, makes the assigned camera render with the infravision replacement shader, matched on
 * the VisibleInfravision shader tag.
 */
using UnityEngine;

public class InfravisionTest : MonoBehaviour
{
    public Camera _camera;

    public Shader infravisionShader;

	void Start ()
	{
        _camera.SetReplacementShader(infravisionShader, "VisibleInfravision");
	}
}
