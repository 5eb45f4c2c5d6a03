/*
 * Turns all Bokeh particle layers and the camera that draws them on or off together, and registers
 * with ResetHandler so a reset switches bokeh off.
 */
using UnityEngine;

public class BokehManager : MonoBehaviour, IReset
{
    public Bokeh[] bokehs;
    public Camera bokehCamera;

    public Camera fpsCamera;

    bool bokehEnabled = false;

    public void EnableBokeh()
    {
        for (int i = 0; i < bokehs.Length; i++)
        {
            bokehs[i].Enable();
        }
       
        bokehCamera.enabled = true;
        bokehEnabled = true;
    }

    public void DisableBokeh()
    {
        for (int i = 0; i < bokehs.Length; i++)
        {
            bokehs[i].Disable();
        }
       
        bokehCamera.enabled = false;
        bokehEnabled = false;
    }

    public void SetSize(float size, float alpha)
    {
        for (int i = 0; i < bokehs.Length; i++)
        {
            bokehs[i].SetSize(size, alpha);
        }
    }

    /// <summary>
    /// Copies the gameplay camera's field of view every frame while on, so the bokeh camera keeps
    /// the same view angle.
    /// </summary>
    void LateUpdate()
    {
        if(bokehEnabled) 
		{
			bokehCamera.fieldOfView = fpsCamera.fieldOfView;
		}
    }
	
	public void ResetToDefault ()
	{
		DisableBokeh ();
	}

	void Awake ()
	{
		ResetHandler.Register(this);
	}

	/// <summary>
	/// OnDestroy is called when the MonoBehaviour will be destroyed.
	/// </summary>
	void OnDestroy ()
	{
		ResetHandler.Unregister(this);
	}
    
}
