/*
 * Runs coroutines and timed callbacks on one lazily created MonoBehaviour, so static code with no
 * component of its own can start them. Each public launcher builds an enumerator, starts it on
 * Instance, and usually returns it so the caller can later pass it to StopC. ColorTo returns the
 * Coroutine handle instead. The helpers do one of four things: poll a condition each frame, fade a
 * colour over animTime seconds using Time.deltaTime, wait a delay, or wait until the global
 * animation and popup state is idle before calling back. Every public call goes through Instance,
 * so the first call spawns the manager.
 */
using UnityEngine;
using System.Collections;
using System;
using EventExtensions;

public class CoroutineManager : MonoBehaviour
{
	#region PRIVATE_VARIABLES

	private const string prefabPath = "CoroutineManager";

	#endregion

	#region INSTANCE

	private static CoroutineManager instance;
	public static CoroutineManager Instance
	{
		get
		{
			// Uses Unity's null check, which is also true for a manager whose object was
			// destroyed, so the next access spawns a fresh one under PersistentAnchor.
			if (instance == null)
            {
				Init();
            }
			return instance;
		}
	}

	private static void Init()
	{
		instance = GlobalHelper.SpawnScriptInstance<CoroutineManager>(PersistentAnchor.Get());
	}

	#endregion

	#region FUNCTIONS

	/// <summary>
	/// The condition is polled once per frame, and methodToRun runs once, on the first frame it
	/// returns true. If it is already true, methodToRun runs inside StartCoroutine, before this
	/// method returns.
	/// </summary>
	public static IEnumerator LaunchSafe(Func<bool> condition, Action methodToRun)
	{
		IEnumerator x = LaunchSafeC(condition, methodToRun);
		Instance.StartCoroutine(x);

		return x;
	}

	private static IEnumerator LaunchSafeC(Func<bool> condition, Action methodToRun)
	{
		while (true)
		{
			if (condition())
				break;
			yield return null;
		}
		methodToRun();
	}

	public static IEnumerator LerpColorTo(Color startColor, Color endColor, float animTime, Action onEnd, Action<Color> onUpdate)
	{
		IEnumerator x = LerpColorToC(startColor, endColor, animTime, onEnd, onUpdate);
		Instance.StartCoroutine(x);
		return x;
	}

	/// <summary>
	/// t advances by deltaTime/animTime each frame. With animTime 0.5 at 60 fps, t grows about
	/// 0.033 per frame, so the fade lasts about 30 frames. onUpdate is called without a null check,
	/// while onEnd is optional.
	/// </summary>
	private static IEnumerator LerpColorToC(Color startColor, Color endColor, float animTime, Action onEnd, Action<Color> onUpdate)
	{
		float t = 0f;

		while (t < 1f)
		{
			onUpdate(Color.Lerp(startColor, endColor, t));
			t += Time.deltaTime / animTime;

			yield return null;
		}

		// t normally overshoots 1 without being sampled, so this final call makes the last colour
		// exactly endColor.
		onUpdate(endColor);
		if (onEnd != null)
			onEnd();
	}

	public static IEnumerator SpriteColorTo(SpriteRenderer r, Color colorTo, float animTime, Action onEnd)
	{
		IEnumerator x = SpriteColorToC(r, colorTo, animTime, onEnd);
		Instance.StartCoroutine(x);
		return x;
	}

	private static IEnumerator SpriteColorToC(SpriteRenderer r, Color colorTo, float animTime, Action onEnd)
	{
		float t = 0f;
		// The start colour is read when the coroutine begins, which is inside SpriteColorTo's
		// StartCoroutine call.
		Color startColor = r.color;

		while (t < 1f)
		{
			r.color = Color.Lerp(startColor, colorTo, t);
			t += Time.deltaTime / animTime;

			yield return null;
		}

		r.color = colorTo;
		if (onEnd != null)
			onEnd();
	}

	public static Coroutine ColorTo(Renderer r, Color colorTo, float animTime, Action onEnd)
	{
		return Instance.StartCoroutine(ColorToC(r, colorTo, animTime, onEnd));
	}

	private static IEnumerator ColorToC(Renderer r, Color colorTo, float animTime, Action onEnd)
	{
		float t = 0f;
		// Reading r.material gives this renderer its own material instance, so the fade does not
		// change other renderers sharing the material.
		Color startColor = r.material.color;

		while (t < 1f)
		{
			r.material.color = Color.Lerp(startColor, colorTo, t);
			t += Time.deltaTime / animTime;

			yield return null;
		}

		r.material.color = colorTo;
		if (onEnd != null)
			onEnd();
	}

	public static IEnumerator LaunchCoroutine(IEnumerator coroutine, GameObject coroutineTarget, EventDelegate onCoroutineEnd = null)
	{
		Instance.StartCoroutine(Instance.NewCoroutine(coroutine, coroutineTarget, onCoroutineEnd));

		return coroutine;
	}

	public static IEnumerator LaunchCoroutine(IEnumerator coroutine, float delay, GameObject coroutineTarget, EventDelegate onCoroutineEnd = null)
	{
		Instance.StartCoroutine(Instance.NewCoroutine(coroutine, delay, coroutineTarget, onCoroutineEnd));

		return coroutine;
	}

	public static IEnumerator LaunchCoroutine(IEnumerator coroutine)
	{
		Instance.StartCoroutine(Instance.NewCoroutine(coroutine));

		return coroutine;
	}

	public static IEnumerator LaunchCoroutine(IEnumerator coroutine, float delay)
	{
		Instance.StartCoroutine(Instance.NewCoroutine(coroutine, delay));
		return coroutine;
	}

	/// <summary>
	/// Stops any earlier run of the same enumerator on this manager, restarts it as a nested
	/// coroutine and waits for it to finish. The end event fires only if both an event and a target
	/// were given and the target still exists under Unity's null check.
	/// </summary>
	private IEnumerator NewCoroutine(IEnumerator coroutine, GameObject coroutineTarget, EventDelegate onCoroutineEnd = null)
	{
		Instance.StopCoroutine(coroutine);
		yield return Instance.StartCoroutine(coroutine);

		if (coroutineTarget != null && onCoroutineEnd != null)
			onCoroutineEnd.Fire();
	}

	private IEnumerator NewCoroutine(IEnumerator coroutine, float delay, GameObject coroutineTarget, EventDelegate onCoroutineEnd = null)
	{
		Instance.StopCoroutine(coroutine);

		// WaitForSeconds counts scaled game time, so a zero timeScale stalls the delay.
		yield return new WaitForSeconds(delay);
		yield return Instance.StartCoroutine(coroutine);

		if (onCoroutineEnd != null && coroutineTarget != null)
			onCoroutineEnd.Fire();
	}

	private IEnumerator NewCoroutine(IEnumerator coroutine, float delay)
	{
		Instance.StopCoroutine(coroutine);

		yield return new WaitForSeconds(delay);
		yield return Instance.StartCoroutine(coroutine);
	}

	/// <summary>
	/// This is an instance method, so callers go through Instance. A null enumerator is ignored.
	/// </summary>
	public void StopC(IEnumerator coroutine)
	{
		if (coroutine != null)
			Instance.StopCoroutine(coroutine);
	}

	public static void RunDelayed(float delay, Action funcToRun)
	{
		Instance.StartCoroutine(RunDelayedC(delay, funcToRun));
	}

	private static IEnumerator RunDelayedC(float delay, Action funcToRun)
	{
		yield return new WaitForSeconds(delay);
		if (funcToRun != null)
			funcToRun();
	}

	private IEnumerator NewCoroutine(IEnumerator coroutine)
	{
		Instance.StopCoroutine(coroutine);
		yield return Instance.StartCoroutine(coroutine);
	}

	public static void WaitForAnimEnd(Action onReady)
	{
		Instance.StartCoroutine(Instance.WaitForAnimEndC(onReady));
	}

	/// <summary>
	/// Waits while any counted animation, any popup animation or an active popup remains. If none
	/// is present at the start, onReady runs during the StartCoroutine call.
	/// </summary>
	private IEnumerator WaitForAnimEndC(Action onReady)
	{
		while (Global.animationCounter > 0 || PopupHelper.popupAnimationCount > 0 || PersistentSingleton<PopupHelper>.Instance.activePopup != null)
		{			
			yield return null;
		}

		onReady();
	}

	#endregion
}
