/*
 * Base for loading overlays shared through one static instance that survives scene loads and
 * reports progress by three callbacks: onClosed once the cover shuts, onLoaderOpen once it
 * reopens, and onLoaded when an async scene load finishes. Subclasses animate Close and Open; here
 * both only fire the callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public abstract class BaseLoader : MonoBehaviour
{
	public System.Action onClosed;
	public System.Action onLoaderOpen;
	public System.Action onLoaded;
	/// <summary>
	/// Shared by all subclasses; OnDestroy sets it back to null.
	/// </summary>
	public static BaseLoader instance;
	public string openAnimName;
	public string closeAnimName;
	public Animation loaderAnimation;
	private AsyncOperation operation;
	public Transform loaderCameraTr;
	protected bool enableOpenEvent;
	protected string continueAction;

	abstract public void OnLevelInitialized(GameObject prefab, int index);

	public void SetContinueAction(string methodName)
	{
		continueAction = methodName;
	}

	public virtual void ResetEvents()
	{
		onClosed = null;
		onLoaderOpen = null;
		onLoaded = null;
	}

	protected void DestroyLoader()
	{
		ResetEvents();
		Destroy(gameObject);

	}

	protected virtual void OnDestroy()
	{
		instance = null;
		// Destroying the loader re-enables input, undoing WaitForLevelLoad.
		Global.inputEnabled = true;
	}

	public void LoadBlank()
	{
		// Unsubscribes itself so the blank scene is requested only once.
		instance.onClosed -= instance.LoadBlank;
		StartCoroutine(StartLoadingBlankLevel());
	}

	IEnumerator StartLoadingBlankLevel()
	{
		// Waits for a pending save, at most Constants.saveWaitTime seconds, then loads anyway.
		float timer = Constants.saveWaitTime;
		while (PlayerPrefsController.saveInProgress && timer > 0)
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		SceneManager.LoadSceneAsync("Blank");
	}

	public void LoadLevel(string levelToLoad)
	{
		operation = SceneManager.LoadSceneAsync(levelToLoad);
		StartCoroutine(instance.WaitForLevelLoad());
	}

	protected void PlayAnim(string animName)
	{
		loaderAnimation.Play(animName);
	}

	IEnumerator WaitForLevelLoad()
	{
		// Polled every 0.1 s; onLoaded fires once the scene has fully loaded.
		Global.inputEnabled = false;
		// Wait until the level finish is loaded
		while (!operation.isDone)
			yield return new WaitForSeconds(0.1f);

		if (onLoaded != null)
			onLoaded();
	}

	private void OnClosed()
	{
		OnStoneClosed();
	}

	public virtual void OnStoneClosed()
	{
		if (onClosed != null)
			onClosed();
	}

	public virtual void Continue()
	{

	}

	private void OnOpened()
	{
		OnStoneOpened();
	}

	public virtual void OnStoneOpened()
	{
		if (onLoaderOpen != null)
			onLoaderOpen();

	}

	public virtual void Close()
	{
		OnStoneClosed();
	}

	public virtual void Open()
	{
		OnStoneOpened();
	}

	public void PlayStoneSound()
	{
	}
}
