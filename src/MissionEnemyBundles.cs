/*
 * Loads enemy prefabs from per-enemy asset bundles into a cache and hands them out by enemy ID.
 * LoadMissionEnemyBundles must finish before GetEnemy is called for that mission, since GetEnemy
 * only reads the cache and returns null on a miss. Enemies are cached under their ID, except
 * Constants.zombieID, whose five variants are stored under keys like "1_3", with one picked at
 * random on each GetEnemy call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.AssetBundles;
using UnityEngine;

public class MissionEnemyBundles : MonoBehaviour
{
    private const string enemyBundleName = "enemies/enemy{0}";

    /// <summary>
    /// Keys are the ID string, or ID_variant for the zombie ID; entries are only ever added, never
    /// removed.
    /// </summary>
    private Dictionary<string, GameObject> enemiesPrefabs = new Dictionary<string, GameObject>();

    private string GetBundleName(int id)
    {
        return String.Format(enemyBundleName, id);
    }

    public GameObject GetEnemy(int enemyID)
    {
        GameObject result;
        string keyID;
        if (enemyID == Constants.zombieID)
        {
            // Each call draws a fresh variant, so repeated calls for ID 1 can return different
            // prefabs, e.g. key "1_4"; a variant that failed to load gives null.
            keyID = string.Format("{0}_{1}", enemyID, RandomZombie());
        }
        else
        {
            keyID = enemyID.ToString();
        }
        if (enemiesPrefabs.TryGetValue(keyID, out result))
        {
            return result;
        }
        return null;
    }

    public IEnumerator LoadMissionEnemyBundles(GameMissionData mission)
    {
        // Loads are awaited one after another, target first; IDs already cached are skipped, so
        // repeats among fake enemies cost no extra loading.
        yield return StartCoroutine(LoadEnemy(mission.GetTargetPrefabID(),mission.type));
        for(int i = 0; i<mission.fakeEnemies.Length; i++)
        {
            yield return StartCoroutine(LoadEnemy(mission.fakeEnemies[i].enemyID,mission.type));
        }
    }

    private IEnumerator LoadEnemy(int enemyID, MissionModes missionType)
    {
        string keyID = enemyID.ToString();
        // ID 1 is stored per variant, so its first variant, "1_1", tells that it is loaded.
        if (!enemiesPrefabs.ContainsKey(enemyID == Constants.zombieID ? keyID + "_1" : keyID))
        {
            string bundleName = GetBundleName(enemyID);
            // The bundle must finish loading before assets are requested from it by name.
            yield return AssetBundleManager.LoadAssetBundle(bundleName, null);
            string assetName;
            if (enemyID == Constants.zombieID)
            {
                for (int i = 1; i <= 5; i++)
                {
                    // For ID 1 and i = 3 this requests "Enemy1_3" and caches it as "1_3".
                    assetName = String.Format("Enemy{0}_{1}", keyID, i);
                    CoroutineWithData loadCoro = new CoroutineWithData(CoroutineManager.Instance, AssetBundleManager.GetAssetFromBundle(bundleName, assetName,()=>
                    {
                    },()=>
                    {
                    },true));
                    yield return loadCoro.coroutine;
                    // A failed load leaves the key absent rather than storing null, so GetEnemy
                    // returns null for it.
                    if(loadCoro.result != null)
                    {
                        enemiesPrefabs.Add(enemyID + "_" + i, loadCoro.result as GameObject);
                    }
                    
                }
            }
            else
            {
                if(missionType == MissionModes.Boss)
                {
                    // Boss missions request "Enemy{id}Boss", e.g. "Enemy4Boss", instead of
                    // "Enemy4".
                    assetName = "Enemy" + enemyID + "Boss";
                }
                else
                {
                    assetName = "Enemy" + enemyID;
                }
                
                CoroutineWithData loadCoro = new CoroutineWithData(CoroutineManager.Instance, AssetBundleManager.GetAssetFromBundle(bundleName, assetName, () =>
                {
                },() =>
                {
                },true));
                yield return loadCoro.coroutine;
                if (loadCoro.result != null)
                {
                    enemiesPrefabs.Add(keyID, loadCoro.result as GameObject);
                }
            }
        }
    }

    int RandomZombie()
    {
        // Random.Range with int arguments excludes its upper bound, hence the + 1 so that
        // zombieTypeCount itself can be drawn.
        return UnityEngine.Random.Range(1, Constants.zombieTypeCount + 1); //from 1 to 5 currently
    }
}
