/*
 * Plain loading cover: Load closes it at once, and Continue later runs the step named by
 * continueAction, such as GoToMenu or GoToGamePlay, which set enableOpenEvent and destroy the
 * loader on the next open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class StoneLoader : BaseLoader
{
	public const string prefabName = "LoaderPrefab";

	public GameObject stoneTop;
	public GameObject stoneBottom;

	public static void Load(Vector3 position, bool loadLevel, System.Action onClosedAction = null, System.Action onLoaderOpen = null)
	{
		if (instance == null)
		{
			var prefab = Resources.Load(prefabName);
			var newObj = GameObject.Instantiate(prefab) as GameObject;
			instance = newObj.GetComponent<StoneLoader>();
			DontDestroyOnLoad(newObj);
		}
		else
		{
			instance.ResetEvents();
		}

		// Subscribed before onClosedAction, so the blank-scene load is requested first.
		if (loadLevel)
			instance.onClosed += instance.LoadBlank;

		if (onClosedAction != null)
			instance.onClosed += onClosedAction;

		if (onLoaderOpen != null)
			instance.onLoaderOpen += onLoaderOpen;

		instance.Close();
	}

	public override void OnLevelInitialized(GameObject prefab, int index)
	{
	}


	public override void OnStoneOpened()
	{
		// Openings are silent until one of the Go methods sets enableOpenEvent.
		if (enableOpenEvent)
		{
			if (onLoaderOpen != null)
				onLoaderOpen();
		}
	}
	

	public override void Open()
	{
		PlayAnim(openAnimName);
	}
	
	public override void Close()
	{
		PlayAnim(closeAnimName);
		PersistentSingleton<SoundManager>.Instance.PlayStoneMotion();
	}

	
	void GoToPostGame()
	{
		enableOpenEvent = true;
		onLoaderOpen += DestroyLoader;
		Open();

	}

	public override void Continue()			
	{
		Invoke(continueAction, 0);
	}

	
	
	void GoToMenu()
	{
		enableOpenEvent = true;
		// The cover reopens only after the next scene load is reported through onLoaded.
		onLoaded += Open;
		onLoaderOpen += DestroyLoader;
	}
	
	void GoToGamePlay()
	{
		// Setup runs 0.4 s later through OpenDelayed.
		Invoke("OpenDelayed", 0.4f);
	}

	void OpenDelayed()
	{
		enableOpenEvent = true;
		onLoaderOpen += GameController.instance.EnableControl;
		onLoaderOpen += DestroyLoader;
		GameController.instance.StartGame();
	}
}
