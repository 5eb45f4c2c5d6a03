/*
 * Keeps the player's whole save state in one static PrefsContainer and moves it, as JSON, between
 * PlayerPrefs and, when Global.googleDrive is set and the device is connected, two Play Games
 * snapshots. The short snapshot holds "xp;boss;mission;timestamp" and the full one holds the JSON.
 * Loading first fetches the short snapshot and compares it with the local short record: if they
 * differ, a popup lets the player pick local or cloud, otherwise the full snapshot is fetched.
 * Every load path ends in LoadPrefsLate, which deserializes tmpJson or builds defaults and sets
 * Global.prefsLoaded. Init must run before loading, since snapshot results arrive only through the
 * GPGManager callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MIVEFEN.LitJson;
using System.Text;
using Prime31;
using MIVEFEN.ProjectModificators;

/// <summary>
/// Used to control player's preferences saving/loading
/// </summary>
public class PlayerPrefsController : PersistentSingleton<PlayerPrefsController>
{
    /// <summary>
    /// Keys used to save by PlayerPrefs
    /// </summary>
    public const string bountyProgress = "BountyProgressPrefs", bountyUnlock = "BountyUnlockPrefs", maxEnergyPrefs = "MaxEnergyPrefs", timeSpentInGamePrefs = "TimeSpentInGamePrefs",
    ACTUAL_DAILY_HUNT_NO_PREFS_STRING = "daily_hunt" + ".actual_No";

    /// <summary>
    /// Guards Init so that each GPGManager event handler is added only once.
    /// </summary>
    public static bool init;
    public static int versionCode;
    /// <summary>
    /// Class holding all the data
    /// </summary>
    public static PrefsContainer prefsContainer;
    /// <summary>
    /// lateSave stays true while a deferred save is pending. forceSave makes the next accepted
    /// SavePrefs write at once. saveInProgress is true from a snapshot save request until a save
    /// callback clears it. saveLock blocks canSave.
    /// </summary>
    public static bool lateSave, saveInProgress, forceSave, saveLock;
    /// <summary>
    /// Refreshed on every SavePrefs call that passes canSave, even when a deferred save is already
    /// pending.
    /// </summary>
    public static float lastSaveTime;

    /// <summary>
    /// In seconds; LateSaveC compares it with the time elapsed since lastSaveTime.
    /// </summary>
    public float waitTime = 10;
    /// <summary>
    /// Each name is used both as a Play Games snapshot name and as a PlayerPrefs key.
    /// </summary>
    public static string shortPrefsName = "ShortSnapShot", fullPrefsName = "FullSnapShot";

    public string saveText, localPrefsJson;

    /// <summary>
    /// Set when the cloud short record carries a timestamp later than now. The next QuickSavePrefs
    /// on the cloud path deletes both snapshots before writing.
    /// </summary>
    bool deleteDrivePrefs;
    /// <summary>
    /// Set when the player picks the cloud save; local copies are removed once its data arrives.
    /// </summary>
    bool clearLocalOnLoad;
    /// <summary>
    /// Tells LoadSnapshotSucceeded whether the reply belongs to the short snapshot (progress) or
    /// the full one (data).
    /// </summary>
    public LoadDataType loadDataType;
    /// <summary>
    /// JSON staged by the loaders for LoadPrefsLate to parse; an empty string means no save was
    /// found.
    /// </summary>
    static string tmpJson;

    public static bool canSave
    {
        get
        {
            // Saving is allowed only outside GameStatus.Ingame, after the ShootAndKill tutorial
            // step is done, and while saveLock is false.
            return !saveLock && GameStatusHolder.gameStatus != GameStatus.Ingame && TutorialManager.StepIsDone(TutorialStep.ShootAndKill);
        }
    }

    internal static void DebugPrefs()
    {
        SaveLog(JsonMapper.ToJson(prefsContainer));
    }

    public enum LoadDataType
    {
        progress,
        data
    }

    public static void SaveLog(string sb)
    {
    }

    /// <summary>
    /// LoadPrefs and the save methods depend on these handlers to receive the results of Play Games
    /// snapshot calls.
    /// </summary>
    public void Init()
    {
        if (init) return;
        GPGManager.loadSnapshotFailedEvent += LoadSnapshotFailed;
        GPGManager.loadSnapshotSucceededEvent += LoadSnapshotSucceeded;
        GPGManager.saveSnapshotFailedEvent += SaveSnapshotFailed;
        GPGManager.saveSnapshotSucceededEvent += SaveSnapshotSucceeded;
        GPGManager.authenticationFailedEvent += AuthenticationFailed;
        GPGManager.authenticationSucceededEvent += AuthenticationSucceeded;
        init = true;
    }

    /// <summary>
    /// Loads the preferences.
    /// </summary>
    public void LoadPrefs()
    {
        if (Global.googleDrive && Device.IsConnected())
        {
            // A signed-out player is loaded from the local copy, and no snapshot call is made.
            if (!PlayGameServices.isSignedIn())
            {
                LoadPrefsLocal();
            }
            else
            {
                // Set before the request, because the reply comes back later through
                // LoadSnapshotSucceeded.
                loadDataType = LoadDataType.progress;
                PlayGameServices.loadSnapshot(shortPrefsName);
            }
        }
        else
        {
            LoadPrefsLocal();
        }
    }

    /// <summary>
    /// Loads the preferences late.
    /// </summary>
    /// <param name="setLoaded">If set to <c>true</c> set loaded.</param>
    public void LoadPrefsLate(bool setLoaded = true)
    {
        // With no saved JSON, a fresh container is built. Its Init also resets gold and diamonds
        // through PlayerData.
        if (tmpJson == string.Empty)
        {
            prefsContainer = new PrefsContainer();
            prefsContainer.Init();
        }
        else
        {
            // Gold and diamonds are copied from the loaded container into PlayerData; the
            // container fields alone don't update them.
            prefsContainer = JsonMapper.ToObject<PrefsContainer>(tmpJson);
            PlayerData.SetGold(prefsContainer.gold, false);
            PlayerData.SetDiamonds(prefsContainer.diamonds, false);
            // Check if ADS are available

            AdManager.AdsAvailable = prefsContainer.AdsAvailable;
        }

        // Passing false lets a caller load data without flagging it. Global.prefsLoaded gates
        // QuickSavePrefs in SavePrefs, lets LateSaveC finish, and stops the authentication
        // callbacks from reloading.
        if (setLoaded)
            Global.prefsLoaded = true;
    }

    /// <summary>
    /// Quick save
    /// </summary>
	public void SavePrefs()
    {
        if (canSave)
        {
            // While a deferred save is pending, further calls only push lastSaveTime forward and
            // start nothing new.
            if (!lateSave)
            {
                lateSave = true;
                if ((!PlayerPrefsController.Instance && Global.prefsLoaded) || forceSave)
                {
                    // forceSave is consumed here. Even on this immediate path, nothing is written
                    // until Global.prefsLoaded is true, and lateSave is released right away.
                    forceSave = false;
                    if (Global.prefsLoaded)
                        QuickSavePrefs();
                    lateSave = false;
                }
                else
                {
                    // Otherwise the save is deferred to the coroutine, which clears lateSave once
                    // it has written.
                    LateSave();
                }
            }
            lastSaveTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Quick save
    /// </summary>
	public void QuickSavePrefs()
    {
        saveText = JsonMapper.ToJson(prefsContainer);
        prefsContainer.timestamp = DateTime.Now.ToEpochTime();

        // Builds the four-field short record, for example xp 1200, boss 3 and mission 7 give
        // "1200;3;7;" followed by the timestamp. LoadSnapshotSucceeded compares records only when
        // each splits into exactly four parts.
        string smallPrefs = string.Format("{0};{1};{2};{3}", prefsContainer.xp, prefsContainer.latestBossUnlockedID, prefsContainer.latestMissionUnlockedID, prefsContainer.timestamp);
        if (Global.googleDrive && Device.IsConnected())
        {

            byte[] stateData = Encoding.UTF8.GetBytes(saveText);
            byte[] stateDataProgress = Encoding.UTF8.GetBytes(smallPrefs);
            // Consumes the flag, so the snapshot deletion happens at most once per flagging.
            if (deleteDrivePrefs)
            {
                deleteDrivePrefs = false;
                PlayGameServices.deleteSnapshot(shortPrefsName);
                PlayGameServices.deleteSnapshot(fullPrefsName);
            }
            // Each save callback clears this flag, so it drops as soon as either of the two
            // snapshot saves reports back.
            saveInProgress = true;
            PlayGameServices.saveSnapshot(shortPrefsName, true, stateDataProgress, "Sniper short save game.", GPGSnapshotConflictPolicy.MostRecentlyModified);
            PlayGameServices.saveSnapshot(fullPrefsName, true, stateData, "Sniper full save game.", GPGSnapshotConflictPolicy.MostRecentlyModified);
        }
        // Local copies are written on every call, whether or not the cloud path was taken, so the
        // local short record follows the last save.
        PlayerPrefs.SetString(shortPrefsName, smallPrefs);
        PlayerPrefs.SetString(fullPrefsName, saveText);
    }

    public static void ClearGPS()
    {
        PlayGameServices.deleteSnapshot(shortPrefsName);
        PlayGameServices.deleteSnapshot(fullPrefsName);
    }

    /// <summary>
    /// Stops any pending coroutine before starting a new one, so only one deferred save is ever
    /// queued.
    /// </summary>
    public void LateSave()
    {
        if (lateSaveC != null)
            StopCoroutine(lateSaveC);
        lateSaveC = LateSaveC();
        StartCoroutine(lateSaveC);
    }

    System.Collections.IEnumerator lateSaveC;
    IEnumerator LateSaveC()
    {
        // Waits at least one second, then checks once per second; the loop can end only when
        // Global.prefsLoaded is true.
        yield return new WaitForSeconds(1f);
        int retries = 0;
        while (Time.unscaledTime - lastSaveTime < waitTime && retries > 3 || !Global.prefsLoaded)
        {
            yield return new WaitForSeconds(1f);
            retries++;
        }
        QuickSavePrefs();
        // Releasing lateSave lets the next SavePrefs schedule a new save.
        lateSave = false;
        yield return null;
    }

    /// <summary>
    /// Callback for google play snapshots
    /// </summary>
    /// <param name="json">Json.</param>
    public void LoadSnapshotSucceeded(GPGSnapshot json)
    {
        if (loadDataType == LoadDataType.progress)
        {
            string[] driveProgress = System.Text.Encoding.UTF8.GetString(json.snapshotData).Split(';');
            // With no local record, GetString returns the empty default, which splits into one
            // element. A missing local record therefore falls to the branch below that trusts the
            // cloud.
            string[] localProgress = PlayerPrefs.GetString(shortPrefsName, string.Empty).Split(';');
            SaveLog("DRIVE " + System.Text.Encoding.UTF8.GetString(json.snapshotData));
            SaveLog("LOCAL " + PlayerPrefs.GetString(shortPrefsName, string.Empty));
            if (driveProgress.Length == 4 && localProgress.Length == 4)
            {
                int _xpLocal = Convert.ToInt32(localProgress[0]);
                int _xpDrive = Convert.ToInt32(driveProgress[0]);
                int _bossLocal = Convert.ToInt32(localProgress[1]);
                int _bossDrive = Convert.ToInt32(driveProgress[1]);
                int _missionLocal = Convert.ToInt32(localProgress[2]);
                int _missionDrive = Convert.ToInt32(driveProgress[2]);
                long _dateLocal = Convert.ToInt32(localProgress[3]);
                long _dateDrive = Convert.ToInt32(driveProgress[3]);

                // A cloud timestamp later than the device clock marks both snapshots for deletion
                // on the next quick save.
                if (_dateDrive > DateTime.Now.toEpochTime())
                {
                    deleteDrivePrefs = true;
                }
                // Only xp, boss and mission are compared; timestamps never decide the outcome.
                // Boss IDs are passed minus one, so a stored 4 is passed as 3.
                if (_xpLocal != _xpDrive || _bossLocal != _bossDrive || _missionLocal != _missionDrive)
                {
                    ShowConflictPopup(_xpLocal, _bossLocal-1, _missionLocal, Prime31.DateTimeExtensions.fromEpochTime(_dateLocal), _xpDrive, _bossDrive-1, _missionDrive, Prime31.DateTimeExtensions.fromEpochTime(_dateDrive));
                }
                else
                {
                    // When the records match, the full snapshot is fetched. Its reply comes back
                    // through this method with loadDataType set to data.
                    loadDataType = LoadDataType.data;
                    PlayGameServices.loadSnapshot(fullPrefsName);
                }
            }
            else if (driveProgress.Length == 4 && localProgress.Length != 4)
            {
                // No local short record exists, so the cloud full snapshot is fetched without
                // asking the player.
                int _dateDrive = Convert.ToInt32(driveProgress[3]);
                if (_dateDrive > DateTime.Now.toEpochTime())
                {
                    deleteDrivePrefs = true;
                }
                loadDataType = LoadDataType.data;
                PlayGameServices.loadSnapshot(fullPrefsName);
            }
            else
            {
                // When the cloud short record lacks four fields, its raw text is taken as the save
                // JSON. Empty text falls back to the local copy.
                tmpJson = System.Text.Encoding.UTF8.GetString(json.snapshotData);
                if (tmpJson == string.Empty)
                {
                    LoadPrefsLocal();
                }
                else
                {
                    LoadPrefsLate();
                }
            }

        }
        else
        {
            tmpJson = System.Text.Encoding.UTF8.GetString(json.snapshotData);
            // Local copies are removed only when the player chose the cloud and the cloud actually
            // returned data, so an empty reply keeps the local save for the fallback below.
            if (clearLocalOnLoad && tmpJson != string.Empty)
            {
                PlayerPrefs.DeleteKey(shortPrefsName);
                PlayerPrefs.DeleteKey(fullPrefsName);
            }
            // Cleared every time, so a later load can't delete local data without a new choice.
            clearLocalOnLoad = false;
            if (tmpJson == string.Empty)
            {
                LoadPrefsLocal();
            }
            else
            {
                LoadPrefsLate();
            }
        }
    }

    /// <summary>
    /// Adds to the running total and updates the leaderboard value on every call, but sends the
    /// leaderboards only while in the menu.
    /// </summary>
    internal static void AddTotalGoldGained(int amount)
    {
        prefsContainer.totalGoldGained += amount;
        Leaderboards.UpdateGoldGained(prefsContainer.totalGoldGained);
        if (GameStatusHolder.gameStatus == GameStatus.Menu)
        {
            Leaderboards.SendLeaderboards();
        }
    }

    public void LoadPrefsLocal(bool setLoaded = true)
    {
		// Reads only the full local JSON; the short record matters only for conflict checks.
		tmpJson = PlayerPrefs.GetString(fullPrefsName, string.Empty);
		
        LoadPrefsLate(setLoaded);
    }

    /// <summary>
    /// Unlike QuickSavePrefs, writes through DistributedPrefs, stamps AdsAvailable into the
    /// container, and skips the short record and the cloud.
    /// </summary>
    public void SaveLocal()
    {
        prefsContainer.timestamp = DateTime.Now.ToEpochTime();
        prefsContainer.AdsAvailable = AdManager.AdsAvailable;
        saveText = JsonMapper.ToJson(prefsContainer);
        SaveLog(saveText);
        DistributedPrefs.SetString(fullPrefsName, saveText);
    }

    public void Log()
    {
        saveText = JsonMapper.ToJson(prefsContainer);
    }

    /// <summary>
    /// Full save
    /// </summary>
    public void SaveSnapshots()
    {
        prefsContainer.timestamp = DateTime.Now.ToEpochTime();
        prefsContainer.AdsAvailable = AdManager.AdsAvailable;
        saveText = JsonMapper.ToJson(prefsContainer);
        byte[] stateData = Encoding.UTF8.GetBytes(saveText);
        saveInProgress = true;
        PlayGameServices.saveSnapshot(fullPrefsName, true, stateData, "Full save game.", GPGSnapshotConflictPolicy.MostRecentlyModified);
    }

    public void DeleteSnapShots()
    {
        PlayGameServices.deleteSnapshot(fullPrefsName);
    }

    void ShowConflictPopup(int expLocal, int latestBossLocal, int latestMissionLocal, DateTime dateLocal, int expDrive, int latestBossDrive, int latestMissionDrive, DateTime dateDrive)
    {
        // UseLocalPrefs and UseDrivePrefs are handed over as the popup's two choices; one of them
        // runs when the player decides.
        PopupHelper.CreateConflictPopup(expLocal, latestBossLocal, latestMissionLocal, dateLocal, expDrive, latestBossDrive, latestMissionDrive, dateDrive, UseLocalPrefs, UseDrivePrefs);
    }

    void UseLocalPrefs()
    {
        // Reloads the local save, then QuickSavePrefs writes it back out, to the cloud too when
        // Google Drive is enabled and the device is connected, so that both sides then hold the
        // local data.
        LoadPrefsLocal();
        QuickSavePrefs();
        PopupHelper.ClosePopup();
    }

    void UseDrivePrefs()
    {
        // Local copies are removed once the cloud data arrives; if the cloud load fails,
        // LoadSnapshotFailed reads the local save.
        clearLocalOnLoad = true;
        loadDataType = LoadDataType.data;
        PlayGameServices.loadSnapshot(fullPrefsName);
        PopupHelper.ClosePopup();
    }

    /// <summary>
    /// Callback for gpg fail
    /// </summary>
    /// <param name="error">Error.</param>
    public void LoadSnapshotFailed(string error)
    {
        // A failed load also cancels any pending cloud choice, so the local copy that is about to
        // be read is never deleted.
        clearLocalOnLoad = false;
        LoadPrefsLocal();
    }

    /// <summary>
    /// Callback for gpg fail
    /// </summary>
    /// <param name="error">Error.</param>
    public void SaveSnapshotFailed(string error)
    {
        saveInProgress = false;
    }

    /// <summary>
    /// Callback for gpg successfull save
    /// </summary>
    public void SaveSnapshotSucceeded()
    {
        saveInProgress = false;
    }

    /// <summary>
    /// Callback for successfull authentication
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void AuthenticationSucceeded(string param)
    {
        // Both authentication outcomes lead to a single LoadPrefs, which checks the sign-in state
        // itself to pick cloud or local.
        if (!Global.prefsLoaded)
            LoadPrefs();
    }

    /// <summary>
    /// Callback for fail authentication
    /// </summary>
    /// <param name="error">Error.</param>
    public void AuthenticationFailed(string error)
    {
        if (!Global.prefsLoaded)
            LoadPrefs();
    }

    /// <summary>
    /// Clears local Preferences.
    /// </summary>
    public static void DeleteAll()
    {
        // Goes through DistributedPrefs, so it clears whichever backend is selected. The Play
        // Games snapshots are left alone; ClearGPS deletes those.
        DistributedPrefs.DeleteAll();
        DistributedPrefs.Save();
    }

    /// <summary>
    /// Copies settings from the loaded container into runtime state, so it must run after
    /// prefsContainer is set. Three further values are read from DistributedPrefs keys outside the
    /// container, and each falls back to an empty collection when missing or unparsable.
    /// </summary>
    public static void LoadGameData()
    {
        // Initial Settings menu settings
        Options.musicOn = prefsContainer.musicEnabled;
        Options.soundOn = prefsContainer.soundEnabled;

        PlayerData.energySpentOnMap = GlobalHelper.StrToObject<Dictionary<int, int>>(DistributedPrefs.GetString("EnergySpentOnMaps", string.Empty));
        if (PlayerData.energySpentOnMap == null)
        {
            PlayerData.energySpentOnMap = new Dictionary<int, int>();
        }

        PlayerData.energySpentOnFreelanceMap = GlobalHelper.StrToObject<Dictionary<int, int>>(DistributedPrefs.GetString("EnergySpentOnFreelanceMaps", string.Empty));
        if (PlayerData.energySpentOnFreelanceMap == null)
        {
            PlayerData.energySpentOnFreelanceMap = new Dictionary<int, int>();
        }

        PlayerData.lastMissionsSuccessRate = GlobalHelper.StrToObject<LimitedConcurrentQueue<bool>>(DistributedPrefs.GetString("LastMissionsSuccessRate", string.Empty));
        if (PlayerData.lastMissionsSuccessRate == null)
        {
            // The fallback queue is built with a limit of 10.
            PlayerData.lastMissionsSuccessRate = new LimitedConcurrentQueue<bool>(10);
        }


        int equippedGun;
        // Until the BuyFirstGun tutorial step is done, the stored gun is ignored and gun 16 is
        // forced for both selection and equipment.
        if (!TutorialManager.StepIsDone(TutorialStep.BuyFirstGun))
        {
            equippedGun = 16;
            PlayerData.selectedGunID = equippedGun;
            PlayerData.equippedGunID = equippedGun;
        }
        else
        {
            equippedGun = prefsContainer.lastEquippedGunID;
            PlayerData.selectedGunID = equippedGun;
            PlayerData.equippedGunID = equippedGun;
        }

        // Caps the played tier at 3, so a latestTier of 5 gives 3 and a latestTier of 2 stays 2.
        PlayerData.latestPlayedTier = PlayerData.latestTier > 3 ? 3 : PlayerData.latestTier;
    }
}

/// <summary>
/// Holds the whole save as public fields that JsonMapper turns to and from JSON. Init fills the
/// defaults for a new save, and the helpers read or change single fields.
/// </summary>
public class PrefsContainer
{
    public int xp;
    public float timeSpentInGame;
    public int latestBossUnlockedID;
    public int latestMissionUnlockedID;
    public int rank;
    public int[] usableItems = new int[3];
    /// <summary>
    /// ownedGuns and gunStatus both hold 14 entries; Init loops Constants.gunCount (14) over both.
    /// </summary>
    public int[] ownedGuns = new int[14];
    public GunStatus[] gunStatus = new GunStatus[14];
    public List<int> importedGunList = new List<int>();
    public int energy;
    public bool unlimitedEnergy;
    public long timestamp;
    public int MoPubAdsEnabled;
    public int selectedGunID;
    public int equippedGunID;
    public int gold;
    public int diamonds;
    public int totalGoldGained;
    [SerializeField]
    public Dictionary<String, BountyState> bountiesData;
    public int latestTier;
    public int[] latestMissionsUnlocked = new int[5];
    public int currentDailyHuntingMission;
    [SerializeField]
    public DailyMissionData[] dailyMissionData = new DailyMissionData[2];
    public List<int>[] freelancePreyPlayedMissions = new List<int>[5];
    public List<int>[] freelanceHunterPlayedMissions = new List<int>[5];
    public int sessionCnt;
    public int timeBonusesGained;
    public int noscopeBonusesGained;
    public int accuracyBonusesGained;
    public int headShotsCount;
    public int heartShotsCount;
    public int brainShotsCount;
    public int lungShotsCount;
    public int totalShots;
    public int shotsInTarget;
    public int totalZombieKilled;
    public int totalDinoKilled;
    public int totalPreyKilled;
    public int totalHunterKilled;
    public int totalPurchaseCnt;
    public bool musicEnabled;
    public bool soundEnabled;
    public bool dontsaskEnabled;
    public int lastEquippedGunID;
    public int qteWinCnt;
    public int qteFailCnt;
    public int totalQteWon;
    public int dailyHuntLocked;
    public string dailyHuntUnlockDate;
    public int dailyHuntLockReason;

    public string lastDailyHuntDate;

    public int newHuntWaiting;
    public bool AdsAvailable;
    public string lastDailyDate;
    public string firstDailyRewardDayDate;
    public string lastDailyRewardClaimDate;
    public int lastDailyRewardTier;
    [SerializeField]
    public string lastMissionDate;
    public int itemHelperPopupCnt;
    public string tutorialEvents;
    public string tutorialState;
    [SerializeField]
    public Dictionary<string, string> padConfigurations;
    public string language;
    public bool forcedEn;
    public int rated;
    public bool tutorialDailyMissionRandomed;

    public PrefsContainer()
    {

    }

    public void AddBossProgress(int progress)
    {
        // Keeps the boss ID within 1 to 30: 29 plus 3 gives 30, and 1 minus 5 gives 1.
        latestBossUnlockedID = Mathf.Clamp(latestBossUnlockedID + progress, 1, 30);
    }

    public void ClearGunImportList()
    {
        importedGunList.Clear();
    }

    public bool TryGetBounty(string key, out BountyState bounty)
    {
        return bountiesData.TryGetValue(key, out bounty);
    }

    public string GetLastDailyHuntDate()
    {
        // An empty value yields the current time as a string; the field itself is left unchanged.
        if (string.IsNullOrEmpty(lastDailyHuntDate))
        {
            return DateTime.Now.ToString();
        }
        return lastDailyHuntDate;
    }
    public string GetLastDailyRewardDate()
    {
        if (string.IsNullOrEmpty(lastDailyDate))
        {
            return DateTime.Now.ToString();
        }
        return lastDailyDate;
    }

    public int GetItemHelperPopupCnt(int defaultValue)
    {
        // -1 is the unset value from Init and makes the caller's default apply.
        if (itemHelperPopupCnt == -1)
        {
            return defaultValue;
        }
        return itemHelperPopupCnt;
    }

    public void SavePadConfiguration(string key, string value)
    {
        if (padConfigurations.ContainsKey(key))
        {
            padConfigurations[key] = value;
        }
        else
        {
            padConfigurations.Add(key, value);
        }
        // Each change is persisted at once through PlayerData.Save.
        PlayerData.Save();
    }

    public string GetPadConfiguration(string key)
    {
        if (padConfigurations.ContainsKey(key))
        {
            return padConfigurations[key];
        }
        return string.Empty;
    }

    public void AddGold(int amount)
    {
        gold += amount;
    }

    public void AddDiamond(int amount)
    {
        diamonds += amount;
    }

    /// <summary>
    /// Initializes the settings of the PrefsContainer (use for initial savefile or for testing purpose).
    /// </summary>
    public void Init()
    {
        xp = 0;
        timeSpentInGame = 0;
        latestBossUnlockedID = 1;
        latestMissionUnlockedID = 1;
        rank = 1;
        AdsAvailable = true;
        unlimitedEnergy = false;
        energy = 10;
        for (int i = 0; i < usableItems.Length; i++)
        {
            usableItems[i] = 1;
        }
        for (int i = 0; i < Constants.gunCount; i++)
        {
            ownedGuns[i] = 0;
            gunStatus[i] = GunStatus.NotOwned;
        }

        selectedGunID = 16;

        importedGunList.Clear();
        equippedGunID = 16;
        padConfigurations = new Dictionary<string, string>();
        bountiesData = new Dictionary<string, BountyState>();
        // Adds one fresh BountyState for each bounty defined in GameDataHolder.bounties, so keys
        // match the game data at creation time.
        foreach (KeyValuePair<string, BountyItem> v in GameDataHolder.bounties)
        {
            bountiesData.Add(v.Key, new BountyState());
        }
        MoPubAdsEnabled = 0;
        latestTier = 1;
        latestMissionsUnlocked[0] = 1;
        currentDailyHuntingMission = -1;
        sessionCnt = 0;
        musicEnabled = true;
        soundEnabled = true;
        dontsaskEnabled = false;
        lastEquippedGunID = 16;
        dailyHuntLockReason = 1;
        newHuntWaiting = 1;
        itemHelperPopupCnt = -1;
        timestamp = DateTime.Now.ToEpochTime();

        // Starting gold and diamonds go through PlayerData, with amounts from the
        // "StartGoldAmount" and "StartPremiumAmount" modificator values.
        PlayerData.SetGold(ModificatorsManager.Instance.GetInt("StartGoldAmount"), false);
        PlayerData.SetDiamonds(ModificatorsManager.Instance.GetInt("StartPremiumAmount"), false);
    }
    /// <summary>
    /// Sets the test data.
    /// </summary>
    /// <param name="xp">Xp.</param>
    /// <param name="latestBossUnlockedID">Latest boss unlocked I.</param>
    /// <param name="latestMissionUnlockedID">Latest mission unlocked I.</param>
    /// <param name="usableItems">Bullets.</param>
    public void SetTestData(int xp, int latestBossUnlockedID, int latestMissionUnlockedID, int[] usableItems)
    {
        this.xp = xp;
        this.latestBossUnlockedID = latestBossUnlockedID;
        this.latestMissionUnlockedID = latestMissionUnlockedID;
        // Keeps the caller's array itself, so later changes to that array show up in the
        // container.
        this.usableItems = usableItems;
        rank = 1;
        unlimitedEnergy = false;
        energy = 10;
    }
    internal void ClearPlayedFreelance()
    {
        // Loops over the prey array's length for both PlayerData arrays, setting every entry to
        // -1, so the hunter array must be at least as long.
        for (int i = 0; i < PlayerData.latestRandomedFreelancePrey.Length; i++)
        {
            PlayerData.latestRandomedFreelancePrey[i] = -1;
            PlayerData.latestRandomedFreelanceHunter[i] = -1;
        }
        for (int i = 0; i < freelancePreyPlayedMissions.Length; i++)
        {
            // Replaces each list with a new empty one rather than clearing it, which also fills
            // slots that were null.
            freelancePreyPlayedMissions[i] = new List<int>();
            freelanceHunterPlayedMissions[i] = new List<int>();
        }
    }
    [Serializable]
    public struct BountyState
    {
        public int progress;
        public int unlockState;
    }
}
