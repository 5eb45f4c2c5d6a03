/*
 * Loads the game's balance tables from tab-separated text into static dictionaries and offers
 * lookups over them. The tables cover guns, missions, enemies, shop items, offers, bounties,
 * ranks, daily content and tutorials. Each table has a parameterless loader that chooses a source:
 * it uses the copy under the persistent data folder when useDownloadedData is set and that copy
 * reads and parses, and otherwise the bundled copy under rawDataPath. It hands the resulting
 * TSVData to a parser overload that turns each row's column-to-text map into a typed record. Init
 * sets the persistent path, reads local modificators, runs every loader, records the content
 * version and ends in Setup. DownloadAllData starts an asynchronous chain that fetches
 * modificators before content and translations, and LoadContent reloads a single table by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using MIVEFEN.ProjectModificators;
using UnityEngine;

/// <summary>
/// Game data holder.
/// </summary>
public class GameDataHolder
{
    /// <summary>
    /// Folder prefix for the bundled table files. rawDataPath starts from it, and each loader's
    /// fallback branch appends a name such as "guns.txt" before calling TSVData.GetDataFromTSVFile.
    /// </summary>
    private const string InternalResourceDataFilePath = "Raw/";
    private const string gameDataXMLName = "gamedata.xml";

    // Store product ids of the item packs that ShopFreeResItem maps to pack numbers 1 to 3.
    public const string iapidPack1_4 = "pack1_4";
    public const string iapidPack2_4 = "pack2_4";
    public const string iapidPack3_4 = "pack3_4";
    public const string iapidPack1_5 = "pack1_5";
    public const string iapidPack2_5 = "pack2_5";
    public const string iapidPack3_5 = "pack3_5";

    #region Public Fields

    /// <summary>
    /// Set to true only at the end of Setup, after every table and the saved player data are
    /// loaded. Nothing in this class resets it, so a later single-table reload through LoadContent
    /// leaves it true, and a parse failure inside Init leaves it false.
    /// </summary>
    public static bool initialized;
    /// <summary>
    /// Keyed by each row's "id" column, not its "gun" column. GetGun, GetSelectedGun,
    /// GetEquippedGun and GetGunMaxDmg all use the indexer on this dictionary, so an absent key
    /// throws KeyNotFoundException rather than returning null.
    /// </summary>
    public static Dictionary<int, Gun> guns = new Dictionary<int, Gun>();
    public static Dictionary<int, DailyItem> dailyItems = new Dictionary<int, DailyItem>();
    /// <summary>
    /// Keyed by the text of each row's "id" column. LoadBountiesData clears this instance, fills
    /// it, and then assigns a new dictionary built in ascending "order" sequence. A reference
    /// captured before a reload therefore keeps pointing at the old, emptied instance.
    /// </summary>
    public static Dictionary<string, BountyItem> bounties = new Dictionary<string, BountyItem>();
    /// <summary>
    /// Keyed by rank id. Each PlayerRank also carries sumXP, the running total of "xp" over the
    /// rows read so far, as computed in LoadPlayerRanks.
    /// </summary>
    public static Dictionary<int, PlayerRank> playerRanks = new Dictionary<int, PlayerRank>();
    public static Dictionary<int, DailyMissionData> dailyMissions = new Dictionary<int, DailyMissionData>();
    /// <summary>
    /// Normal missions keyed by id. LoadNormalMissions receives this dictionary as its target and
    /// clears and refills it in place, so the instance itself survives reloads.
    /// </summary>
    public static Dictionary<int, Mission> missions = new Dictionary<int, Mission>();
    public static Dictionary<int, BossMission> bosses = new Dictionary<int, BossMission>();
    public static Dictionary<int, Enemy> enemies = new Dictionary<int, Enemy>();
    public static Dictionary<int, FreelancePrey> freelancePreyMissions = new Dictionary<int, FreelancePrey>();
    public static Dictionary<int, FreelanceHunter> freelanceHunterMissions = new Dictionary<int, FreelanceHunter>();
    public static Dictionary<int, DailyHunting> dailyHuntingMissions = new Dictionary<int, DailyHunting>();
    public static Dictionary<int, DailyQuestMod> dailyQuestMod = new Dictionary<int, DailyQuestMod>();
    /// <summary>
    /// Keyed by the text of the "id" column, which the parser stores in TutorialMission.type rather
    /// than in a numeric id field.
    /// </summary>
    public static Dictionary<string, TutorialMission> tutorialMissions = new Dictionary<string, TutorialMission>();

    /// <summary>
    /// Maps a mapID to the enemy ids listed for that map. GetEnemiesList reads key 100, keys 1 up
    /// to the player's latest tier, and key 5 when that tier is below 5, so all of those rows must
    /// be present in the table.
    /// </summary>
    public static Dictionary<int, List<int>> enemiesOnMap = new Dictionary<int, List<int>>();

    /// <summary>
    /// Holds every shop row, keyed by "id". The six category dictionaries below hold the same
    /// ShopItemData objects split by "group" and keyed by "orderID" instead. A category lookup
    /// therefore takes a display order value, not a shop item id.
    /// </summary>
    public static Dictionary<int, ShopItemData> shopItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopGoldItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopDiamondItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopDiamondDiscountedItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopSpecialItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopEnergyItems = new Dictionary<int, ShopItemData>();
    public static Dictionary<int, ShopItemData> shopFreeResourceItems = new Dictionary<int, ShopItemData>();

    /// <summary>
    /// Special offers keyed by "id". LoadSpecialOffers clears this instance and refills it in
    /// place.
    /// </summary>
    public static Dictionary<int, SpecialOffer> specialOffers = new Dictionary<int, SpecialOffer>();

    public bool debug = false;
    /// <summary>
    /// Nothing in this class assigns this flag. When it is false, every loader ignores files under
    /// internalPath and reads the bundled copy, even if a downloaded one exists.
    /// </summary>
    public static bool useDownloadedData;
    public GameObject defBulletParticle;
    #endregion

    #region Serialized Fields

    /// <summary>
    /// Prefix for bundled copies, used in every fallback branch and by LoadTranslation. No shown
    /// code changes it after initialisation.
    /// </summary>
    private static string rawDataPath = InternalResourceDataFilePath;
    /// <summary>
    /// Persistent-storage folder with a trailing slash, set by InitPath. Until InitPath runs it
    /// stays empty. A loader called first would then check a bare name such as "guns.txt" against
    /// the process's current directory, and SaveFile would write there as well.
    /// </summary>
    private static string internalPath = string.Empty;

    #endregion

    #region Methods

    #region Object-related

    /// <summary>
    /// Direct indexer lookup: an id that LoadNormalMissions never stored throws
    /// KeyNotFoundException instead of yielding null.
    /// </summary>
    public static Mission GetMission(int id)
    {
        return missions[id];
    }

    /// <summary>
    /// Resolves PlayerData.selectedGunID against the guns table. The id must match some row's "id"
    /// column, and the table must already be loaded, or the lookup throws.
    /// </summary>
    public static Gun GetSelectedGun()
    {
        return guns[PlayerData.selectedGunID];
    }

    /// <summary>
    /// Same lookup as GetSelectedGun, but driven by PlayerData.equippedGunID, which is read
    /// independently of the selected id.
    /// </summary>
    public static Gun GetEquippedGun()
    {
        return guns[PlayerData.equippedGunID];
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that no guns row carried.
    /// </summary>
    public static Gun GetGun(int id)
    {
        return guns[id];
    }
    /// <summary>
    /// Returns max attack of selected gun group
    /// </summary>
    /// <param name="gunGroup">Selected Group</param>
    public static int GetGunMaxDmg(int gunGroup)
    {
        // The key is gunGroup * Constants.gunUpgradeCount + 15, and the damage of whichever row
        // has that id is returned. For example, with a count of 20, group 2 reads key 55 and group
        // 0 reads key 15. A computed key with no row throws KeyNotFoundException.
        return guns[gunGroup * Constants.gunUpgradeCount + 15].damage;
    }

    public static ShopItemData GetShopItem(ShopItemTypes type, int key)
    {
        // The category dictionaries are keyed by the row's "orderID", so key is a position within
        // that category rather than a shop item id. A missing key throws KeyNotFoundException from
        // the chosen dictionary.
        switch (type)
        {
            case ShopItemTypes.SpecialItems:
                return shopSpecialItems[key];
            case ShopItemTypes.ShopGold:
                return shopGoldItems[key];
            case ShopItemTypes.ShopEnergy:
                return shopEnergyItems[key];
            case ShopItemTypes.ShopDiamonds:
                return shopDiamondItems[key];
            case ShopItemTypes.ShopDiamondsDiscounted:
                return shopDiamondDiscountedItems[key];
            case ShopItemTypes.FreeResources:
                return shopFreeResourceItems[key];

            // A type not matched above returns null instead of throwing. Rows of such a type are
            // reachable only through shopItems by their id.
            default:
                return null;
        }
    }

    internal static List<string> GetEnemiesList()
    {
        // Builds the enemy id set by chaining Union calls on a lazy sequence. Nothing is evaluated
        // until ToList at the end, and Union keeps one copy of an id that appears on more than one
        // map.
        var enemyIds = Enumerable.Empty<int>();

        // Map key 100 is included whatever the tier. If enemiesOnMap has no row with mapID 100,
        // the lookup throws KeyNotFoundException here.
        enemyIds = enemyIds.Union(enemiesOnMap[100]);

        int tierToCheck = PlayerData.latestTier;

        // Adds maps 1 through PlayerData.latestTier inclusive. With latestTier 3 this adds maps 1,
        // 2 and 3; with latestTier 0 or below the loop body never runs. Each key visited must
        // exist in enemiesOnMap.
        for (int i = 1; i <= tierToCheck; i++)
        {
            enemyIds = enemyIds.Union(enemiesOnMap[i]);
        }

        // Below tier 5, map 5 is added as well, so tier 3 ends with maps 100, 1, 2, 3 and 5. From
        // tier 5 upward the loop has already covered map 5.
        if (tierToCheck < 5)
        {
            enemyIds = enemyIds.Union(enemiesOnMap[5]);
        }

        // Turns each distinct id into a path string; for example, id 12 becomes "enemies/enemy12".
        // The order follows first appearance across the unions, starting with map 100's list.
        return enemyIds.Select(s => "enemies/enemy" + s).ToList();
    }

    public static ShopItemData GetDiamondItem(int id)
    {
        // Chooses the discounted diamond table while SpecialOfferManager reports a DiamondDiscount
        // offer, and the regular table otherwise. Both are keyed by "orderID", so an order value
        // used by callers must exist in both groups. If it does not, switching tables makes the
        // lookup throw KeyNotFoundException.
        if (SpecialOfferManager.activeOffer == SpecialOfferManager.SpecialOfferType.DiamondDiscount)
        {
            return shopDiamondDiscountedItems[id];
        }
        else
        {
            return shopDiamondItems[id];
        }
    }

    #endregion

    #region Game Content Loading

    private static void InitPath()
    {
        // Application.persistentDataPath is Unity's per-platform writable folder. The appended
        // slash lets callers add a bare file name. Init and LoadTranslation both call this, so
        // either can run first.
        internalPath = Application.persistentDataPath + "/";
    }

    /// <summary>
    /// Starts the remote download chain and returns immediately, because every step runs as a
    /// coroutine. Completion is signalled only through the DebugMenu counter and flags and through
    /// the callbacks below, not through a return value.
    /// </summary>
    public static void DownloadAllData()
    {
        // downloadsLeft starts at 32 here, and OnModificatorsLoaded is the only place in this
        // class that lowers it. The two flags mark content and translation downloads as in
        // progress before any request goes out.
        DebugMenu.downloadsLeft = 32;
        DebugMenu.isDownloadingContent = true;
        DebugMenu.isDownloadingTranslations = true;

       // Only the modificators are requested now. Content and translations are launched from
       // OnModificatorsLoaded, so they cannot start before the modificator step has called back.
       DownloadModificators(TSVLoader.TSV_URL_MODIFICATORS);
    }

    private static void DownloadModificators(string url)
    {
        // Passes TSVLoader's modificators page, its local config name, and OnModificatorsLoaded as
        // the completion callback. CoroutineManager.LaunchCoroutine runs the enumerator, so this
        // call does not block.
        CoroutineManager.LaunchCoroutine(TSVLoader.Instance.LoadFromWWW(url, TSVLoader.TSV_PAGE_MODIFICATORS, TSVLoader.NAME_MODIFICATORS_LOCAL_CONFIG, OnModificatorsLoaded));
    }

    /// <summary>
    /// Completion callback of the modificator download. It lowers the counter and makes
    /// ModificatorsManager re-read its local config. Only then does it launch the content and
    /// translation downloads, which run side by side as separate coroutines.
    /// </summary>
    private static void OnModificatorsLoaded()
    {
        DebugMenu.downloadsLeft--;
        ModificatorsManager.Instance.TryLoadLocalConfig();
        DownloadContent(TSVLoader.TSV_URL_CONTENT);
        DownloadTranslations(TSVLoader.TSV_URL_TRANSLATIONS);
    }

    private static void DownloadContent(string url)
    {
        // The coroutine launched here is not kept, so nothing in this class can wait for or stop
        // the content download once started.
        CoroutineManager.LaunchCoroutine(TSVLoader.Instance.LoadContent(url));
    }

    private static void DownloadTranslations(string url)
    {
        // Like DownloadContent, this hands the whole translation download to TSVLoader and keeps
        // no handle on it.
        CoroutineManager.LaunchCoroutine(TSVLoader.Instance.LoadTranslations(url));
    }

    /// <summary>
    /// Full synchronous load at startup. InitPath runs first so that every loader below looks in
    /// persistent storage. The modificator config is read before any table, and Setup runs last, so
    /// saved player data is loaded only after all tables are in memory. A parse error in any table
    /// propagates out of Init; Setup is then skipped and initialized stays false.
    /// </summary>
    public static void Init()
    {
        InitPath();

        ModificatorsManager.Instance.TryLoadLocalConfig();

        // Each loader fills only its own dictionary and none reads another table while parsing, so
        // this sequence has no internal dependencies between tables.
        LoadBounties();
        LoadDailyRewards();
        LoadGuns();
        LoadPlayerRanks();
        LoadDailyMissions();
        LoadNormalMissions();
        LoadBossMissions();
        LoadFreelancePreyMissions();
        LoadFreelanceHunterMissions();
        LoadDailyHuntingMissions();
        LoadEnemies();
        LoadEnemiesOnMap();
        LoadShopItems();
        LoadDailyQuestsModificators();
        LoadSpecialOffers();
        LoadTutorialMissions();

        // Read after the tables, from the same ModificatorsManager config loaded above, under the
        // "ContentVersion" key.
        HUDFPS.contentVersion = ModificatorsManager.Instance.GetInt("ContentVersion");

        Setup();
    }

    /// <summary>
    /// Writes content into the persistent folder under the given name. The name must match what a
    /// loader looks for, such as "guns.txt" or "Translations - en.txt", for the saved text to be
    /// used on the next load while useDownloadedData is true.
    /// </summary>
    public static void SaveFile(string name, string content)
    {
        string filePath = internalPath + name;
        // A missing file is first created empty, and its writer is closed so the handle is
        // released before WriteAllText opens the same path.
        if (System.IO.File.Exists(filePath) == false)
        {
            System.IO.StreamWriter sr = System.IO.File.CreateText(filePath);
            sr.Close();
        }

        // WriteAllText replaces the whole file with content. Nothing is merged with older text,
        // and an IOException raised here propagates to the caller.
        System.IO.File.WriteAllText(filePath, content);
    }

    /// <summary>
    /// Pattern shared by every table loader below. The persistent copy wins only if it exists,
    /// useDownloadedData is true, its text is non-empty, and GetDataFromTSVText returns non-null;
    /// if any check fails, control drops through to the bundled copy. An exception thrown while
    /// parsing rows is not caught, so a bad downloaded file aborts the load instead of falling
    /// back.
    /// </summary>
    public static void LoadBounties()
    {
        var filePath = internalPath + "bounties.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                // The arguments 1 and 2 are passed unchanged to TSVData.GetDataFromTSVText. Every
                // game table loader uses this same pair; only LoadTranslation passes a different
                // one.
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadBountiesData(tsv);
                    // Returning here stops the bundled file from also being parsed. Without it,
                    // the bundled rows would replace the downloaded ones, because LoadBountiesData
                    // clears bounties before filling it.
                    return;
                }
            }
        }

        // Fallback: reads rawDataPath + "bounties.txt" whenever the downloaded copy was
        // unavailable, disallowed, empty or unparsable.
        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "bounties.txt");
        LoadBountiesData(rawData);
    }

    /// <summary>
    /// Same download-or-bundled choice as LoadBounties, for "dailyrewards.txt". The result feeds
    /// LoadDailyRewardsData, which refills dailyItems.
    /// </summary>
    public static void LoadDailyRewards()
    {
        var filePath = internalPath + "dailyrewards.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadDailyRewardsData(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "dailyrewards.txt");

        LoadDailyRewardsData(rawData);
    }

    /// <summary>
    /// Source choice for "enemiesonmap.txt". The TSVData overload rebuilds enemiesOnMap, whose keys
    /// GetEnemiesList indexes directly.
    /// </summary>
    public static void LoadEnemiesOnMap()
    {
        string filePath = internalPath + "enemiesonmap.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadEnemiesOnMap(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "enemiesonmap.txt");

        LoadEnemiesOnMap(rawData);
    }

    /// <summary>
    /// Source choice for "guns.txt", feeding the guns parser that every gun lookup above depends
    /// on.
    /// </summary>
    public static void LoadGuns()
    {
        var filePath = internalPath + "guns.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadGuns(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "guns.txt");

        LoadGuns(rawData);
    }

    /// <summary>
    /// Source choice for "playerranks.txt". The parser computes cumulative XP in row order, so the
    /// order of rows in whichever file is chosen matters.
    /// </summary>
    public static void LoadPlayerRanks()
    {
        var filePath = internalPath + "playerranks.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadPlayerRanks(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "playerranks.txt");

        LoadPlayerRanks(rawData);
    }

    /// <summary>
    /// Source choice for "normalmissions.txt". The static missions dictionary is passed as the
    /// target, so the parser clears and refills the same instance that GetMission reads.
    /// </summary>
    public static void LoadNormalMissions()
    {
        var filePath = internalPath + "normalmissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadNormalMissions(tsv, missions);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "normalmissions.txt");

        LoadNormalMissions(rawData, missions);
    }

    /// <summary>
    /// Source choice for "bossmissions.txt", refilling the static bosses dictionary in place.
    /// </summary>
    public static void LoadBossMissions()
    {
        var filePath = internalPath + "bossmissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadBossMissions(tsv, bosses);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "bossmissions.txt");

        LoadBossMissions(rawData, bosses);
    }

    /// <summary>
    /// Source choice for "freelancepreymissions.txt", refilling freelancePreyMissions in place.
    /// </summary>
    public static void LoadFreelancePreyMissions()
    {
        var filePath = internalPath + "freelancepreymissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadFreelancePreyMissions(tsv, freelancePreyMissions);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "freelancepreymissions.txt");

        LoadFreelancePreyMissions(rawData, freelancePreyMissions);
    }

    /// <summary>
    /// Source choice for "freelancehuntermissions.txt", refilling freelanceHunterMissions in place.
    /// </summary>
    public static void LoadFreelanceHunterMissions()
    {
        var filePath = internalPath + "freelancehuntermissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadFreelanceHunterMissions(tsv, freelanceHunterMissions);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "freelancehuntermissions.txt");

        LoadFreelanceHunterMissions(rawData, freelanceHunterMissions);
    }

    /// <summary>
    /// Source choice for "dailyhuntingmissions.txt", refilling dailyHuntingMissions in place.
    /// </summary>
    public static void LoadDailyHuntingMissions()
    {
        var filePath = internalPath + "dailyhuntingmissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadDailyHuntingMissions(tsv, dailyHuntingMissions);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "dailyhuntingmissions.txt");

        LoadDailyHuntingMissions(rawData, dailyHuntingMissions);
    }

    /// <summary>
    /// Source choice for "enemies.txt", refilling the static enemies dictionary in place.
    /// </summary>
    public static void LoadEnemies()
    {
        var filePath = internalPath + "enemies.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadEnemies(tsv, enemies);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "enemies.txt");

        LoadEnemies(rawData, enemies);
    }

    /// <summary>
    /// Source choice for "shopitems.txt". Unlike most loaders, its parser assigns new dictionaries
    /// instead of clearing existing ones.
    /// </summary>
    public static void LoadShopItems()
    {
        var filePath = internalPath + "shopitems.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadShopItemsSplited(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "shopitems.txt");
        LoadShopItemsSplited(rawData);
    }

    /// <summary>
    /// Parses shop rows into ShopItemData and rebuilds shopItems plus the six per-group tables from
    /// the same objects. Rows are not rejected for missing columns; each absent column simply
    /// leaves its field untouched.
    /// </summary>
    public static void LoadShopItemsSplited(TSVData rawData)
    {
        // All rows are collected first, so the seven dictionaries can be derived from one list at
        // the end.
        List<ShopItemData> items = new List<ShopItemData>();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            // Null rows and rows with no columns are skipped without creating an item.
            if (dicItem != null && dicItem.Count > 0)
            {
                ShopItemData shopItem = new ShopItemData();

                // A missing "id" leaves the default 0, and a second row without an id then
                // collides at the ToDictionary call below.
                if (dicItem.ContainsKey("id"))
                {
                    shopItem.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("group"))
                {
                    // Enum.Parse is case-sensitive here and accepts either a member name or a
                    // number; an unknown name throws ArgumentException. Without a "group" column,
                    // the item keeps ShopItemTypes' default value and matches whichever category,
                    // if any, uses that value.
                    shopItem.type = (ShopItemTypes)Enum.Parse(typeof(ShopItemTypes), dicItem["group"]);
                }

                if (dicItem.ContainsKey("spriteID"))
                {
                    int spriteID;
                    // A non-numeric spriteID, including an empty cell, becomes -1 instead of
                    // throwing. When the column is absent, imageSpriteID is left untouched.
                    if (int.TryParse(dicItem["spriteID"], out spriteID))
                    {
                        shopItem.imageSpriteID = spriteID;
                    }
                    else
                    {
                        shopItem.imageSpriteID = -1;
                    }
                }

                if (dicItem.ContainsKey("orderID"))
                {
                    shopItem.order = int.Parse(dicItem["orderID"]);
                }

                // Empty name cells are skipped, so int.Parse never receives an empty string.
                if (dicItem.ContainsKey("name_text_id") && !string.IsNullOrEmpty(dicItem["name_text_id"]))
                {
                    shopItem.shopItemNameID = int.Parse(dicItem["name_text_id"]);
                }

                if (dicItem.ContainsKey("descr_text_id") && !string.IsNullOrEmpty(dicItem["descr_text_id"]))
                {
                    // The description id is kept as text, unlike the numeric name and marketing
                    // ids.
                    shopItem.shopItemDescrID = dicItem["descr_text_id"];
                }

                if (dicItem.ContainsKey("mark_text_id") && !string.IsNullOrEmpty(dicItem["mark_text_id"]))
                {
                    // An absent or empty marketing text id is stored as -1 and an absent parameter
                    // as an empty string, so both fields are assigned for every row.
                    shopItem.shopItemMarketingID = int.Parse(dicItem["mark_text_id"]);
                }
                else
                {
                    shopItem.shopItemMarketingID = -1;
                }

                if (dicItem.ContainsKey("mark_text_param") && !string.IsNullOrEmpty(dicItem["mark_text_param"]))
                {
                    shopItem.shopItemMarketingParam = dicItem["mark_text_param"];
                }
                else
                {
                    shopItem.shopItemMarketingParam = string.Empty;
                }

                if (dicItem.ContainsKey("iap_item_id") && dicItem["iap_item_id"] != string.Empty)
                {
                    // Semicolon-separated purchase item ids; for example, "3;7" becomes {3, 7}.
                    // iap_item_quant below is parsed the same way into shopItemPurchaseItemAmount,
                    // with its own length.
                    string[] str = dicItem["iap_item_id"].Split(';');
                    shopItem.shopItemPurchaseItemIDs = new int[str.Length];
                    for (int k = 0; k < str.Length; k++)
                    {
                        shopItem.shopItemPurchaseItemIDs[k] = int.Parse(str[k]);
                    }
                }
                if (dicItem.ContainsKey("iap_item_quant") && dicItem["iap_item_quant"] != string.Empty)
                {
                    string[] str = dicItem["iap_item_quant"].Split(';');
                    shopItem.shopItemPurchaseItemAmount = new int[str.Length];
                    for (int k = 0; k < str.Length; k++)
                    {
                        shopItem.shopItemPurchaseItemAmount[k] = int.Parse(str[k]);
                    }
                }
                if (dicItem.ContainsKey("cost_currency"))
                {
                    shopItem.shopItemCostCurrencyID = dicItem["cost_currency"];
                }
                string str2;
                // TryGetValue plus the emptiness check lets rows without a price skip parsing. The
                // invariant culture makes "1.99" parse as 1.99 even on devices whose locale uses a
                // comma as the decimal separator.
                if (dicItem.TryGetValue("cost_quant", out str2) && !string.IsNullOrEmpty(str2))
                {
                    shopItem.shopItemCost = float.Parse(str2, CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("advert_out"))
                {
                    // Only the integer 1 yields true; 0, 2 or any other number yields false, and
                    // non-numeric text throws FormatException.
                    shopItem.advertiseOut = int.Parse(dicItem["advert_out"]) == 1 ? true : false;
                }

                if (dicItem.ContainsKey("iap_id"))
                {
                    shopItem.iapID = dicItem["iap_id"];
                }

                items.Add(shopItem);
            }
        }

        // These assignments replace the dictionary instances rather than clearing them, so
        // references stored elsewhere before a reload keep the old items. ToDictionary throws
        // ArgumentException on a repeated id overall, or on a repeated order within one category.
        // If a later call throws, the dictionaries assigned before it are already replaced, while
        // the later ones keep their previous content.
        shopItems = items.ToDictionary(x => x.id, x => x);
        shopGoldItems = items.FindAll(x => x.type == ShopItemTypes.ShopGold).ToDictionary(x => x.order, x => x);
        shopDiamondItems = items.FindAll(x => x.type == ShopItemTypes.ShopDiamonds).ToDictionary(x => x.order, x => x);
        shopDiamondDiscountedItems = items.FindAll(x => x.type == ShopItemTypes.ShopDiamondsDiscounted).ToDictionary(x => x.order, x => x);
        shopSpecialItems = items.FindAll(x => x.type == ShopItemTypes.SpecialItems).ToDictionary(x => x.order, x => x);
        shopEnergyItems = items.FindAll(x => x.type == ShopItemTypes.ShopEnergy).ToDictionary(x => x.order, x => x);
        shopFreeResourceItems = items.FindAll(x => x.type == ShopItemTypes.FreeResources).ToDictionary(x => x.order, x => x);
    }

    /// <summary>
    /// Source choice for "dailymissions.txt", feeding the parser that refills dailyMissions.
    /// </summary>
    public static void LoadDailyMissions()
    {
        var filePath = internalPath + "dailymissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadDailyMissions(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "dailymissions.txt");
        LoadDailyMissions(rawData);
    }

    /// <summary>
    /// Parses daily mission rows. IsFieldCorrect guards every column, so blank cells keep the
    /// DailyMissionData defaults instead of reaching int.Parse.
    /// </summary>
    public static void LoadDailyMissions(TSVData rawData)
    {
        // Cleared before parsing; if a row throws midway, dailyMissions is left holding only the
        // rows read so far.
        dailyMissions.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                DailyMissionData dailyMission = new DailyMissionData();

                if (IsFieldCorrect(dicItem, "ID"))
                {
                    dailyMission.id = int.Parse(dicItem["ID"]);
                }

                if (IsFieldCorrect(dicItem, "Name_Text_ID"))
                {
                    dailyMission.nameTextNo = int.Parse(dicItem["Name_Text_ID"]);
                }

                if (IsFieldCorrect(dicItem, "Progress_Text_ID"))
                {
                    dailyMission.progressTextNo = int.Parse(dicItem["Progress_Text_ID"]);
                }

                if (IsFieldCorrect(dicItem, "ImageID"))
                {
                    dailyMission.imageNo = int.Parse(dicItem["ImageID"]);
                }

                if (IsFieldCorrect(dicItem, "QUANTITY"))
                {
                    // QUANTITY holds a single number or a min;max pair. "5" sets both bounds to 5,
                    // and "3;8" sets min 3 and max 8. Three or more parts match neither branch and
                    // leave both bounds unchanged.
                    string[] whole = dicItem["QUANTITY"].Split(';');
                    if (whole.Length == 1)
                    {
                        dailyMission.missionTargetQuantityMax = dailyMission.missionTargetQuantityMin = int.Parse(whole[0]);
                    }
                    else if (whole.Length == 2)
                    {
                        dailyMission.missionTargetQuantityMin = int.Parse(whole[0]);
                        dailyMission.missionTargetQuantityMax = int.Parse(whole[1]);
                    }
                }

                if (IsFieldCorrect(dicItem, "Probability"))
                {
                    dailyMission.probability = int.Parse(dicItem["Probability"]);
                }

                if (IsFieldCorrect(dicItem, "Random"))
                {
                    // Only the exact text "1" counts as true; "true", " 1" or "2" all give false.
                    // The same rule applies to First_Time_Fake and InTutorial below.
                    dailyMission.isRandom = dicItem["Random"] == "1" ? true : false;
                }

                if (IsFieldCorrect(dicItem, "Reward_ID"))
                {
                    dailyMission.rewardId = int.Parse(dicItem["Reward_ID"]);
                }

                if (IsFieldCorrect(dicItem, "RewardQuantity"))
                {
                    dailyMission.rewardQuantity = int.Parse(dicItem["RewardQuantity"]);
                }

                if (IsFieldCorrect(dicItem, "First_Time_Fake"))
                {
                    dailyMission.firstTimeFake = dicItem["First_Time_Fake"] == "1" ? true : false;
                }

                if (IsFieldCorrect(dicItem, "Apply_Modificator"))
                {
                    dailyMission.applyModificator = int.Parse(dicItem["Apply_Modificator"]);
                }

                if (IsFieldCorrect(dicItem, "InTutorial"))
                {
                    dailyMission.inTutorial = dicItem["InTutorial"] == "1" ? true : false;
                }

                // Rows without an ID all use key 0, so a second such row, or any repeated ID,
                // makes Add throw ArgumentException.
                dailyMissions.Add(dailyMission.id, dailyMission);
            }
        }
    }

    /// <summary>
    /// Source choice for "dailyquestsmodificators.txt". The parser it calls is named
    /// LoadDailyQuestModificators, singular "Quest".
    /// </summary>
    public static void LoadDailyQuestsModificators()
    {
        var filePath = internalPath + "dailyquestsmodificators.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadDailyQuestModificators(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "dailyquestsmodificators.txt");
        LoadDailyQuestModificators(rawData);
    }

    /// <summary>
    /// Source choice for "specialoffers.txt", feeding the parser that refills specialOffers.
    /// </summary>
    public static void LoadSpecialOffers()
    {
        var filePath = internalPath + "specialoffers.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadSpecialOffers(tsv);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "specialoffers.txt");
        LoadSpecialOffers(rawData);
    }

    /// <summary>
    /// Source choice for "tutorialmissions.txt"; the static tutorialMissions dictionary is passed
    /// as the target.
    /// </summary>
    public static void LoadTutorialMissions()
    {
        var filePath = internalPath + "tutorialmissions.txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                TSVData tsv = TSVData.GetDataFromTSVText(content, 1, 2);

                if (tsv != null)
                {
                    LoadTutorialMissions(tsv, tutorialMissions);
                    return;
                }
            }
        }

        TSVData rawData = TSVData.GetDataFromTSVFile(rawDataPath + "tutorialmissions.txt");
        LoadTutorialMissions(rawData, tutorialMissions);
    }

    /// <summary>
    /// Loads strings for StringManager.currentLangId, so the file name changes with language, for
    /// example "Translations - en.txt". It calls InitPath itself, so it works before Init. Parsed
    /// data goes to StringManager.LoadTranslation rather than to a dictionary in this class.
    /// </summary>
    public static void LoadTranslation()
    {
        InitPath();

        var filePath = internalPath + "Translations - " + StringManager.currentLangId + ".txt";
        if (System.IO.File.Exists(filePath) && useDownloadedData)
        {
            string content = System.IO.File.ReadAllText(filePath);

            if (!string.IsNullOrEmpty(content))
            {
                // Uses the translation-specific parser with the pair 0 and 1, unlike the 1 and 2
                // passed for game tables.
                TSVData tsv = TSVData.GetDataFromTSVTextTranslation(content, 0, 1);

                if (tsv != null)
                {
                    StringManager.LoadTranslation(tsv);
                    return;
                }
            }
        }

        // The bundled fallback uses the same language-dependent name and the same 0 and 1 pair as
        // the downloaded branch.
        TSVData rawData = TSVData.GetDataFromTSVFileTranslation(rawDataPath + "Translations - " + StringManager.currentLangId + ".txt", 0, 1);
        StringManager.LoadTranslation(rawData);
    }

    /// <summary>
    /// Parses tutorial mission rows into the given dictionary, keyed by the textual id. Besides the
    /// usual mission columns, it reads wave timing, a forced gun and an optional route.
    /// </summary>
    public static void LoadTutorialMissions(TSVData rawData, Dictionary<string, TutorialMission> missionDict)
    {
        missionDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                TutorialMission mission = new TutorialMission();

                if (dicItem.ContainsKey("id"))
                {
                    // The textual id becomes both mission.type and the dictionary key used by Add
                    // at the end of the row. A row without "id" is added under whatever value type
                    // already holds.
                    mission.type = dicItem["id"];
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    mission.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    mission.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("enemy_spawn_point"))
                {
                    mission.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    // season must name a DayTime member or be a number; any other text makes
                    // Enum.Parse throw ArgumentException.
                    mission.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    mission.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    mission.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    mission.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time"))
                {
                    mission.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    mission.descriptionNo = dicItem["descr_no"];
                }

                // GetTargetEnemy always returns a new object, even for rows without enemy_id, so
                // targetEnemy is never null after this step.
                mission.targetEnemy = GetTargetEnemy(dicItem);

                // An empty aim_mission cell is tolerated here and leaves targetsToKill unchanged.
                // LoadNormalMissions accepts only a number in this column.
                if (dicItem.ContainsKey("aim_mission") && dicItem["aim_mission"] != string.Empty)
                {
                    mission.targetsToKill = int.Parse(dicItem["aim_mission"]);
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    mission.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                if (dicItem.ContainsKey("mod_hp"))
                {
                    mission.bonusHP = int.Parse(dicItem["mod_hp"]);
                }

                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    mission.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    mission.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    mission.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    mission.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    mission.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    mission.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    // The QTE modifiers are floats parsed with the invariant culture, so "0.75"
                    // reads the same under every device locale.
                    mission.qtePart1SuccessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    mission.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    mission.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("base_restart_cost"))
                {
                    mission.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    mission.timeBonus = int.Parse(dicItem["time_bonus_time"]);
                }

                // Wave timing cells may be blank; the empty-string check keeps float.Parse from
                // seeing an empty value.
                if (dicItem.ContainsKey("delay_between_waves") && dicItem["delay_between_waves"] != string.Empty)
                {
                    mission.delayBetweenWaves = float.Parse(dicItem["delay_between_waves"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("time_between_spawning") && dicItem["time_between_spawning"] != string.Empty)
                {
                    mission.delayInWave = float.Parse(dicItem["time_between_spawning"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("gun_id") && dicItem["gun_id"] != string.Empty)
                {
                    mission.gunID = int.Parse(dicItem["gun_id"]);
                }

                // The route is a semicolon list of ints; for example, "2;5;9" becomes {2, 5, 9}.
                // An empty cell leaves freelanceRoute unassigned.
                if (dicItem.ContainsKey("freelance_route") && dicItem["freelance_route"] != string.Empty)
                {
                    string[] whole = dicItem["freelance_route"].Split(';');
                    mission.freelanceRoute = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        mission.freelanceRoute[c] = int.Parse(whole[c]);
                    }
                }

                // A repeated textual id throws ArgumentException, and rows already added stay in
                // the dictionary.
                missionDict.Add(mission.type, mission);
            }
        }
    }

    /// <summary>
    /// Reloads one table by its internal name, using the same parameterless loaders Init uses, so
    /// each still prefers the persistent copy when useDownloadedData is set. Names are matched
    /// exactly and case-sensitively; any unlisted name falls through the switch and nothing is
    /// reloaded. initialized and Setup are not touched here.
    /// </summary>
    internal static void LoadContent(string internalName)
    {
        switch (internalName)
        {
            // The case label is fixed, but LoadTranslation picks its file by
            // StringManager.currentLangId, so the current language is reloaded, not necessarily
            // "en".
            case "Translations - en":
                LoadTranslation();
                break;
            case "bossmissions":
                LoadBossMissions();
                break;
            case "bounties":
                LoadBounties();
                break;
            case "dailyhuntingmissions":
                LoadDailyHuntingMissions();
                break;
            case "dailyquestsmodificators":
                LoadDailyQuestsModificators();
                break;
            case "dailyrewards":
                LoadDailyRewards();
                break;
            case "enemiesonmap":
                LoadEnemiesOnMap();
                break;
            case "enemies":
                LoadEnemies();
                break;
            case "freelancehuntermissions":
                LoadFreelanceHunterMissions();
                break;
            case "freelancepreymissions":
                LoadFreelancePreyMissions();
                break;
            case "guns":
                LoadGuns();
                break;
            case "normalmissions":
                LoadNormalMissions();
                break;
            case "playerranks":
                LoadPlayerRanks();
                break;
            case "shopitems":
                LoadShopItems();
                break;
            case "specialoffers":
                LoadSpecialOffers();
                break;
            case "tutorialmissions":
                LoadTutorialMissions();
                break;
            // This name is matched but reloads nothing. In this class, modificators are re-read
            // only through ModificatorsManager.TryLoadLocalConfig, in Init and
            // OnModificatorsLoaded.
            case "modificators-and":
                break;
        }
    }

    /// <summary>
    /// Parses special offers, including their packed item lists and the flags that mark which items
    /// are guns. The dictionary is cleared first and filled row by row.
    /// </summary>
    public static void LoadSpecialOffers(TSVData rawData)
    {
        specialOffers.Clear();
        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                SpecialOffer offer = new SpecialOffer();
                if (dicItem.ContainsKey("id"))
                {
                    offer.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("name_text_id") && !string.IsNullOrEmpty(dicItem["name_text_id"]))
                {
                    offer.offerNameID = dicItem["name_text_id"];
                }

                if (dicItem.ContainsKey("descr_text_id") && !string.IsNullOrEmpty(dicItem["descr_text_id"]))
                {
                    offer.offerDescrID = dicItem["descr_text_id"];
                }

                int[] gunIds = null;
                // iap_item_gun lists 1-based positions into the offer's item list, separated by
                // semicolons. For example, "2;4" marks the second and fourth items as guns once
                // offerItems has been built below.
                if (dicItem.ContainsKey("iap_item_gun") && dicItem["iap_item_gun"] != string.Empty)
                {
                    string[] gunIdsStr = dicItem["iap_item_gun"].Split(';');
                    gunIds = new int[gunIdsStr.Length];
                    for (int k = 0; k < gunIdsStr.Length; k++)
                    {
                        gunIds[k] = int.Parse(gunIdsStr[k]);
                    }
                }

                if (dicItem.ContainsKey("iap_items"))
                {
                    // Items are separated by the literal "|===|". Each item is five semicolon
                    // fields in fixed order: item id, amount, sprite id, name text id and an
                    // amount-enabled flag. For example, "7;100;3;txt7;1" gives itemID 7, amount
                    // 100, sprite 3, name "txt7" and amountEnabled true. An item with fewer than
                    // five fields throws IndexOutOfRangeException.
                    string[] items = dicItem["iap_items"].Split(new string[] { "|===|" }, StringSplitOptions.None);
                    offer.offerItems = new SpecialOffer.OfferItem[items.Length];
                    for (int k = 0; k < items.Length; k++)
                    {
                        offer.offerItems[k] = new SpecialOffer.OfferItem();
                        var strings = items[k].Split(';');
                        offer.offerItems[k].itemID = int.Parse(strings[0]);
                        offer.offerItems[k].itemAmount = int.Parse(strings[1]);
                        offer.offerItems[k].spriteID = int.Parse(strings[2]);
                        offer.offerItems[k].itemNameID = strings[3];
                        offer.offerItems[k].amountEnabled = int.Parse(strings[4]) == 1 ? true : false;
                    }
                }

                // Every item is reset to non-gun first, and then the positions from iap_item_gun
                // are flagged. Position k maps to index k - 1, so each listed position must lie
                // between 1 and the item count.
                for (int k = 0; k < offer.offerItems.Length; k++)
                {
                    offer.offerItems[k].isGun = false;
                }
                if (gunIds != null)
                {
                    for (int k = 0; k < gunIds.Length; k++)
                    {
                        offer.offerItems[gunIds[k] - 1].isGun = true;
                    }
                }

                if (dicItem.ContainsKey("cost_currency"))
                {
                    offer.offerPriceCurrencyID = dicItem["cost_currency"];
                }
                string str;
                if (dicItem.TryGetValue("cost_quant", out str) && !string.IsNullOrEmpty(str))
                {
                    // Same invariant-culture price parsing as the shop, skipped when the cell is
                    // absent or empty.
                    offer.offerPrice = float.Parse(str, CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("advert_out"))
                {
                    offer.advertiseOut = int.Parse(dicItem["advert_out"]) == 1 ? true : false;
                }
                if (dicItem.ContainsKey("is_free"))
                {
                    // is_free and advert_out both treat only the integer 1 as true.
                    offer.isFree = int.Parse(dicItem["is_free"]) == 1 ? true : false;
                }

                if (dicItem.ContainsKey("offer_discount") && !string.IsNullOrEmpty(dicItem["offer_discount"]))
                {
                    // An empty discount cell is skipped, leaving discountPercent unchanged.
                    offer.discountPercent = int.Parse(dicItem["offer_discount"]);
                }

                if (dicItem.ContainsKey("iap_id"))
                {
                    offer.iapID = dicItem["iap_id"];
                }

                if (dicItem.ContainsKey("offer_template_id"))
                {
                    offer.offerTemplateID = int.Parse(dicItem["offer_template_id"]);
                }

                // Offers are keyed by id, so a repeated id throws ArgumentException after the
                // earlier rows were added.
                specialOffers.Add(offer.id, offer);
            }
        }
    }

    /// <summary>
    /// Parses bounty rows, skipping inactive ones, and finally rebuilds bounties ordered by the
    /// "order" column. Unlike the other parsers, several columns are mandatory and are read without
    /// a presence check.
    /// </summary>
    public static void LoadBountiesData(TSVData rawData)
    {
        bounties.Clear();
        string bountyKey = string.Empty;
        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                BountyItem bounty = new BountyItem();

                // Rows whose active cell is 0 are skipped entirely; a blank or missing active cell
                // counts as active.
                if (IsFieldCorrect(dicItem, "active"))
                {
                    if (int.Parse(dicItem["active"]) == 0)
                    {
                        continue;
                    }
                }

                // From here on, these columns are read with the indexer and no presence check: id,
                // order, name_id, description_no, quantity, reward_id, reward_quantity and
                // medal_sprite_id. A bounty row missing any of them throws KeyNotFoundException.
                bountyKey = dicItem["id"];

                bounty.order = int.Parse(dicItem["order"]);
                bounty.nameID = int.Parse(dicItem["name_id"]);
                bounty.descriptionID = dicItem["description_no"];

                // An empty description_params cell sets the array to null explicitly. A list such
                // as "10;3" becomes {10, 3}. When the column is absent, the field is left
                // untouched.
                if (dicItem.ContainsKey("description_params"))
                {
                    if (dicItem["description_params"] != string.Empty)
                    {
                        string[] whole = dicItem["description_params"].Split(';');
                        bounty.desciptionParams = new int[whole.Length];
                        for (int c = 0; c < whole.Length; c++)
                        {
                            bounty.desciptionParams[c] = int.Parse(whole[c]);
                        }
                    }
                    else
                    {
                        bounty.desciptionParams = null;
                    }
                }

                if (dicItem.ContainsKey("target_id"))
                {
                    // The words "Any" or "All" become the single target -1. Any other value is a
                    // semicolon list, so "4;9" becomes {4, 9}.
                    if (dicItem["target_id"] == "Any" || dicItem["target_id"] == "All")
                    {
                        bounty.targetsID = new int[1];
                        bounty.targetsID[0] = -1;
                    }
                    else
                    {
                        var str = dicItem["target_id"].Split(new char[] { ';' });

                        bounty.targetsID = new int[str.Length];

                        for (int k = 0; k < str.Length; k++)
                        {
                            bounty.targetsID[k] = int.Parse(str[k]);
                        }
                    }

                }

                bounty.quantity = int.Parse(dicItem["quantity"]);
                bounty.rewardID = int.Parse(dicItem["reward_id"]);
                bounty.rewardQuantity = int.Parse(dicItem["reward_quantity"]);
                bounty.medalSpriteID = int.Parse(dicItem["medal_sprite_id"]);

                // Keys are the id text, so two active rows with the same id throw
                // ArgumentException. Inactive duplicates never reach this point.
                bounties.Add(bountyKey, bounty);
            }
        }

        // The rebuild inserts entries in ascending "order", and the new instance replaces the one
        // cleared at the start of the method.
        bounties = bounties.OrderBy(i => i.Value.order).ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// Parses daily reward rows into dailyItems. Every column is optional, and each absent column
    /// leaves its field at the DailyItem default.
    /// </summary>
    public static void LoadDailyRewardsData(TSVData rawData)
    {
        dailyItems.Clear();
        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                DailyItem dailyItem = new DailyItem();
                if (dicItem.ContainsKey("id"))
                {
                    dailyItem.id = int.Parse(dicItem["id"]);
                }
                if (dicItem.ContainsKey("order"))
                {
                    // The "order" column is stored as the reward's day.
                    dailyItem.day = int.Parse(dicItem["order"]);
                }
                if (dicItem.ContainsKey("loop"))
                {
                    // loop is true only for the integer 1.
                    dailyItem.loop = int.Parse(dicItem["loop"]) == 1 ? true : false;
                }
                if (dicItem.ContainsKey("reward_id1"))
                {
                    dailyItem.rewardID1 = int.Parse(dicItem["reward_id1"]);
                }
                if (dicItem.ContainsKey("reward_quantity1"))
                {
                    dailyItem.rewardQuant1 = int.Parse(dicItem["reward_quantity1"]);
                }
                if (dicItem.ContainsKey("reward_id2"))
                {
                    dailyItem.rewardID2 = int.Parse(dicItem["reward_id2"]);
                }
                if (dicItem.ContainsKey("reward_quantity2"))
                {
                    dailyItem.rewardQuant2 = int.Parse(dicItem["reward_quantity2"]);
                }

                // Keyed by id; a repeated or missing id (all missing ids become 0) throws
                // ArgumentException on the second occurrence.
                dailyItems.Add(dailyItem.id, dailyItem);
            }
        }
    }

    /// <summary>
    /// Parses enemy rows into the given dictionary: stats, speeds, QTE modifiers, size and
    /// presentation transform.
    /// </summary>
    public static void LoadEnemies(TSVData rawData, Dictionary<int, Enemy> enemyDict)
    {
        enemyDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                Enemy enemy = new Enemy();

                if (dicItem.ContainsKey("id"))
                {
                    enemy.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("prefab_id"))
                {
                    enemy.prefabID = int.Parse(dicItem["prefab_id"]);
                }

                if (dicItem.ContainsKey("type"))
                {
                    // type must name a TypesOfEnemies member or be a number, or Enum.Parse throws
                    // ArgumentException.
                    enemy.type = (TypesOfEnemies)Enum.Parse(typeof(TypesOfEnemies), dicItem["type"]);
                }

                if (dicItem.ContainsKey("hp"))
                {
                    enemy.hp = int.Parse(dicItem["hp"]);
                }

                // speed_1 and speed_2 become the normal and action speeds. All enemy floats are
                // read with the invariant culture, so a dot is the decimal separator.
                if (dicItem.ContainsKey("speed_1"))
                {
                    enemy.normalSpeed = float.Parse(dicItem["speed_1"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("speed_2"))
                {
                    enemy.actionSpeed = float.Parse(dicItem["speed_2"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("acceleration"))
                {
                    enemy.acceleration = float.Parse(dicItem["acceleration"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("reaction_time"))
                {
                    enemy.reactionDelay = float.Parse(dicItem["reaction_time"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    enemy.qtePart1SuccsessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    enemy.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    enemy.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                // height and length stay -1 when their cells are missing or blank. Both values,
                // real or -1, are always passed to SetInformationTemplate.
                float height = -1f, length = -1f;

                if (IsFieldCorrect(dicItem, "height"))
                {
                    height = float.Parse(dicItem["height"], CultureInfo.InvariantCulture);
                }

                if (IsFieldCorrect(dicItem, "length"))
                {
                    length = float.Parse(dicItem["length"], CultureInfo.InvariantCulture);
                }

                enemy.SetInformationTemplate(height, length);

                // Presentation vectors need exactly three semicolon parts, for example "0;1.5;-2".
                // Any other count leaves that vector unchanged, but a malformed number in a
                // three-part value still throws FormatException.
                if (dicItem.ContainsKey("presentation_position"))
                {
                    string[] whole = dicItem["presentation_position"].Split(';');

                    if (whole.Length == 3)
                    {
                        enemy.presentationPosition.x = float.Parse(whole[0], CultureInfo.InvariantCulture);
                        enemy.presentationPosition.y = float.Parse(whole[1], CultureInfo.InvariantCulture);
                        enemy.presentationPosition.z = float.Parse(whole[2], CultureInfo.InvariantCulture);
                    }
                }

                if (dicItem.ContainsKey("presentation_rotation"))
                {
                    string[] whole = dicItem["presentation_rotation"].Split(';');

                    if (whole.Length == 3)
                    {
                        enemy.presentationRotation.x = float.Parse(whole[0], CultureInfo.InvariantCulture);
                        enemy.presentationRotation.y = float.Parse(whole[1], CultureInfo.InvariantCulture);
                        enemy.presentationRotation.z = float.Parse(whole[2], CultureInfo.InvariantCulture);
                    }
                }

                if (dicItem.ContainsKey("presentation_scale"))
                {
                    string[] whole = dicItem["presentation_scale"].Split(';');

                    if (whole.Length == 3)
                    {
                        enemy.presentationScale.x = float.Parse(whole[0], CultureInfo.InvariantCulture);
                        enemy.presentationScale.y = float.Parse(whole[1], CultureInfo.InvariantCulture);
                        enemy.presentationScale.z = float.Parse(whole[2], CultureInfo.InvariantCulture);
                    }
                }

                // A repeated enemy id throws ArgumentException, leaving earlier enemies already in
                // the dictionary.
                enemyDict.Add(enemy.id, enemy);
            }
        }
    }

    /// <summary>
    /// Builds the map-to-enemies table that GetEnemiesList reads. Each row contributes one mapID
    /// and its list of enemy ids.
    /// </summary>
    public static void LoadEnemiesOnMap(TSVData rawData)
    {
        enemiesOnMap.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                List<int> list = new List<int>();

                // A row without mapID is stored under -1. A second such row, or any repeated
                // mapID, throws ArgumentException at Add.
                int mapID = -1;

                if (dicItem.ContainsKey("mapID"))
                {
                    mapID = int.Parse(dicItem["mapID"]);
                }

                if (dicItem.ContainsKey("enemies"))
                {
                    // Empty pieces are skipped, so trailing or doubled semicolons are tolerated:
                    // "12;;15;" yields {12, 15}. A row without an enemies column still stores an
                    // empty list for its map.
                    string[] ids = dicItem["enemies"].Split(new string[] { ";" }, StringSplitOptions.None);
                    foreach (string s in ids)
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            list.Add(int.Parse(s));
                        }
                    }
                }

                // Every row with columns produces an entry, even when its enemy list is empty.
                enemiesOnMap.Add(mapID, list);
            }
        }
    }

    /// <summary>
    /// Parses gun rows into the guns table, one row per gun and upgrade level. The row's "id"
    /// becomes the key used by all the gun lookups.
    /// </summary>
    public static void LoadGuns(TSVData rawData)
    {
        guns.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                Gun gun = new Gun();

                if (dicItem.ContainsKey("id"))
                {
                    gun.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("gun"))
                {
                    gun.gunID = int.Parse(dicItem["gun"]);
                }

                if (dicItem.ContainsKey("water_ressistance"))
                {
                    // Any non-zero number means water-resistant here, while the shop and offer
                    // flags require exactly 1.
                    gun.waterRessistance = int.Parse(dicItem["water_ressistance"]) == 0 ? false : true;
                }

                if (dicItem.ContainsKey("upgrade"))
                {
                    gun.upgradeLevel = int.Parse(dicItem["upgrade"]);
                }

                // map_lock must hold two semicolon parts, min then max, for example "2;6". A
                // single value without a semicolon throws IndexOutOfRangeException on whole[1].
                if (dicItem.ContainsKey("map_lock") && dicItem["map_lock"] != string.Empty)
                {
                    var whole = dicItem["map_lock"].Split(';');
                    gun.mapLockMin = int.Parse(whole[0]);
                    gun.mapLockMax = int.Parse(whole[1]);
                }

                if (dicItem.ContainsKey("cost_id1"))
                {
                    gun.cost1Id = int.Parse(dicItem["cost_id1"]);
                }

                if (dicItem.ContainsKey("cost_quant1"))
                {
                    // A dash in cost_quant1 is stored as -1 instead of being parsed. cost_quant2
                    // has no such rule and must be numeric whenever the column exists.
                    if (dicItem["cost_quant1"] == "-")
                    {
                        gun.cost1Quant = -1;
                    }
                    else
                    {
                        gun.cost1Quant = int.Parse(dicItem["cost_quant1"]);
                    }
                }

                if (dicItem.ContainsKey("cost_id2"))
                {
                    gun.cost2Id = int.Parse(dicItem["cost_id2"]);
                }

                if (dicItem.ContainsKey("cost_quant2"))
                {
                    gun.cost2Quant = int.Parse(dicItem["cost_quant2"]);
                }

                if (dicItem.ContainsKey("upgr_time"))
                {
                    gun.upgradeTime = int.Parse(dicItem["upgr_time"]);
                }

                if (dicItem.ContainsKey("skip_upgr_item"))
                {
                    gun.upgradeSkipID = int.Parse(dicItem["skip_upgr_item"]);
                }

                if (dicItem.ContainsKey("skip_upgr_quant"))
                {
                    gun.upgradeSkipQuant = int.Parse(dicItem["skip_upgr_quant"]);
                }

                if (dicItem.ContainsKey("max_zoom"))
                {
                    gun.maxZoom = int.Parse(dicItem["max_zoom"]);
                }

                if (dicItem.ContainsKey("infravision"))
                {
                    gun.infraVisionTime = int.Parse(dicItem["infravision"]);
                }

                if (dicItem.ContainsKey("dmg"))
                {
                    gun.damage = int.Parse(dicItem["dmg"]);
                }

                if (dicItem.ContainsKey("dmg_water"))
                {
                    gun.damageUnderwater = int.Parse(dicItem["dmg_water"]);
                }

                if (dicItem.ContainsKey("stability"))
                {
                    gun.stability = int.Parse(dicItem["stability"]);
                }

                if (dicItem.ContainsKey("cs"))
                {
                    gun.clipSize = int.Parse(dicItem["cs"]);
                }

                if (dicItem.ContainsKey("reload_bullet"))
                {
                    // reload_bullet is parsed as an int and stored as boltTime, while reload_clip
                    // below is a float stored as reloadTime.
                    gun.boltTime = int.Parse(dicItem["reload_bullet"]);
                }

                if (dicItem.ContainsKey("reload_clip"))
                {
                    gun.reloadTime = float.Parse(dicItem["reload_clip"], CultureInfo.InvariantCulture);
                }

                // A non-numeric scope_id becomes 1, while an empty cell leaves scopeID unchanged.
                if (dicItem.ContainsKey("scope_id") && dicItem["scope_id"] != string.Empty)
                {
                    int result;
                    if (int.TryParse(dicItem["scope_id"], out result))
                    {
                        gun.scopeID = result;
                    }
                    else
                    {
                        gun.scopeID = 1;
                    }
                }
                
                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    // For guns, the QTEAngleMod column feeds qteReloadSection. Missions and
                    // enemies read the same column name into their own angle modifier.
                    gun.qteReloadSection = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("reload_zoom_spd"))
                {
                    gun.reloadZoomedSpeed = float.Parse(dicItem["reload_zoom_spd"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("reload_unzoom_spd"))
                {
                    gun.reloadUnzoomedSpeed = float.Parse(dicItem["reload_unzoom_spd"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("bolt_spd"))
                {
                    gun.boltSpeed = float.Parse(dicItem["bolt_spd"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("shoot_spd"))
                {
                    gun.shootSpeed = float.Parse(dicItem["shoot_spd"], CultureInfo.InvariantCulture);
                }

                // A repeated gun id throws ArgumentException after the earlier guns were stored.
                guns.Add(gun.id, gun);
            }
        }
    }

    /// <summary>
    /// Parses normal missions into the given dictionary, including the target enemy, up to three
    /// fake spawns, hunt order and reward values.
    /// </summary>
    public static void LoadNormalMissions(TSVData rawData, Dictionary<int, Mission> missionDict)
    {
        missionDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                Mission mission = new Mission();

                if (dicItem.ContainsKey("id"))
                {
                    mission.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    mission.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    mission.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("enemy_spawn_point"))
                {
                    mission.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    mission.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("mission"))
                {
                    mission.mission = int.Parse(dicItem["mission"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    mission.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    mission.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("lock_finish_id"))
                {
                    mission.lockFinishID = int.Parse(dicItem["lock_finish_id"]);
                }

                if(dicItem.ContainsKey("lock_head_hunting_id"))
                {
                    mission.lockHeadHuntingID = int.Parse(dicItem["lock_head_hunting_id"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    mission.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time"))
                {
                    mission.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    mission.descriptionNo = dicItem["descr_no"];
                }

                mission.targetEnemy = GetTargetEnemy(dicItem);

                // Here aim_mission must be numeric whenever the column exists. The tutorial and
                // daily hunting parsers skip an empty cell instead.
                if (dicItem.ContainsKey("aim_mission"))
                {
                    mission.targetsToKill = int.Parse(dicItem["aim_mission"]);
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    mission.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                // hunter_order is a semicolon list of ints; for example, "3;1;2" becomes {3, 1,
                // 2}. An empty cell leaves huntOrder unassigned.
                if (dicItem.ContainsKey("hunter_order") && dicItem["hunter_order"] != string.Empty)
                {
                    string[] whole = dicItem["hunter_order"].Split(';');
                    mission.huntOrder = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        mission.huntOrder[c] = int.Parse(whole[c]);
                    }
                }

                // GetFakeData builds the extra spawn entries from the numbered enemy_fake_N
                // columns and returns an empty array when none has a positive quantity.
                mission.fakeEnemies = GetFakeData(dicItem);

                if (dicItem.ContainsKey("mod_hp"))
                {
                    mission.bonusHP = int.Parse(dicItem["mod_hp"]);
                }
                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    mission.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }
                if (dicItem.ContainsKey("mod_fake_humanosaur_hp"))
                {
                    mission.bonusFakeZombieHP = int.Parse(dicItem["mod_fake_humanosaur_hp"]);
                }
                if (dicItem.ContainsKey("mod_fake_humanosaur_hp_rec_dmg"))
                {
                    mission.bonusFakeZombieHPgunDMG = int.Parse(dicItem["mod_fake_humanosaur_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    mission.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    mission.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    mission.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    mission.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    mission.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    mission.qtePart1SuccessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    mission.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    mission.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("base_restart_cost"))
                {
                    mission.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    mission.timeBonus = int.Parse(dicItem["time_bonus_time"]);
                }

                // A repeated mission id throws ArgumentException; missions already added remain in
                // the dictionary.
                missionDict.Add(mission.id, mission);
            }
        }
    }

    /// <summary>
    /// Shared by all mission parsers to build the main target spawn description from one row.
    /// </summary>
    private static BasicMission.EnemySpawnData GetTargetEnemy(Dictionary<string, string> dict)
    {
        BasicMission.EnemySpawnData target = new BasicMission.EnemySpawnData();

        // Nothing else is read unless enemy_id is present and non-empty. Otherwise the untouched
        // EnemySpawnData is returned, so missions without a target still get a non-null object.
        if (IsFieldCorrect(dict, "enemy_id"))
        {
            target.enemyID = int.Parse(dict["enemy_id"]);
            if (IsFieldCorrect(dict, "aim_count"))
            {
                target.maximumInMission = int.Parse(dict["aim_count"]);
            }
            if (IsFieldCorrect(dict, "aim_spawns"))
            {
                // aim_spawns is a semicolon list of spawn ids; for example, "1;4" becomes {1, 4}.
                string[] whole = dict["aim_spawns"].Split(';');
                target.spawns = new int[whole.Length];
                for (int c = 0; c < whole.Length; c++)
                {
                    target.spawns[c] = int.Parse(whole[c]);
                }

            }
            if (IsFieldCorrect(dict, "mod_normal_spd"))
            {
                target.bonusNormalSpeed = float.Parse(dict["mod_normal_spd"], CultureInfo.InvariantCulture);
            }

            if (IsFieldCorrect(dict, "mod_alert_spd"))
            {
                target.bonusAlertSpeed = float.Parse(dict["mod_alert_spd"], CultureInfo.InvariantCulture);
            }

            if (IsFieldCorrect(dict, "mod_cooldown"))
            {
                target.bonusReactionDelay = float.Parse(dict["mod_cooldown"], CultureInfo.InvariantCulture);
            }

            // target_spawn_amount is one number or a min;max pair. "2;4" gives min 2 and max 4,
            // and "3" gives 3 for both. Parts after the second are ignored.
            if (IsFieldCorrect(dict, "target_spawn_amount"))
            {
                var whole = dict["target_spawn_amount"].Split(';');
                if (whole.Length > 1)
                {
                    target.amountPerWaveMin = int.Parse(whole[0]);
                    target.amountPerWaveMax = int.Parse(whole[1]);
                }
                else
                {
                    target.amountPerWaveMin = target.amountPerWaveMax = int.Parse(whole[0]);
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Builds up to three fake spawn entries from the numbered columns with suffix 1 to 3.
    /// </summary>
    private static BasicMission.EnemySpawnData[] GetFakeData(Dictionary<string, string> dict)
    {
        int numberOfFake = 0;
        // Counts how many of the three enemy_quant_N cells hold a number above 0; a non-numeric
        // cell throws FormatException here. The count becomes the array length.
        for (int i = 1; i <= 3; i++)
        {
            if (dict.ContainsKey("enemy_quant_" + i) && (dict["enemy_quant_" + i] != string.Empty) && (int.Parse(dict["enemy_quant_" + i]) > 0))
            {
                numberOfFake++;
            }
        }

        BasicMission.EnemySpawnData[] result = new BasicMission.EnemySpawnData[numberOfFake];

        // Slots are then read as 1, 2 and so on up to that count. With enemy_quant_1 = 2 and
        // enemy_quant_2 = 5, slots 1 and 2 are filled. Each entry reads its own enemy_fake_N,
        // enemy_quant_N, enemy_sp_N, the speed and cooldown modifiers, and fake_spawn_amount_N.
        for (int i = 1; i <= result.Length; i++)
        {
            result[i - 1] = new BasicMission.EnemySpawnData();
            if (IsFieldCorrect(dict, "enemy_fake_" + i))
            {
                result[i - 1].enemyID = int.Parse(dict["enemy_fake_" + i]);
            }
            if (IsFieldCorrect(dict, "enemy_quant_" + i))
            {
                result[i - 1].maximumInMission = int.Parse(dict["enemy_quant_" + i]);
            }
            if (IsFieldCorrect(dict, "enemy_sp_" + i))
            {
                string[] whole = dict["enemy_sp_" + i].Split(';');
                result[i - 1].spawns = new int[whole.Length];
                for (int c = 0; c < whole.Length; c++)
                {
                    result[i - 1].spawns[c] = int.Parse(whole[c]);
                }
            }
            if (IsFieldCorrect(dict, "mod_normal_spd_fake_" + i))
            {
                result[i - 1].bonusNormalSpeed = float.Parse(dict["mod_normal_spd_fake_" + i], CultureInfo.InvariantCulture);
            }
            if (IsFieldCorrect(dict, "mod_alert_spd_fake_" + i))
            {
                result[i - 1].bonusAlertSpeed = float.Parse(dict["mod_alert_spd_fake_" + i], CultureInfo.InvariantCulture);
            }
            if (IsFieldCorrect(dict, "mod_cooldown_fake_" + i))
            {
                result[i - 1].bonusReactionDelay = float.Parse(dict["mod_cooldown_fake_" + i], CultureInfo.InvariantCulture);
            }
            // Same one-number or min;max rule as target_spawn_amount: "1;3" gives 1 and 3.
            if (IsFieldCorrect(dict, "fake_spawn_amount_" + i))
            {
                var whole = dict["fake_spawn_amount_" + i].Split(';');
                if (whole.Length > 1)
                {
                    result[i - 1].amountPerWaveMin = int.Parse(whole[0]);
                    result[i - 1].amountPerWaveMax = int.Parse(whole[1]);
                }
                else
                {
                    result[i - 1].amountPerWaveMin = result[i - 1].amountPerWaveMax = int.Parse(whole[0]);
                }
            }
        }

        // With no positive quantities, the result is an empty array, never null.
        return result;
    }

    /// <summary>
    /// Parses boss missions into the given dictionary. Besides the normal mission columns, boss
    /// rows carry two extra description ids.
    /// </summary>
    public static void LoadBossMissions(TSVData rawData, Dictionary<int, BossMission> bossDict)
    {
        bossDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                BossMission boss = new BossMission();

                if (dicItem.ContainsKey("id"))
                {
                    boss.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    boss.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    boss.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("enemy_spawn_point"))
                {
                    boss.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    boss.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("mission"))
                {
                    boss.mission = int.Parse(dicItem["mission"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    boss.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    boss.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("lock_finish_id"))
                {
                    boss.lockFinishID = int.Parse(dicItem["lock_finish_id"]);
                }

                if (dicItem.ContainsKey("lock_head_hunting_id"))
                {
                    boss.lockHeadHuntingID = int.Parse(dicItem["lock_head_hunting_id"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    boss.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time"))
                {
                    boss.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    boss.descriptionNo = dicItem["descr_no"];
                }

                // Boss rows have two description text ids beyond descr_no, both stored as text.
                if (dicItem.ContainsKey("descr_loading_no"))
                {
                    boss.descriptionLoaderNo = dicItem["descr_loading_no"];
                }

                if (dicItem.ContainsKey("descr_preview_no"))
                {
                    boss.descriptionPreviewNo = dicItem["descr_preview_no"];
                }

                // Same target parsing as the other missions, so targetEnemy is non-null even
                // without enemy_id.
                boss.targetEnemy = GetTargetEnemy(dicItem);
                
                if (dicItem.ContainsKey("aim_mission"))
                {
                    boss.targetsToKill = int.Parse(dicItem["aim_mission"]);
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    boss.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                if (dicItem.ContainsKey("mod_hp"))
                {
                    boss.bonusHP = int.Parse(dicItem["mod_hp"]);
                }

                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    boss.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    boss.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    boss.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    boss.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    boss.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    boss.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    boss.qtePart1SuccessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    boss.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    boss.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                // An empty base_restart_cost is skipped here, while the normal and freelance
                // parsers need a number whenever the column exists.
                if (dicItem.ContainsKey("base_restart_cost") && !string.IsNullOrEmpty(dicItem["base_restart_cost"]))
                {
                    boss.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    boss.timeBonus = int.Parse(dicItem["time_bonus_time"]);
                }

                // A repeated boss id throws ArgumentException; earlier bosses stay stored.
                bossDict.Add(boss.id, boss);
            }
        }
    }

    /// <summary>
    /// Parses freelance prey missions into the given dictionary. In these rows, target counts and
    /// time bonuses are min/max ranges rather than single values.
    /// </summary>
    public static void LoadFreelancePreyMissions(TSVData rawData, Dictionary<int, FreelancePrey> freelanceDict)
    {
        freelanceDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                FreelancePrey freelance = new FreelancePrey();

                if (dicItem.ContainsKey("id"))
                {
                    freelance.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    freelance.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                // level_id is read by the freelance and hunter parsers only.
                if (dicItem.ContainsKey("level_id"))
                {
                    freelance.levelID = int.Parse(dicItem["level_id"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    freelance.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("enemy_spawn_point"))
                {
                    freelance.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    freelance.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("mission"))
                {
                    freelance.mission = int.Parse(dicItem["mission"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    freelance.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    freelance.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("lock_finish_id"))
                {
                    freelance.lockFinishID = int.Parse(dicItem["lock_finish_id"]);
                }

                // lock_finish_max_id pairs with lock_finish_id; normal and boss missions do not
                // read it.
                if (dicItem.ContainsKey("lock_finish_max_id"))
                {
                    freelance.lockFinishMaxID = int.Parse(dicItem["lock_finish_max_id"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    freelance.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time"))
                {
                    freelance.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    freelance.descriptionNo = dicItem["descr_no"];
                }

                freelance.targetEnemy = GetTargetEnemy(dicItem);

                if (dicItem.ContainsKey("aim_mission"))
                {
                    // aim_mission becomes a min and max target count: "3;6" gives 3 and 6, and "4"
                    // gives 4 for both.
                    string[] whole = dicItem["aim_mission"].Split(';');
                    if (whole.Length > 1)
                    {
                        freelance.enemyAimCountMin = int.Parse(whole[0]);
                        freelance.enemyAimCountMax = int.Parse(whole[1]);
                    }
                    else
                    {
                        freelance.enemyAimCountMin = freelance.enemyAimCountMax = int.Parse(whole[0]);
                    }
                }

                if (dicItem.ContainsKey("delay_between_waves"))
                {
                    freelance.delayBetweenWaves = float.Parse(dicItem["delay_between_waves"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("time_between_spawning"))
                {
                    freelance.delayInWave = float.Parse(dicItem["time_between_spawning"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    freelance.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                if (dicItem.ContainsKey("mod_hp"))
                {
                    freelance.bonusHP = int.Parse(dicItem["mod_hp"]);
                }

                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    freelance.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    freelance.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    freelance.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    freelance.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    freelance.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("floatingText"))
                {
                    // floatingText is parsed as an int into bonusText.
                    freelance.bonusText = int.Parse(dicItem["floatingText"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    freelance.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("freelance_route") && dicItem["freelance_route"] != string.Empty)
                {
                    string[] whole = dicItem["freelance_route"].Split(';');
                    freelance.freelanceRoute = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        freelance.freelanceRoute[c] = int.Parse(whole[c]);
                    }
                }

                // attack_route is parsed like freelance_route: "7;8" becomes {7, 8}, and an empty
                // cell leaves it unassigned.
                if(dicItem.ContainsKey("attack_route") && dicItem["attack_route"] != string.Empty)
                {
                    string[] whole = dicItem["attack_route"].Split(';');
                    freelance.attackRoute = new int[whole.Length];
                    for(int c = 0; c < whole.Length; c++)
                    {
                       freelance.attackRoute[c] = int.Parse(whole[c]);
                    }
                }

                if (dicItem.ContainsKey("base_restart_cost"))
                {
                    freelance.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    // time_bonus_time is a range here: "10;20" gives min 10 and max 20, and "15"
                    // gives 15 for both.
                    var whole = dicItem["time_bonus_time"].Split(';');
                    if (whole.Length > 1)
                    {
                        freelance.timeBonusMin = int.Parse(whole[0]);
                        freelance.timeBonusMax = int.Parse(whole[1]);
                    }
                    else
                    {
                        freelance.timeBonusMin = freelance.timeBonusMax = int.Parse(whole[0]);
                    }
                }

                // A repeated id throws ArgumentException; rows already added stay in the
                // dictionary.
                freelanceDict.Add(freelance.id, freelance);
            }
        }
    }

    /// <summary>
    /// Parses freelance hunter missions with the same ranges and routes as the prey parser, plus
    /// QTE modifiers and aggro_on_start. The results go to a dictionary separate from the prey
    /// missions.
    /// </summary>
    public static void LoadFreelanceHunterMissions(TSVData rawData, Dictionary<int, FreelanceHunter> freelanceDict)
    {
        freelanceDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                FreelanceHunter freelance = new FreelanceHunter();

                if (dicItem.ContainsKey("id"))
                {
                    freelance.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    freelance.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                if (dicItem.ContainsKey("level_id"))
                {
                    freelance.levelID = int.Parse(dicItem["level_id"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    freelance.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("enemy_spawn_point"))
                {
                    freelance.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    freelance.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("mission"))
                {
                    freelance.mission = int.Parse(dicItem["mission"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    freelance.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    freelance.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("lock_finish_id"))
                {
                    freelance.lockFinishID = int.Parse(dicItem["lock_finish_id"]);
                }

                if (dicItem.ContainsKey("lock_finish_max_id"))
                {
                    freelance.lockFinishMaxID = int.Parse(dicItem["lock_finish_max_id"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    freelance.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time"))
                {
                    freelance.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    freelance.descriptionNo = dicItem["descr_no"];
                }

                freelance.targetEnemy = GetTargetEnemy(dicItem);

                if (dicItem.ContainsKey("aim_mission"))
                {
                    string[] whole = dicItem["aim_mission"].Split(';');
                    if (whole.Length > 1)
                    {
                        freelance.enemyAimCountMin = int.Parse(whole[0]);
                        freelance.enemyAimCountMax = int.Parse(whole[1]);
                    }
                    else
                    {
                        freelance.enemyAimCountMin = freelance.enemyAimCountMax = int.Parse(whole[0]);
                    }
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    freelance.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                if (dicItem.ContainsKey("delay_between_waves"))
                {
                    freelance.delayBetweenWaves = float.Parse(dicItem["delay_between_waves"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("time_between_spawning"))
                {
                    freelance.delayInWave = float.Parse(dicItem["time_between_spawning"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("mod_hp"))
                {
                    freelance.bonusHP = int.Parse(dicItem["mod_hp"]);
                }

                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    freelance.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    freelance.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    freelance.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    freelance.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    freelance.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("floatingText"))
                {
                    freelance.bonusText = int.Parse(dicItem["floatingText"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    freelance.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    freelance.qtePart1SuccessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    freelance.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    freelance.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("freelance_route") && dicItem["freelance_route"] != string.Empty)
                {
                    string[] whole = dicItem["freelance_route"].Split(';');
                    freelance.freelanceRoute = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        freelance.freelanceRoute[c] = int.Parse(whole[c]);
                    }
                }

                if (dicItem.ContainsKey("attack_route") && dicItem["attack_route"] != string.Empty)
                {
                    string[] whole = dicItem["attack_route"].Split(';');
                    freelance.attackRoute = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        freelance.attackRoute[c] = int.Parse(whole[c]);
                    }
                }

                if (dicItem.ContainsKey("base_restart_cost"))
                {
                    freelance.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    var whole = dicItem["time_bonus_time"].Split(';');
                    if (whole.Length > 1)
                    {
                        freelance.timeBonusMin = int.Parse(whole[0]);
                        freelance.timeBonusMax = int.Parse(whole[1]);
                    }
                    else
                    {
                        freelance.timeBonusMin = freelance.timeBonusMax = int.Parse(whole[0]);
                    }
                }

                if (dicItem.ContainsKey("aggro_on_start"))
                {
                    // Any non-zero number starts the mission aggressive.
                    freelance.attackOnStart = int.Parse(dicItem["aggro_on_start"]) == 0 ? false : true;
                }

                freelanceDict.Add(freelance.id, freelance);
            }
        }
    }

    /// <summary>
    /// Parses daily hunting missions into the given dictionary. These rows combine normal mission
    /// columns with fake spawns, a freelance-style route, rewards and a skip cost.
    /// </summary>
    public static void LoadDailyHuntingMissions(TSVData rawData, Dictionary<int, DailyHunting> dailyHuntingDict)
    {
        dailyHuntingDict.Clear();

        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                DailyHunting dailyHunting = new DailyHunting();

                if (dicItem.ContainsKey("id"))
                {
                    dailyHunting.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("map_group_id"))
                {
                    dailyHunting.mapGroupID = int.Parse(dicItem["map_group_id"]);
                }

                if (dicItem.ContainsKey("is_freelance_mechanic"))
                {
                    // Any non-zero number marks the row as using the freelance mechanic.
                    dailyHunting.isFreelanceMechanic = int.Parse(dicItem["is_freelance_mechanic"]) == 0 ? false : true;
                }

                if (dicItem.ContainsKey("aggro_on_start"))
                {
                    dailyHunting.attackOnStart = int.Parse(dicItem["aggro_on_start"]) == 0 ? false : true;
                }

                if (dicItem.ContainsKey("enemy_spawn_point") && dicItem["enemy_spawn_point"] != string.Empty)
                {
                    dailyHunting.enemySpawnID = int.Parse(dicItem["enemy_spawn_point"]);
                }

                if (dicItem.ContainsKey("player_spawn_id"))
                {
                    dailyHunting.playerSpawnID = int.Parse(dicItem["player_spawn_id"]);
                }

                if (dicItem.ContainsKey("season"))
                {
                    dailyHunting.season = (DayTime)Enum.Parse(typeof(DayTime), dicItem["season"]);
                }

                if (dicItem.ContainsKey("mission"))
                {
                    dailyHunting.mission = int.Parse(dicItem["mission"]);
                }

                if (dicItem.ContainsKey("fog_chance"))
                {
                    dailyHunting.fogChance = int.Parse(dicItem["fog_chance"]);
                }

                if (dicItem.ContainsKey("fog_effect"))
                {
                    dailyHunting.fogEffect = int.Parse(dicItem["fog_effect"]);
                }

                if (dicItem.ContainsKey("lock_finish_id"))
                {
                    dailyHunting.lockFinishID = int.Parse(dicItem["lock_finish_id"]);
                }

                if (dicItem.ContainsKey("lock_head_hunting_id"))
                {
                    dailyHunting.lockHeadHuntingID = int.Parse(dicItem["lock_head_hunting_id"]);
                }

                if (dicItem.ContainsKey("energy_cost"))
                {
                    dailyHunting.energyCost = int.Parse(dicItem["energy_cost"]);
                }

                if (dicItem.ContainsKey("time") && dicItem["time"] != string.Empty)
                {
                    dailyHunting.timeForKill = int.Parse(dicItem["time"]);
                }

                if (dicItem.ContainsKey("descr_no"))
                {
                    dailyHunting.descriptionNo = dicItem["descr_no"];
                }

                dailyHunting.targetEnemy = GetTargetEnemy(dicItem);

                if (dicItem.ContainsKey("aim_mission") && dicItem["aim_mission"] != string.Empty)
                {
                    dailyHunting.targetsToKill = int.Parse(dicItem["aim_mission"]);
                }

                // aim_min_count is read only when present and non-empty, into
                // minimalReservedTargets.
                if (IsFieldCorrect(dicItem, "aim_min_count"))
                {
                    dailyHunting.minimalReservedTargets = int.Parse(dicItem["aim_min_count"]);
                }

                if (IsFieldCorrect(dicItem, "delay_between_waves") && dicItem["delay_between_waves"] != string.Empty)
                {
                    dailyHunting.delayBetweenWaves = float.Parse(dicItem["delay_between_waves"], CultureInfo.InvariantCulture);
                }

                if (IsFieldCorrect(dicItem, "time_between_spawning"))
                {
                    dailyHunting.delayInWave = float.Parse(dicItem["time_between_spawning"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("kill_by"))
                {
                    dailyHunting.killType = (HitBoxType)Enum.Parse(typeof(HitBoxType), dicItem["kill_by"]);
                }

                if (dicItem.ContainsKey("hunter_order") && dicItem["hunter_order"] != string.Empty)
                {
                    string[] whole = dicItem["hunter_order"].Split(';');
                    dailyHunting.huntOrder = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        dailyHunting.huntOrder[c] = int.Parse(whole[c]);
                    }
                }

                if (dicItem.ContainsKey("mod_hp"))
                {
                    dailyHunting.bonusHP = int.Parse(dicItem["mod_hp"]);
                }

                if (dicItem.ContainsKey("mod_hp_rec_dmg"))
                {
                    dailyHunting.bonusHPgunDMG = int.Parse(dicItem["mod_hp_rec_dmg"]);
                }

                if (dicItem.ContainsKey("xp_success"))
                {
                    dailyHunting.xpSuccess = int.Parse(dicItem["xp_success"]);
                }

                if (dicItem.ContainsKey("xp_fail"))
                {
                    dailyHunting.xpFail = int.Parse(dicItem["xp_fail"]);
                }

                if (dicItem.ContainsKey("gold_success"))
                {
                    dailyHunting.goldSuccess = int.Parse(dicItem["gold_success"]);
                }

                if (dicItem.ContainsKey("gold_fail"))
                {
                    dailyHunting.goldFail = int.Parse(dicItem["gold_fail"]);
                }

                if (dicItem.ContainsKey("rec_dmg"))
                {
                    dailyHunting.recommendedDamage = int.Parse(dicItem["rec_dmg"]);
                }

                if (dicItem.ContainsKey("reward_id"))
                {
                    dailyHunting.rewardID = int.Parse(dicItem["reward_id"]);
                }

                if (dicItem.ContainsKey("reward_quant"))
                {
                    dailyHunting.rewardQuant = int.Parse(dicItem["reward_quant"]);
                }

                // Fake spawns are built by the same GetFakeData used for normal missions.
                dailyHunting.fakeEnemies = GetFakeData(dicItem);

                if (dicItem.ContainsKey("freelance_route") && dicItem["freelance_route"] != string.Empty)
                {
                    string[] whole = dicItem["freelance_route"].Split(';');
                    dailyHunting.freelanceRoute = new int[whole.Length];
                    for (int c = 0; c < whole.Length; c++)
                    {
                        dailyHunting.freelanceRoute[c] = int.Parse(whole[c]);
                    }
                }

                // skip_cost must be numeric whenever the column exists.
                if (dicItem.ContainsKey("skip_cost"))
                {
                    dailyHunting.skipCost = int.Parse(dicItem["skip_cost"]);
                }

                if (dicItem.ContainsKey("base_restart_cost"))
                {
                    dailyHunting.restartCost = int.Parse(dicItem["base_restart_cost"]);
                }

                if (dicItem.ContainsKey("time_bonus_time"))
                {
                    dailyHunting.timeBonus = int.Parse(dicItem["time_bonus_time"]);
                }

                if (dicItem.ContainsKey("QTEAngleMod"))
                {
                    dailyHunting.qtePart1SuccessAngleMod = float.Parse(dicItem["QTEAngleMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTERadiusMod"))
                {
                    dailyHunting.qtePart2SuccsessRadiusMod = float.Parse(dicItem["QTERadiusMod"], CultureInfo.InvariantCulture);
                }

                if (dicItem.ContainsKey("QTEDropSpeedMod"))
                {
                    dailyHunting.qtePart2DropSpeedMod = float.Parse(dicItem["QTEDropSpeedMod"], CultureInfo.InvariantCulture);
                }

                dailyHuntingDict.Add(dailyHunting.id, dailyHunting);
            }
        }
    }

    /// <summary>
    /// True only when the key exists and its value is neither null nor empty. Whitespace such as "
    /// " passes, so a cell holding only a space still reaches int.Parse and throws FormatException.
    /// </summary>
    private static bool IsFieldCorrect(Dictionary<string, string> dict, string key)
    {
        return (dict.ContainsKey(key) && !string.IsNullOrEmpty(dict[key]));
    }

    /// <summary>
    /// Parses rank rows and gives each one the cumulative XP of itself and all earlier rows.
    /// </summary>
    public static void LoadPlayerRanks(TSVData rawData)
    {
        int sum = 0;

        playerRanks.Clear();
        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                PlayerRank item = new PlayerRank();

                if (dicItem.ContainsKey("id"))
                {
                    item.id = int.Parse(dicItem["id"]);
                }

                if (dicItem.ContainsKey("xp"))
                {
                    // sum is a running total in row order. Rows with xp 100, 150 and 200 get sumXP
                    // 100, 250 and 450. A row without an xp column adds nothing and keeps its
                    // default sumXP.
                    item.xpToGain = int.Parse(dicItem["xp"]);
                    sum += item.xpToGain;
                    item.sumXP = sum;
                }

                if (dicItem.ContainsKey("reward_id1"))
                {
                    item.rewardID1 = int.Parse(dicItem["reward_id1"]);
                }

                if (dicItem.ContainsKey("reward_quantity1"))
                {
                    item.rewardQuant1 = int.Parse(dicItem["reward_quantity1"]);
                }

                if (dicItem.ContainsKey("reward_id2"))
                {
                    item.rewardID2 = int.Parse(dicItem["reward_id2"]);
                }

                if (dicItem.ContainsKey("reward_quantity2"))
                {
                    item.rewardQuant2 = int.Parse(dicItem["reward_quantity2"]);
                }

                // A repeated rank id throws ArgumentException after the earlier ranks were stored.
                playerRanks.Add(item.id, item);
            }
        }
    }

    /// <summary>
    /// Parses daily quest modifiers; every column is optional.
    /// </summary>
    public static void LoadDailyQuestModificators(TSVData rawData)
    {
        dailyQuestMod.Clear();
        for (int i = 0; i < rawData.Count; i++)
        {
            var dicItem = rawData[i];
            if (dicItem != null && dicItem.Count > 0)
            {
                DailyQuestMod mod = new DailyQuestMod();

                if (dicItem.ContainsKey("id"))
                {
                    mod.id = int.Parse(dicItem["id"]);
                }
                if (dicItem.ContainsKey("additional_quant1"))
                {
                    mod.aditionalQuant1 = int.Parse(dicItem["additional_quant1"]);
                }
                if (dicItem.ContainsKey("additional_quant2"))
                {
                    mod.aditionalQuant2 = int.Parse(dicItem["additional_quant2"]);
                }
                if (dicItem.ContainsKey("mission_id"))
                {
                    // mission_id is stored as lastMission.
                    mod.lastMission = int.Parse(dicItem["mission_id"]);
                }
                if (dicItem.ContainsKey("additional_reward_quant"))
                {
                    mod.additionalRewardQuant = int.Parse(dicItem["additional_reward_quant"]);
                }

                dailyQuestMod.Add(mod.id, mod);
            }
        }
    }

    #endregion

    #region SaveLoad

    /// <summary>
    /// Final step of Init: loads saved player data through PlayerPrefsController, then runs
    /// GC.Collect to reclaim the short-lived strings and rows left by parsing. Only after that does
    /// it set initialized.
    /// </summary>
    public static void Setup()
    {
        PlayerPrefsController.LoadGameData();
        GC.Collect();

        initialized = true;
    }

    public static void SaveToXML(bool forceExternal = false)
    {
        forceExternal = true;
    }

    #endregion

    /// <summary>
    /// Deletes every key stored through DistributedPrefs; the tables loaded by this class are not
    /// affected.
    /// </summary>
    public static void ClearPrefs()
    {        
        DistributedPrefs.DeleteAll();
    }

    #endregion
}
