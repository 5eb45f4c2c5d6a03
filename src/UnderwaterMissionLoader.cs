/*
 * Runs the underwater mission loading screen as a single instance that persists across scene
 * loads. Load creates or resets that instance, wires the caller's callbacks, fills in the texts
 * and hint, and plays the close animation after 0.2 s. When MissionInitializer reports the level
 * ready, the loader either shows an enemy showcase and reopens, waiting for the back action, or
 * goes straight to gameplay. GoToGamePlay rewires the callbacks so that the next close starts the
 * game and the next open enables control and destroys the loader.
 */
using System;
using UnityEngine;



public sealed class UnderwaterMissionLoader : BaseLoader
{
	public const string prefabName = "MissionLoaderPrefab_Underwater";
	public StringLabel enemyInformation;
	public StringLabel missionDescription;
	public SpriteRenderer enemyTypeIcon;
	public Hint hint;
	public GameObject dinoPresentation;
	Action onShowCaseOpen;
	public Transform[] dinoSpawnPos;
	public Sprite hunterIcon;
	public Sprite preyIcon;

	bool enemyShowcase = true;

	public static void Load(Vector3 position, bool loadLevel, StringData objectiveText, bool withEnemyShowcase, Action onInitialized, Action onClosedAction = null, Action onLoadedAction = null, Action onLoaderOpen = null)
	{
		//Initialize a new instance of the loader if there's no one
		if(instance == null)
        {
			var loader = Instantiate(Resources.Load(prefabName)) as GameObject;
			instance = loader.GetComponent<UnderwaterMissionLoader>();
			DontDestroyOnLoad(loader);
        }
		else
        {
			// Reusing the loader clears callbacks left by the previous load, including its
			// MissionInitializer handler, so they do not stack up.
			instance.ResetEvents();
        }

		//Complete all the assignments for parameterized events
		if(onClosedAction != null)
        {
			instance.onClosed += onClosedAction;
        }
		if(onLoaderOpen != null)
        {
			instance.onLoaderOpen += onLoaderOpen;
        }
		if (onLoadedAction != null)
		{
			instance.onLoaded += onLoadedAction;
		}
		if(loadLevel)
        {
			instance.onClosed += instance.LoadBlank;
        }

		var loaderInstance = instance as UnderwaterMissionLoader;

		MissionInitializer.OnEnd += loaderInstance.OnLevelInitialized;
		loaderInstance.enemyShowcase = withEnemyShowcase;

		//configure the mission objective description
		loaderInstance.missionDescription.UpdateTextAndSize(objectiveText);
		//configure the enemy description
		loaderInstance.enemyInformation.UpdateTextAndSize(PlayerData.selectedMissionGameData.GetEnemyInformation());
		//configure the hint
		loaderInstance.hint.RandomHint();

		// Invoke with a zero delay defers setting the icon instead of running it inline.
		instance.Invoke("SetEnemyType", 0f);

		if(onInitialized != null)
        {
			onInitialized();
        }

		//Normally begin the loading
		instance.Invoke("Close", 0.2f);
	}

	void SetEnemyType()
    {
		if(PlayerData.selectedMissionGameData.GetTargetType() == TypesOfEnemies.Hunter)
        {
			enemyTypeIcon.sprite = hunterIcon;
        }
		else
        {
			enemyTypeIcon.sprite = preyIcon;
        }
		
    }

	public override void ResetEvents()
	{
		base.ResetEvents();
		// This unsubscribes the handler that Load adds, so each load holds only one subscription.
		MissionInitializer.OnEnd -= instance.OnLevelInitialized;
		onShowCaseOpen = null;
	}

	public override void OnLevelInitialized(GameObject prefab, int index)
	{
		if (enemyShowcase)
		{
			CreateEnemyShowcase(prefab, index);
			GameController.instance.CheckTutorialOnLoader();
			Open();
			// Input is enabled so the player can use the back action to leave the showcase.
			Global.inputEnabled = true;
		}
		else
		{
			GoToGamePlay();
		}
	}

	public override void OnStoneOpened()
	{
		// Until GoToGamePlay sets enableOpenEvent, opening the showcase runs onShowCaseOpen, which
		// enables the back button.
		if (enableOpenEvent)
		{
			if (onLoaderOpen != null)
			{
				onLoaderOpen();	
			}
		}
		else
		{
			if (onShowCaseOpen != null)
			{
				onShowCaseOpen();
			}
		}
	}

	public override void Open()
	{
		PlayAnim(openAnimName);
		SoundManager.Instance.PlayStoneMotion();
	}

	public override void Close()
	{
		PlayAnim(closeAnimName);
	}

	void EnableBackButton()
	{
		GameController.instance.backActionEnabled = true;
		Global.onBackAction = null;
		// From this point, the back action leaves the showcase and proceeds to gameplay.
		Global.onBackAction = GoToGamePlay;
	}

	void CreateEnemyShowcase(GameObject prefab, int index)
	{
		RenderSettings.fog = true;
		
		onShowCaseOpen += EnableBackButton;
		
		dinoPresentation.SetActive(true);
		
		var obj = Instantiate(prefab);

		var enemy = obj.GetComponent<NavPointEnemyController>();
		enemy.isShowcase = true;

		enemy.properties.EnableRealTimeShadows();

		// The enemy is placed under the spawn point chosen by the index MissionInitializer passed
		// in.
		enemy.transform.parent = dinoSpawnPos[index];
		enemy.transform.ResetAll();
	}

	void HideEnemyShowcase()
	{
		dinoPresentation.SetActive(false);
	}

	public override void Continue()
	{
		Invoke(continueAction, 0f);
	}

	void GoToGamePlay()
	{
		Global.onBackAction = null;
		Global.inputEnabled = false;
		GameController.instance.backActionEnabled = false;
		
		// This makes the next OnStoneOpened raise onLoaderOpen, which now enables control and
		// destroys the loader.
		enableOpenEvent = true;
		if (enemyShowcase)
		{
			onClosed += GameController.instance.StartGame;
			onLoaderOpen += GameController.instance.EnableControl;

			if (enemyShowcase)
			{
				onClosed += HideEnemyShowcase;
			}

			onLoaderOpen += DestroyLoader;

			Close();
		}
		else
		{
			// Without a showcase, the game starts immediately, and control and destruction wait
			// for the next open event.
			GameController.instance.StartGame();
			onLoaderOpen += GameController.instance.EnableControl;
			onLoaderOpen += DestroyLoader;
		}
	}
}
