/*
 * Makes the renderer pulse by starting it at transparent white, then chaining iTween fades up and
 * down forever, each taking glowTime / 2.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{
	public float glowTime;

	private void Start()
	{
		GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
		FadeIn();
	}

	private void FadeIn()
	{
		iTween.FadeTo(base.gameObject, iTween.Hash("alpha", 1f, "time", glowTime / 2f, "oncompletetarget", base.gameObject, "oncomplete", "FadeOut"));
	}

	private void FadeOut()
	{
		iTween.FadeTo(base.gameObject, iTween.Hash("alpha", 0f, "time", glowTime / 2f, "oncompletetarget", base.gameObject, "oncomplete", "FadeIn"));
	}
}
