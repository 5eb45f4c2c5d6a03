/*
 * Static state shared across one mission: combat, spawning, QTE, buff and kill-cam flags, the lose
 * reason and the game phase are plain static fields that any class can read or set. The QTE
 * counters read their saved totals from the player prefs container. Their setters only record this
 * mission's QTE outcome. Reset puts the per-mission flags back to their start values before a new
 * mission.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public enum GameStatus
{
	Pregame,
	Ingame,
	Postgame,
	NONE,
	Menu,
	Loader
}

public static class GameStatusHolder
{
    public static bool ingameCombatEnabled = false;
    public static bool freelanceEnemyAlerted = false;
    public static bool spawningDisabled = false;
    public enum LoseReason
    {
        NotDefined,
        KilledByPredator,
        PreysEscaped,
        WrongShoots,
        UserCancel,
        TimeEnded
    }

    /// <summary>
    /// Outcome of this mission's QTE: 0 means none yet, -1 follows an assignment to qteFailCnt, 1
    /// follows an assignment to qteWinCnt. Reset sets it back to 0.
    /// </summary>
    public static int thisMissionQTEResult = 0;

    private static int _missionQTEOccurence = 0;

    public static GameStatus gameStatus;
    public static bool saveProgress = false;

    public static bool levelCompleted = false;
    public static bool crystalBulletActive = false;
    public static bool silentShotActive = false;
	public static bool qteForcing = false;
    public static bool killCamActive = false;

    public static float spawnTimerModificator = 1f;

    public static LoseReason loseReason = LoseReason.NotDefined;
    /// <summary>
    /// The getter returns the saved count from PlayerPrefsController.prefsContainer. The setter
    /// ignores the assigned value and only marks this mission's QTE result as -1.
    /// </summary>
    public static int qteFailCnt
    {
        get { return PlayerPrefsController.prefsContainer.qteFailCnt; }
        set { thisMissionQTEResult = -1; }
    }
    /// <summary>
    /// The getter returns the saved count. The setter raises the Swrve success attribute only when
    /// the assigned value is above 0, then records a result of 1 in every case.
    /// </summary>
    public static int qteWinCnt
    {
        get { return PlayerPrefsController.prefsContainer.qteWinCnt; }
        set { if (value > 0) { SwrveUserAttributesManager.qteSuccessCount++; } thisMissionQTEResult = 1; }
    }

    /// <summary>
    /// Stores the value clamped to 0..QTEMaxPenalties from the modificators. With a maximum of 3,
    /// assigning 5 stores 3 and assigning -1 stores 0. ModificatorsManager.Instance must exist,
    /// Reset included.
    /// </summary>
    public static int missionQTEOccurence { get { return _missionQTEOccurence; } set { _missionQTEOccurence = Mathf.Clamp(value, 0, ModificatorsManager.Instance.GetInt("QTEMaxPenalties")); } }

    /// <summary>
    /// Resets data in class for new mission
    /// </summary>
    public static void Reset()
    {
        // saveProgress, crystalBulletActive, spawnTimerModificator and loseReason are not touched
        // here. Callers reset them elsewhere, for example loseReason in MissionInitializer.
        thisMissionQTEResult = 0;
        missionQTEOccurence = 0;
        gameStatus = GameStatus.Pregame;
        levelCompleted = false;
        ItemsActivateHelper.DisableSilentShotBuff();
        qteForcing = false;
        killCamActive = false;
        freelanceEnemyAlerted = false;
        ingameCombatEnabled = false;
        spawningDisabled = false;
    }
}
