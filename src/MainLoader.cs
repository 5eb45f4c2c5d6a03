using System.Collections;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start object of the first scene: creates the persistent managers, loads the saved player, the
/// content and the offers, then loads the menu scene.
/// </summary>
public class MainLoader : MonoBehaviour
{
	public const string MenuScene = "MenuNEW";

	/// <summary>
	/// Set by the debug starts of the menu and mission scenes; the real start leaves it false.
	/// </summary>
	public static bool debugStart;

	public int currentSelectedConfig;

	private void Start()
	{
		CreatePersistent<PlayerPrefsController>();
		CreatePersistent<SoundManager>();
		CreatePersistent<TimeManager>();
		CreatePersistent<PopupHelper>();
		CreatePersistent<SpriteManager>();
		CreatePersistent<SoundEnemyManager>();
		CreatePersistent<AdManager>();
		CreatePersistent<SwrveUserAttributesManager>();
		// The menu's video slider keeps itself across scene loads, as in MainMenuController's direct start.
		Instantiate(Resources.Load("InstantVideo"));

		PlayerPrefsController.Instance.Init();
		// The local save is read without counting as loaded; the sign-in's outcome loads the
		// prefs (PlayerPrefsController's sign-in callbacks), comparing them with the cloud's when
		// signed in.
		PlayerPrefsController.Instance.LoadPrefsLocal(false);
		PlayGameServices.attemptSilentAuthentication();

		Global.Init();

		ShopController.Init();

		MultiPadController.Instance.Init();

		FlowManager.Create();

		TutorialManager.Create();

		GameDataHolder.Init();
		// The sheets download in the background while the game runs, so their loader is kept
		// across the scene loads; each table reloads as its tab is saved.
		DontDestroyOnLoad(TSVLoader.Instance.gameObject);
		GameDataHolder.DownloadAllData();

		DailyItemController.SetupNotif();
		DailyMissionManager.SetupNotif();
		DailyHuntingMissionHelper.SetupNotif();
		MissionSelectionController.SetupNotif();
		TapjoyManager.Init();
		Leaderboards.Init();
		SniperAppRater.Instance.Init();

		SpecialOfferManager.LoadPrefs();
		SpecialOfferManager.SetupNotif();

		GameStatusHolder.gameStatus = GameStatus.Menu;

		Global.dataLoaded = true;

		// The sign-in answers while the menu is up, so the start ends from there.
		DontDestroyOnLoad(gameObject);
		StartCoroutine(EndOnTheLoadedSave());

		SceneManager.LoadScene(MenuScene);
	}

	/// <summary>
	/// The sign-in's outcome replaces the save read at the start, so what changes the save waits
	/// for it: the session count, the energy refilled over the time away and the special offers.
	/// </summary>
	private IEnumerator EndOnTheLoadedSave()
	{
		while (!Global.prefsLoaded)
		{
			yield return null;
		}

		Global.LateInit();

		EnergyManager.Init();

		SpecialOfferManager.LoadActiveOffer();
		SpecialOfferManager.TryActivateOffer();

		UnityEngine.Debug.Log("Start: " + GameDataHolder.guns.Count + " guns, " + GameDataHolder.missions.Count + " missions, "
			+ GameDataHolder.enemies.Count + " enemies, " + GameDataHolder.shopItems.Count + " shop items; gold "
			+ PlayerData.gold + ", diamonds " + PlayerData.diamonds + ", energy " + PlayerData.energy + ", rank " + PlayerData.rank + ", session " + PlayerData.sessionCnt);

		Destroy(gameObject);
	}

	/// <summary>
	/// The managers' prefabs are not in Resources, so each gets a new object under the persistent
	/// anchor, where PersistentSingleton finds it.
	/// </summary>
	private static void CreatePersistent<T>() where T : MonoBehaviour
	{
		if (FindObjectOfType<T>() == null)
		{
			GlobalHelper.SpawnScriptInstance<T>(PersistentAnchor.Get());
		}
	}
}
