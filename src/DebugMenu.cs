/*
 * Keeps static debug settings on one persistent object: mission, boss, freelance and daily-hunting
 * counters, map, mission mode, speed and animation multipliers, and download flags. Awake keeps
 * only the first instance alive across scene loads and reads the QTE toggle from PlayerPrefs.
 * GetMissionNr picks the counter that matches the current missionType.
 */
using UnityEngine;




#region COMPLEMENT PROJECT
using Text = System.Text;
#endregion


public class DebugMenu : MonoBehaviour
{
    #region COMPLEMENT PROJECT

    /// <summary>
    /// The explicit values start at 1, so the default value 0 of an unassigned DebugMode matches no
    /// named member.
    /// </summary>
    public enum DebugMode
    {
        Levels = 1,
        Ingame = 2,
        Menu = 3,
        Lang = 4,
        Bundles = 5,
        Tutorial = 6
    }

    private bool showDebugIngame = false;
    private bool showDebugTabs = false;

    public static int downloadsLeft = 0;

    static int width;
    static int height;

    static int gunNo;
    static int upgradeLvl;

    public DebugMode debugActive = DebugMode.Lang;

    public static int missionNr = 1;        //used for Missions and Freelance
    public static int bossNr = 1;
    public static int freelancePreyNr = 1;
    public static int freelanceHunterNr = 1;
    public static int dailyHuntingNr = 1;

    public static int mapNo = 1;
    public static MissionModes missionType = MissionModes.Mission;
    public static bool firstRot = false;

    public static float smooth = 0.1f;

    public GUIStyle sliderPointStyle;
    public GUIStyle sliderStyle;

    public GUISkin guiSkin;
    public Texture2D texture;

    public GUIStyle slider;
    public GUIStyle thumb;

    private static bool initialized = false;

    public static int positive = 1;

    internal static float forceTextSize = 1f;

    //For debug menus
    public static bool isDownloadingTranslations = false;
    public static bool isDownloadingContent = false;
    /// <summary>
    /// True while either download flag is set.
    /// </summary>
    private static bool isDownloading { get { return isDownloadingContent || isDownloadingTranslations; } }

    public static float speedMult = 1f;
    public static float animMult = 1f;

    public float lastAnimMult = 1f;
    public float buttonHeightMod = 12f;
    public float buttonWidthMod = 12f;

    private bool dinoForced = false;
    public int dinoIndex = 0;
    public static int[] availableDino = new int[] { 2, 3, 4, 5, 6, 7, 8, 12, 13, 14, 15, 16, 17, 18, 1 };

    public static bool showTimeOptions = false;
    public static bool showZombieTimeOptions = false;


    public static int offerID = 2;

    /// <summary>
    /// The static initialized flag outlives scene loads. The first DebugMenu to wake is kept with
    /// DontDestroyOnLoad, and any later one, such as the copy in a reloaded scene, destroys its own
    /// GameObject and returns before touching shared state.
    /// </summary>
    private void Awake()
    {
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }

        initialized = true;
        DontDestroyOnLoad(gameObject);
        // Screen size is read once, at the first wake, and later size changes are not reflected in
        // width and height.
        width = Screen.width;
        height = Screen.height;

        // A missing key defaults to 1, so QTE starts enabled, and any stored value other than 1
        // disables it.
        qteEnabled = PlayerPrefs.GetInt("qteEnabled", 1) == 1 ? true : false;
    }

    public int activeMenu = 0;

    public GameplayGUISetup gameplayGUI;

    private bool qteOptionsEnabled = false;

    public static PlayerPrefsController.LoadDataType temp;

    public static bool enableLogs = true;

    internal static bool qteEnabled = true;

    public BossAnimTester animTester;

    private bool reloadModificators = false;
    private string reloadModificatorsStatus = string.Empty;

    /// <summary>
    /// Returns the counter that matches missionType as text, and a mode the switch does not list
    /// falls through to "ERROR". For example, missionType Boss with bossNr 3 gives "3".
    /// </summary>
    private string GetMissionNr()
    {
        switch (missionType)
        {
            case MissionModes.Boss:
                return bossNr.ToString();
            case MissionModes.FreelancePrey:
                return freelancePreyNr.ToString();
            case MissionModes.FreelanceHunter:
                return freelanceHunterNr.ToString();
            case MissionModes.Mission:
                return missionNr.ToString();
            case MissionModes.DailyHunting:
                return dailyHuntingNr.ToString();
        }

        return "ERROR";
    }
    #endregion
}
