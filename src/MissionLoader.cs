/*
 * Loading overlay for regular missions. Load fills the mission text, a hint and the enemy type,
 * then schedules Close. When MissionInitializer.OnEnd reports the level, the loader either shows
 * the target enemy in a presentation scene and waits for back before entering play, or goes
 * straight to play. Opening fires onShowCaseOpen until GoToGamePlay sets enableOpenEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public sealed class MissionLoader : BaseLoader
{
	public const string prefabName = "MissionLoaderPrefab";
	public StringLabel enemyInformation;
	public StringLabel missionDescription;
	public SpriteRenderer enemyTypeIcon;
	public Hint hint;
	public Sprite hunterIcon, preyIcon;
	public GameObject dinoPresentation;
	private System.Action onShowCaseOpen;
	public Transform[] dinoSpawnPos;
	public GameObject[] spawnGroups;
	bool enemyShowcase = true;


	public static void Load(Vector3 position, bool loadLevel, StringData objectiveText, bool withEnemyShowcase, System.Action onInitialized,
	                        System.Action onClosedAction = null, System.Action onLoadedAction = null, System.Action onLoaderOpen = null)
	{
		EventExtensions.EventExtensions.Fire(SoundMixerGroup.StartLoader);
		if (instance == null)
		{
			var prefab = Resources.Load(prefabName);
			var newObj = GameObject.Instantiate(prefab) as GameObject;
			instance = newObj.GetComponent<MissionLoader>();
			DontDestroyOnLoad(newObj);
		}
		else
		{
			instance.ResetEvents();
		}

		if (onClosedAction != null)
			instance.onClosed += onClosedAction;

		if (onLoaderOpen != null)
			instance.onLoaderOpen += onLoaderOpen;

		if (onLoadedAction != null)
			instance.onLoaded += onLoadedAction;

		// Closing starts loading the blank scene when loadLevel is set.
		if (loadLevel)
			instance.onClosed += instance.LoadBlank;


		MissionLoader missionLoader = instance as MissionLoader;
		MissionInitializer.OnEnd += missionLoader.OnLevelInitialized;

		missionLoader.enemyShowcase = withEnemyShowcase;

		missionLoader.missionDescription.UpdateTextAndSize(objectiveText);
		missionLoader.enemyInformation.UpdateTextAndSize(PlayerData.selectedMissionGameData.GetEnemyInformation());
		missionLoader.hint.RandomHint();

		instance.Invoke("SetEnemyType", 0);
		if (onInitialized != null)
			onInitialized();

		instance.Invoke("Close", 0.2f);
	}

	void SetEnemyType()
	{
		if (PlayerData.selectedMissionGameData.GetTargetType() == TypesOfEnemies.Hunter)
		{
			enemyTypeIcon.sprite = hunterIcon;
		}
		else
		{
			enemyTypeIcon.sprite = preyIcon;
		}
	}
	#region overrides
	public override void ResetEvents()
	{
		base.ResetEvents();
		// Also unsubscribes from MissionInitializer.OnEnd, so a reused loader is not subscribed
		// twice and DestroyLoader detaches it.
		MissionInitializer.OnEnd -= instance.OnLevelInitialized;
		onShowCaseOpen = null;
	}
	
	IEnumerator LaunchLevel()
	{
		// Short delay before the tutorial check and opening the cover; input returns only after
		// Open is called.
		yield return new WaitForSeconds(0.3f);

		GameController.instance.CheckTutorialOnLoader();
		Open();
	
		Global.inputEnabled = true;
	}

	public override void OnLevelInitialized(GameObject prefab, int index)
	{
		if (enemyShowcase)
		{
			CreateEnemyShowcase(prefab, index);
			StartCoroutine(LaunchLevel());
		}
		else
		{
			GoToGamePlay();
		}
		
		// The end-of-loader sound event fires in both branches.
		EventExtensions.EventExtensions.Fire(SoundMixerGroup.EndLoader);

	}
	#endregion

	public sealed override void OnStoneOpened()
	{
		if (enableOpenEvent)
		{
			if (onLoaderOpen != null)
				onLoaderOpen();
		}
		else
		{
			if (onShowCaseOpen != null)
				onShowCaseOpen();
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

	void EnableBackButton()
	{
		// Back presses during the showcase lead into GoToGamePlay; the null assignment first drops
		// any earlier handler.
		GameController.instance.backActionEnabled = true;
		Global.onBackAction = null;
		Global.onBackAction = GoToGamePlay;
	}

	void CreateEnemyShowcase(GameObject prefab, int index)
	{
		RenderSettings.fog = true;
		// Back is enabled only once the cover has opened on the showcase, through onShowCaseOpen.
		onShowCaseOpen += EnableBackButton;
		dinoPresentation.SetActive(true);
		var go = Instantiate(prefab) as GameObject;
		NavPointEnemyController script = go.GetComponent<NavPointEnemyController>();
		script.properties.DisableOutline();
		// All spawnGroups are hidden and only the group holding dinoSpawnPos[index] is shown;
		// index must be within dinoSpawnPos.
		for (int i = 0; i < spawnGroups.Length; i++)
			spawnGroups[i].SetActive(false);
		script.isShowcase = true;
		script.properties.EnableRealTimeShadows();
		script.transform.parent = dinoSpawnPos[index];
		script.transform.ResetAll();
		dinoSpawnPos[index].parent.gameObject.SetActive(true);
	}

	void HideEnemyShowcase()
	{
		dinoPresentation.SetActive(false);
	}

	public override void Continue()
	{
		Invoke(continueAction, 0);
	}

	void GoToGamePlay()
	{
		Global.onBackAction = null;
		Global.inputEnabled = false;
		GameController.instance.backActionEnabled = false;
		// From here, openings fire onLoaderOpen instead of onShowCaseOpen.
		enableOpenEvent = true;

		if (enemyShowcase)
		{
			// With a showcase the cover closes over it: once it shuts, the game starts and the
			// presentation hides, and the following open restores control and destroys the loader.
			onClosed += GameController.instance.StartGame;
			onLoaderOpen += GameController.instance.EnableControl;

			if (enemyShowcase)
				onClosed += HideEnemyShowcase;

			onLoaderOpen += DestroyLoader;

			Close();
		}
		else
		{
			// Without a showcase the game starts now, and control and destruction wait for the
			// next open.
			GameController.instance.StartGame();
			
			onLoaderOpen += GameController.instance.EnableControl;
			onLoaderOpen += DestroyLoader;
		}
	}
}
