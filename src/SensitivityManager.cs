/*
 * Links a slider to a sensitivity value stored in PlayerPrefs as 0–1 (default 0.5). The value is
 * converted to and from the slider's s1–s2 range and shown as a whole percentage.
 */
using UnityEngine;

public class SensitivityManager : MonoBehaviour
{
	public BasicSlider sensitivitySlider;
	public TextMesh label;

	public string prefsKey = "Sensitivity";

	void OnEnable()
	{
		var sens = PlayerPrefs.GetFloat(prefsKey, .5f);

		sensitivitySlider.lastPos = GlobalHelper.ConvertRange(0f, 1f, sensitivitySlider.s1, sensitivitySlider.s2, sens);
		sensitivitySlider.SetStartPosition(sensitivitySlider.lastPos);
		sensitivitySlider.onChange += SensitivityChange;
		if (label)
		{
			// Casting to int truncates, so 0.456 shows as 45.
			label.text = ((int)(sens * 100)).ToString();
		}
	}

	void OnDisable()
	{
		sensitivitySlider.onChange -= SensitivityChange;		
	}

	void SensitivityChange(float sensitivity)
	{
		var sens = GlobalHelper.ConvertRange(sensitivitySlider.s1, sensitivitySlider.s2, 0f, 1f, sensitivity);

		if (label)
		{
			label.text = ((int)(sens * 100)).ToString();
		}

		PlayerPrefs.SetFloat(prefsKey, sens);

		// Only during gameplay does the controller re-read the new value.
		if (Global.ActivePage == Global.MenuPages.Ingame)
		{
			FPSController.instance.RefreshSensitivity();	
		}
	}
}
