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
		Global.LateInit();

		EnergyManager.Init();
		DailyItemController.SetupNotif();
		DailyMissionManager.SetupNotif();
		DailyHuntingMissionHelper.SetupNotif();
		MissionSelectionController.SetupNotif();
		TapjoyManager.Init();
		Leaderboards.Init();
		SniperAppRater.Instance.Init();

		SpecialOfferManager.LoadPrefs();
		SpecialOfferManager.SetupNotif();
		SpecialOfferManager.LoadActiveOffer();
		SpecialOfferManager.TryActivateOffer();

		GameStatusHolder.gameStatus = GameStatus.Menu;

		Global.dataLoaded = true;

		UnityEngine.Debug.Log("Start: " + GameDataHolder.guns.Count + " guns, " + GameDataHolder.missions.Count + " missions, "
			+ GameDataHolder.enemies.Count + " enemies, " + GameDataHolder.shopItems.Count + " shop items; gold "
			+ PlayerData.gold + ", diamonds " + PlayerData.diamonds + ", energy " + PlayerData.energy + ", rank " + PlayerData.rank + ", session " + PlayerData.sessionCnt);

		SceneManager.LoadScene(MenuScene);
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
