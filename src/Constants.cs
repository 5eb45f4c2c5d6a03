/*
 * Holds shared game-wide values in static members: colour strings, ID and count constants, layer
 * numbers, sensitivity ranges and preset scales. Members marked const or readonly are fixed, while
 * the plain static fields, such as saveWaitTime, the colour strings and the Vector3 scales, can be
 * reassigned at runtime by any code. MissionEnemyBundles reads zombieID and zombieTypeCount from
 * here.
 */
using UnityEngine;

public class Constants
{
    /// <summary>
    /// Colour strings are hex RGBA with a leading '#'; greenTextColorHash and preyColor hold the
    /// same value but are separate fields, so changing one leaves the other as it was.
    /// </summary>
    public static string greenTextColorHash = "#03CB5DFF";
    public static string hunterColor = "#D02323FF";
    public static string preyColor = "#03CB5DFF";
    public static readonly int[] sliderGoldReward = new int[] { 100, 200, 400, 600, 1000 };
    public static readonly int[] specialOfferNotificationOrder = new int[] { 3, 2, 4, 5, 6, 1 };
    public static float saveWaitTime = 3f;
    /// <summary>
    /// Format string whose {0} takes a gun number, so 3 gives "guns/gun3bundle".
    /// </summary>
    public const string gunBundleName = "guns/gun{0}bundle";
    public const string yellowTextColorHash = "#FFDC18FF";
    /// <summary>
    /// MissionEnemyBundles.RandomZombie draws variants 1 through this value, while LoadEnemy loads
    /// variants 1 through a literal 5, so the two must change together.
    /// </summary>
    public const int zombieTypeCount = 5;
    public const string bounty1Prefs = "Bounty1ItemProgress";

    public const int extraPriority = 20;
    public const int DAILYMISSION_PLAY_X_MIN = 2;

    public const int DIAMOND_ID = 1;
    public const int GOLD_ID = 3;
    public const int ENERGY_ID = 7;

    public const int diamondIAPAmount = 7;
    public const int diamondVideoShopItemID = 1;
    public const int energyVideoShopItemID = 3;
    public const int RECHARGER_ITEM_ID = 0;
    public const int GRENADE_ITEM_ID = 1;
    public const int CRYSTAL_BULLET_ID = 2;

    public const int specialOfferGunIDOffset = 660;

    public const int firstGunID = 16;
    public const int gunCount = 14;
    public const int gunUpgradeCount = 15;
    /// <summary>
    /// One below gunUpgradeCount; counting from level 0, levels 0 to 14 make 15 values.
    /// </summary>
    public const int maximumUpgradeLevel = 14;
    public const int globalMaxZoom = 58;
    public const int premiumGun12 = 5;
    public const int premiumGun13 = 8;
    public const int premiumGun14 = 11;
    public const int premiumGun15 = 0;
    public const int underwaterLevelID = 100;
    public const int missionsPerMap = 30;
    public const int freelanceHunterPerMap = 21;
    public const int freelancePreyPerMap = 18;
    public const int dailyHuntPerTier = 7;
    public const int bossesPerMap = 6;
    public const int mainMapCount = 5;
    public const int enemyLayer = 19;
    public const int enemyQTELayer = 18;
    /// <summary>
    /// The enemy ID that MissionEnemyBundles gives the zombie variant handling.
    /// </summary>
    public const int zombieID = 1;
    public const int bossShotsRequired = 3;
    public const int minimalKillCamDistance = 20;

    /// <summary>
    /// Holds the four premiumGun values in the same order; together with normalGunArray it covers 0
    /// through 13 once each, 14 values matching gunCount.
    /// </summary>
    public static readonly int[] premiumGunsArray = new int[] { 5, 8, 11, 0 };
    public static readonly int[] normalGunArray = new int[] { 1, 2, 3, 4, 6, 7, 9, 10, 12, 13 };
    public static readonly int[] nonParameterNames = new int[] { 8, 9, 10, 11 };
    public static readonly float minSensitivity = .1f;
    public static readonly float maxSensitivity = 2f;
    public static readonly float minGamePadSensitivity = 50f;
    public static readonly float maxGamePadSensitivity = 100f;

    public static Vector3 bossScale = new Vector3(1.2f, 1.2f, 1.2f);
    public static Vector3 completedAvatarSize = new Vector3(.7f, .7f, .7f);
    public static Vector3 currentAvatarSize = new Vector3(.85f, .85f, .85f);
    
    internal static int maxEnemiesOnMap = 8;
    internal static float enemyVisibilityMod = 30.5f;
    internal static int tutorialGunUpgradeLvl = 1;
    
    public const int HUNT_COMPLETED = 2;
    public const int HUNT_FAILED = 1;

    public const int SPECIAL_OFFER_DATA_AS_POPUP = 0;
    public const int SPECIAL_OFFER_DATA_AS_ITEM = 1;

    public const int POPUP_SPECIAL_OFFER = 18;
    public const int ITEM_SPECIAL_OFFER = 21;

    public const int dailyHuntTier = 5;
    public const int terrainLayer = 17;
    public const int availableMaps = 3;

    /// <summary>
    /// A private constructor stops other code from creating instances, so members are reached only
    /// through the class name.
    /// </summary>
    private Constants()
    {
    }
}
