/*
 * Loads four tab-separated text assets from Resources (Missions, Bosses, Freelance1, Freelance2)
 * once into static line arrays, and SetData copies fixed rows from them into the inspector-visible
 * arrays for spawn points, enemy IDs and routes. Each row getter splits one stored line on tabs
 * each time it is called. Numeric rows pass through Convert.ToInt32, while spawn-point ID and
 * route rows stay as strings. The static cache is shared by every instance and is filled lazily by
 * whichever getter runs first.
 */
using UnityEngine;

using System.Linq;

public class DebugAttackArea : MonoBehaviour {

    public PlayerSpawnHelper playerSpawnHelper;
    public SpawnController spawnController;

    public int mapNr;


    //Mission
    public int[] missionPlayerSpawnPoints;

    public int[] missionEnemySpawnPoints;
    public int[] enemyID;

    public int[] enemyFake1ID;
    public int[] enemyFake2ID;

    public string[] enemySpawnPointID;
    public string[] enemyFake1SpawnPointID;
    public string[] enemyFake2SpawnPointID;


    //Boss
    public int[] bossPlayerSpawnPoints;

    public int[] bossEnemySpawnPoints;
    public int[] bossenemyID;

    public string[] bossenemySpawnPointID;


    //Freelance1
    public int[] freelance1PlayerSpawnPoints;
    public string[] freelance1RoutePoints;
    public int[] freelance1LevelID;

    //Freelance2
    public int[] freelance2PlayerSpawnPoints;
    public string[] freelance2RoutePoints;
    public int[] freelance2LevelID;

    /// <summary>
    /// Each holds one text asset split on '\n'. With Windows line endings, every line keeps a
    /// trailing '\r', which ends up on its last tab cell.
    /// </summary>
    private static string[] missionData;
    private static string[] bossData;
    private static string[] freelance1Data;
    private static string[] freelance2Data;


    /// <summary>
    /// Static, so once set it stays set across instances and scene loads, and the assets are read
    /// only once per process.
    /// </summary>
    private static bool Init = false;



    public bool allEnabled = true;


    public bool showBoss;
    public bool showMission;
    public bool showFreelance1;
    public bool showFreelance2;


    public int playerSPSelected = 0;


    /// <summary>
    /// Reused as a temporary for each load, so after Initialize it refers to the last asset loaded.
    /// </summary>
    static TextAsset tsv = null;

    /// <summary>
    /// Init is set only after all four splits succeed. If an asset is missing, the 'as TextAsset'
    /// cast gives null and .text throws before Init is set, so the next getter tries the whole load
    /// again.
    /// </summary>
    static void Initialize()
    {
        if (Init)
            return;

           tsv = Resources.Load("Data/Missions") as TextAsset;
        missionData = tsv.text.Split('\n');

        tsv = Resources.Load("Data/Bosses") as TextAsset;
        bossData = tsv.text.Split('\n');

        tsv = Resources.Load("Data/Freelance1") as TextAsset;
        freelance1Data = tsv.text.Split('\n');

        tsv = Resources.Load("Data/Freelance2") as TextAsset;
        freelance2Data = tsv.text.Split('\n');

        Init = true;
    }


    /// <summary>
    /// The row is a zero-based line index, and an index past the last line throws
    /// IndexOutOfRangeException. For example, with Missions text "1\t2\n3\t4", GetMissionDataRow(1)
    /// returns {"3","4"}.
    /// </summary>
    public static string[] GetMissionDataRow(int row)
    {
        if (!Init)
            Initialize();

        return missionData[row].Split('\t');
    }

    public static string[] GetBossDataRow(int row)
    {
        if (!Init)
            Initialize();

        return bossData[row].Split('\t');
    }

    public static string[] GetFreelance1DataRow(int row)
    {
        if (!Init)
            Initialize();

        return freelance1Data[row].Split('\t');
    }

    public static string[] GetFreelance2DataRow(int row)
    {
        if (!Init)
            Initialize();

        return freelance2Data[row].Split('\t');
    }

    /// <summary>
    /// Missions rows 0 to 7 fill player spawns, enemy spawns, enemy IDs, enemy spawn-point IDs, the
    /// two fake ID rows and their two spawn-point rows. Bosses uses rows 0 to 3 and each Freelance
    /// file uses rows 0 to 2. A non-numeric cell in a converted row, including the empty cell left
    /// by a doubled tab, makes Convert.ToInt32 throw FormatException and stops the remaining
    /// assignments.
    /// </summary>
    public void SetData()
    {
        //MISION
        missionPlayerSpawnPoints = GetMissionDataRow(0).Select(n => System.Convert.ToInt32(n)).ToArray();
        missionEnemySpawnPoints = GetMissionDataRow(1).Select(n => System.Convert.ToInt32(n)).ToArray();
        enemyID = GetMissionDataRow(2).Select(n => System.Convert.ToInt32(n)).ToArray();
        // String rows are stored as the split array itself, with no conversion.
        enemySpawnPointID = GetMissionDataRow(3);

        enemyFake1ID = GetMissionDataRow(4).Select(n => System.Convert.ToInt32(n)).ToArray();
        enemyFake2ID = GetMissionDataRow(5).Select(n => System.Convert.ToInt32(n)).ToArray();
        enemyFake1SpawnPointID = GetMissionDataRow(6);
        enemyFake2SpawnPointID = GetMissionDataRow(7);


        //BOSS
        bossPlayerSpawnPoints = GetBossDataRow(0).Select(n => System.Convert.ToInt32(n)).ToArray();
        bossEnemySpawnPoints = GetBossDataRow(1).Select(n => System.Convert.ToInt32(n)).ToArray();
        bossenemyID = GetBossDataRow(2).Select(n => System.Convert.ToInt32(n)).ToArray();
        bossenemySpawnPointID = GetBossDataRow(3);


        //FREELANCE 1
        freelance1PlayerSpawnPoints = GetFreelance1DataRow(0).Select(n => System.Convert.ToInt32(n)).ToArray();
        freelance1RoutePoints = GetFreelance1DataRow(1);
        freelance1LevelID = GetFreelance1DataRow(2).Select(n => System.Convert.ToInt32(n)).ToArray();


        //FREELANCE 2
        freelance2PlayerSpawnPoints = GetFreelance2DataRow(0).Select(n => System.Convert.ToInt32(n)).ToArray();
        freelance2RoutePoints = GetFreelance2DataRow(1);
        freelance2LevelID = GetFreelance2DataRow(2).Select(n => System.Convert.ToInt32(n)).ToArray();
    }
}
