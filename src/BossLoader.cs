/*
 * Loading overlay for boss missions that shows six boss avatars with progress, then either
 * presents a spawned copy of the boss in a camera sequence or goes straight to play. Load fills
 * the avatars and schedules Close; MissionInitializer.OnEnd then calls OnLevelInitialized, which
 * opens the cover. PlayBossAnim and BossAnimationEnd run the presentation and hand over to the
 * real boss before the loader destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class BossLoader : BaseLoader
{
	public const string prefabName = "BossLoaderPrefab";
	/// <summary>
	/// Indexed by boss type 0 to 4, which SetBossData and PlayAvatarAnim derive from boss IDs 22 to
	/// 26.
	/// </summary>
	public BossAvatarData[] bossAvatarsData;
	[System.Serializable]
	public class BossAvatarData
	{
		public Sprite sprite;
		public AnimationClip animationClip;
	}
	public BossAvatar[] avatars;
	/// <summary>
	/// Boss ID shown in each avatar slot; slots whose ID was not recognized stay 0.
	/// </summary>
	private int[] avatarNumbers;
	public GameObject objectiveHolder;
	public LoaderProgressMask mask;
	Vector3 progressPosition;
	public StringLabel objectiveLoaderLabel;
	public Hint hint;
	private System.Action onShowCaseOpen;
	bool enemyShowcase = true;
	NavPointEnemyController gameBossController;
	NavPointEnemyController loaderBossController;
	runRawrrrSloMo runAndRawr;
	GameObject bossCam;
	public GameObject bossCamHolder;
	public GameObject runAndRawrrrSlomo;
	public GameObject loaderCamera;
	private bool isOpened;


	public static void Create()
	{
		var prefab = Resources.Load(prefabName);
		var newObj = GameObject.Instantiate(prefab) as GameObject;
		instance = newObj.GetComponent<BossLoader>();
		DontDestroyOnLoad(newObj);
	}


	public static void Load(Vector3 position, bool loadLevel, int[] bossIDs, int currentBoss, StringData objectiveText, bool withEnemyShowcase, System.Action onInitialized,
	                        System.Action onClosedAction = null, System.Action onLoadedAction = null, System.Action onLoaderOpen = null)
	{
		// An existing loader is reused with its callbacks cleared instead of being rebuilt.
		if (instance == null)
		{
			Create();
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

		BossLoader bossLoader = instance as BossLoader;

		// When loadLevel is set, closing the cover starts loading the blank scene.
		if (loadLevel)
			instance.onClosed += bossLoader.SaveLoadBlank;

		MissionInitializer.OnEnd += bossLoader.OnLevelInitialized;

		bossLoader.enemyShowcase = withEnemyShowcase;

		bossLoader.avatarNumbers = new int[6];
		// Slots before currentBoss are completed, the slot at currentBoss is current and later
		// ones are hidden; with currentBoss 2, slots 0 and 1 are complete, 2 is current, 3 to 5
		// are hidden. bossIDs needs at least six entries.
		for (int i = 0; i < 6; i++)
		{
			BossAvatar.AvatarStatus status;
			if (i < currentBoss)
				status = BossAvatar.AvatarStatus.Completed;
			else if (i == currentBoss)
				status = BossAvatar.AvatarStatus.Current;
			else
				status = BossAvatar.AvatarStatus.Hidden;

			bossLoader.SetBossData(i, bossIDs[i], status);
		}

		bossLoader.objectiveLoaderLabel.UpdateTextAndSize(objectiveText);
		bossLoader.hint.RandomHint();

		if (onInitialized != null)
			onInitialized();

		// The cover closes 0.2 s later, after the callbacks above are registered.
		instance.Invoke("Close", 0.2f);
	}

	void SaveLoadBlank()
	{
		LoadBlank();
	}


	public override void OnStoneOpened()
	{
		// enableOpenEvent, set by Open and GoToGamePlay, chooses onLoaderOpen; while it is false
		// only onShowCaseOpen fires.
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
		enableOpenEvent = true;
		// isOpened lets the open animation play only once for this loader, even if Open is called
		// again.
		if (!isOpened)
		{
			PlayAnim(openAnimName);

			isOpened = true;
		}
	}

	public override void Close()
	{
		PlayAnim(closeAnimName);
		PersistentSingleton<SoundManager>.Instance.PlayStoneMotion();
	}

	public override void OnLevelInitialized(GameObject prefab, int index)
	{		
		gameBossController = SpawnController.instance.GetFirstTargetEnemyController();

		// The showcase uses its own copy of the boss prefab; the real boss stays hidden until
		// BossAnimationEnd or GoToGamePlay reactivates it.
		if (enemyShowcase)
		{
			var go = Instantiate(prefab) as GameObject;
			loaderBossController = go.GetComponent<NavPointEnemyController>();
			loaderBossController.isShowcase = true;
			loaderBossController.transform.localScale = Vector3.one;
			gameBossController.gameObject.SetActive(false);
			gameBossController.isShowcase = false;	
			Weapon.instance.gunViewCamera.gameObject.SetActive(false);
			Open();

		}
		else
		{
			GoToGamePlay();
		}
	}

	void GoToGamePlay()
	{
		gameBossController.gameObject.SetActive(true);
		gameBossController.isShowcase = false;
		gameBossController.Init();
		
		Global.onBackAction = null;
		Global.inputEnabled = false;
		GameController.instance.backActionEnabled = false;
		enableOpenEvent = true;

		GameController.instance.StartGame();

		// Control and destruction wait for the next open event, which fires onLoaderOpen because
		// enableOpenEvent is now true.
		onLoaderOpen += GameController.instance.EnableControl;
		onLoaderOpen += DestroyLoader;
	}



	public void PlayAvatarAnim(int no)
	{
		int bossType = -1;
		// Same ID-to-type mapping as SetBossData; unknown IDs play nothing.
		switch (avatarNumbers[no])
		{
		case 22:
			bossType = 0;
			break;
		case 23:
			bossType = 1;
			break;
		case 24:
			bossType = 2;
			break;
		case 25:
			bossType = 3;
			break;
		case 26:
			bossType = 4;
			break;
		}

		if (bossType != -1)
			avatars[no].PlayAnim(bossAvatarsData[bossType].animationClip);
	}

	public override void Continue()
	{
		// Runs the step named in continueAction; PlayBossAnim sets it to BossAnimationEnd.
		Invoke(continueAction, 0);
	}

	void PlayBossAnim()
	{
		if (enemyShowcase)
		{
			var bossSpawnTransform = MissionInitializer.instance.spawnHolder.bossSpawnPos;
			
			continueAction = "BossAnimationEnd";
			
			loaderBossController.transform.position = loaderBossController.desiredPosition = bossSpawnTransform.position;
			loaderBossController.transform.rotation = loaderBossController.desiredRotation = bossSpawnTransform.rotation;
			
			loaderBossController.MoveWithAnim();
			
			bossCam = Instantiate(bossCamHolder) as GameObject;
			var script = bossCam.GetComponent<BossPresentation>();
			
			loaderBossController.SetAnimatorBool("Rawrrr", true);
			loaderBossController.isBossPresentation = true;

			script.StartBossAnimation(bossSpawnTransform, BossAnimationEnd, loaderBossController);

			// Input and the back button are turned on here so a tap or back press jumps straight
			// to BossAnimationEnd.
			Global.inputEnabled = true;
			GameController.instance.backActionEnabled = true;
			Global.onBackAction = BossAnimationEnd;
			Global.anyKeyAction = BossAnimationEnd;
		}
	}		
	
	void BossAnimationEnd()
	{
		Global.inputEnabled = false;
		Global.onBackAction = null;
		Global.anyKeyAction = null;
		
		gameBossController.gameObject.SetActive(true);
		gameBossController.isShowcase = false;
		gameBossController.Init();

		Weapon.instance.gunViewCamera.gameObject.SetActive(true);

		if (enemyShowcase)
		{
			bossCam.SetActive(false);
			Destroy(loaderBossController.gameObject);
		}
		GUIController.QuickFadeOut();
		GUIController.BossFadeIn(GameController.instance.EnableControl);

		PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Global, 1f);
		GameController.instance.StartGame();
		
		// DestroyLoader clears the callbacks; OnDestroy then re-enables input.
		DestroyLoader();
	}

	public void SetBossData(int avatarNo, int bossNo, BossAvatar.AvatarStatus status)
	{
		if (status == BossAvatar.AvatarStatus.Current)
		{
			// The objective marker moves onto the current avatar, and its position in the mask's
			// local space is kept for StartMovingMask.
			objectiveHolder.transform.parent = avatars[avatarNo].transform;
			objectiveHolder.transform.localPosition = Vector3.zero;
			progressPosition = mask.transform.InverseTransformPoint(objectiveHolder.transform.position);
		}
		int bossType = -1;
		switch (bossNo)
		{
		case 22:
			bossType = 0;
			break;
		case 23:
			bossType = 1;
			break;
		case 24:
			bossType = 2;
			break;
		case 25:
			bossType = 3;
			break;
		case 26:
			bossType = 4;
			break;
		}

		if (bossType != -1)
		{
			avatars[avatarNo].SetData(bossAvatarsData[bossType].sprite, status);
			avatarNumbers[avatarNo] = bossNo;
		}
	}

	void StartMovingMask()
	{
		mask.MoveMask(progressPosition);
	}
}
