/*
 * Start launches a coroutine that spawns enemies on a timer. Each pass instantiates the prefab at
 * spwanIndex and names it "enemy" plus a running count. It then passes the enemy the route and the
 * current alert flag, adds it to enemyList and waits spawnPeriod seconds. The loop runs while
 * spawning stays true, and RemoveEnemy drops entries from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class NavPointSpawnController : MonoBehaviour
{
    public GameObject[] enemyObjects;
    public NavPointRoute navPointRoute;
    public GameObject playerObject;

    bool spawning;
    bool isAlerted;
    int spwanIndex;

    public float spawnPeriod = 2f;
    public Color s;

    List<NavPointEnemyController> enemyList = new List<NavPointEnemyController>();

    private void Start()
    {
        StartCoroutine(Spawn());
    }

    IEnumerator Spawn()
    {
        int i = 0;
        spawning = true;
        while (spawning)
        {
            GameObject go = GameObject.Instantiate(enemyObjects[spwanIndex]);
            go.name = "enemy" + (i++);
            NavPointEnemyController enemy = go.GetComponent<NavPointEnemyController>();
            enemy.navPointRoute = navPointRoute;
            enemy.isAlerted = isAlerted;
            enemyList.Add(enemy);
            yield return new WaitForSeconds(spawnPeriod);
        }
    }

    public void RemoveEnemy(NavPointEnemyController enemy)
    {
        enemyList.Remove(enemy);
    }

    void StartSpwan()
    {
        StartCoroutine(Spawn());
    }

}
