/*
 * Drives how enemies react when the player is spotted (Alert) or uses a stun (Stun), choosing
 * behavior by the current mission mode: freelance, boss or regular mission. For regular missions,
 * enemies are split into zombies, hunters and prey, and each enemy's alert routes become candidate
 * routes. A greedy scheduler then picks the earliest valid candidate, assigns it, and drops that
 * enemy's other candidates, moving a shared time offset later by 0.125 s after each pick. Prey are
 * scheduled after hunters. The isAlerted flag is shared by Alert and Stun and is cleared through
 * ResetHandler while the component is enabled. A freelance stun also starts the EndStun coroutine,
 * which counts down stunTime and then turns spawning back on.
 */
using System.Collections.Generic;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class AlertManager : MonoBehaviour, IReset
{
	#region singleton
	static AlertManager instance = null;

	/// <summary>
	/// The instance.
	/// </summary>
	public static AlertManager Instance
	{
		get
		{
			// On first access, creates a bare GameObject, attaches this component and caches it
			// for later calls.
			if (instance != null)
				return instance;

			GameObject go = new GameObject();
			return instance = go.AddComponent<AlertManager>();
		}
	}
	#endregion

	#region Stun

	/// <summary>
	/// Remaining freelance stun in seconds. Stun sets it and EndStun counts it down.
	/// </summary>
	float stunTime;

	public float StunTime
	{
		get { return stunTime; }
	}

	/// <summary>
	/// Set by both Alert and Stun and cleared only in ResetToDefault. It blocks repeat alerts and
	/// makes Stun reuse each enemy's current alertPointList.
	/// </summary>
	bool isAlerted;

	public bool IsAlerted
	{
		get { return isAlerted; }
	}

	/// <summary>
	/// Alerts all enemies.
	/// </summary>
	public void Alert()
	{
		// Alert takes effect only once until the next reset.
		if (isAlerted)
			return;

		isAlerted = true;

		// The branches are checked in order: freelance, then boss, then regular mission. If none
		// matches, only the flag is set.
		if (MissionInitializer.instance.IsFreelance())
			FreelanceAlert ();
		else if (MissionInitializer.instance.thisMission.type == MissionModes.Boss)
		{
			// In a boss mission, only the first target enemy reacts. It takes its first alert
			// route with a 0.25 reaction time and no wait, and is cast to
			// GroundNavPointEnemyController.
			List<NavPointEnemyController> enemyList = SpawnController.instance.GetTargetEnemies();
			if (enemyList.Count > 0)
			{
				List<GroundNavPointEnemyController.RouteData> routeList = enemyList[0].GetAlertRoutes();
				if (routeList.Count > 0)
				{
					var enemy = enemyList [0] as GroundNavPointEnemyController;
					enemy.Alert (routeList [0].pointList, 0.25f, 0f);
				}
			}
		}
		else if (MissionInitializer.instance.IsMission())
		{
			List<NavPointEnemyController> hunterList = new List<NavPointEnemyController>();
			List<NavPointEnemyController> prayList = new List<NavPointEnemyController>();

			// Target and fake enemies are pooled together. This overload of AddEnemies leaves
			// zombies out.
			AddEnemies(SpawnController.instance.GetTargetEnemies(), ref hunterList, ref prayList);
			AddEnemies(SpawnController.instance.GetFakeEnemies(), ref hunterList, ref prayList);

			List<AlertRoute> alertRouteList = new List<AlertRoute>();

			// Each hunter adds one candidate per alert route. SetAlertPriority keeps just one per
			// enemy.
			for (int i = 0; i < hunterList.Count; i++)
			{
				List<GroundNavPointEnemyController.RouteData> routeList = hunterList[i].GetAlertRoutes();

				for (int j = 0; j < routeList.Count; j++)
					alertRouteList.Add(new AlertRoute(routeList[j].pointList, hunterList[i] as GroundNavPointEnemyController));
			}

			List<AlertRoute> alertRoutePrayList = new List<AlertRoute>();

			for (int i = 0; i < prayList.Count; i++)
			{
				List<GroundNavPointEnemyController.RouteData> routeList = prayList[i].GetAlertRoutes();

				for (int j = 0; j < routeList.Count; j++)
					alertRoutePrayList.Add(new AlertRoute(routeList[j].pointList, prayList[i] as GroundNavPointEnemyController));
			}

			// Prey continue from the reaction time the hunters ended on. For example, with two
			// hunters placed at 0.125 and 0.25, the returned value is 0.375, so the first prey
			// reacts at 0.375.
			float reactionTime = 0.125f;

			reactionTime = SetAlertPriority(alertRouteList, reactionTime, hunterList);
			SetAlertPriority(alertRoutePrayList, reactionTime, prayList);
		}
	}

	/// <summary>
	/// Sets the freelance alert flag. Underwater, every target enemy starts its own alert route.
	/// Otherwise each spawner group is walked: hunters get a route, other non-zombies get
	/// PreyAlert, and zombies are skipped.
	/// </summary>
	private void FreelanceAlert()
	{
        GameStatusHolder.freelanceEnemyAlerted = true;

        if (MissionInitializer.instance.thisMission.IsUnderwater())
        {
            List<NavPointEnemyController> enemies = SpawnController.instance.GetTargetEnemies();

            for (int i = 0; i < enemies.Count; i++)
                enemies[i].StartAlertRoute();
        }
		else
        {
			for (int i = 0; i < SpawnController.instance.FreelanceSpawner.enemyGroups.Count; i++)
			{
				for (int j = 0; j < SpawnController.instance.FreelanceSpawner.enemyGroups[i].Count; j++)
				{
					if (SpawnController.instance.FreelanceSpawner.enemyGroups[i][j].Type != EnemyType.Zombie)
					{
						if (SpawnController.instance.FreelanceSpawner.enemyGroups[i][j].stats.type == TypesOfEnemies.Hunter)
						{
							List<GroundNavPointEnemyController.RouteData> routeList = SpawnController.instance.FreelanceSpawner.enemyGroups[i][j].GetFreelanceAlertRoutes();

							if (routeList.Count > 0)
							{
								var route = new AlertRoute(routeList [0].pointList, SpawnController.instance.FreelanceSpawner.enemyGroups[i][j]);
								// Route times are computed with the Zombie alert type and zero
								// offsets. The first group takes its first route without a
								// validity check.
								route.CalculateTimes(AlertRoute.AlertType.Zombie, 0, 0);

								if (i == 0 || route.IsValid())
								{
									route.CalculateCrossPointsTimes();
									route.SetRouteToEnemy(0);
								}
								else
								{
									// Other groups try the remaining routes in order. If none is
									// valid, they fall back to the last route.
									bool found = false;

									for (int j2 = 1; j2 < routeList.Count; j2++)
									{
										route = new AlertRoute(routeList [j2].pointList, SpawnController.instance.FreelanceSpawner.enemyGroups[i][j]);
										route.CalculateTimes(AlertRoute.AlertType.Zombie, 0, 0);

										if (route.IsValid())
										{
											route.CalculateCrossPointsTimes();
											route.SetRouteToEnemy(0);
											found = true;
											break;
										}
									}

									if (!found)
									{
										route = new AlertRoute(routeList [routeList.Count - 1].pointList, SpawnController.instance.FreelanceSpawner.enemyGroups[i][j]);
										route.CalculateTimes(AlertRoute.AlertType.Zombie, 0, 0);
										route.CalculateCrossPointsTimes();
										route.SetRouteToEnemy(0);
									}
								}
							}
						}
						else
							SpawnController.instance.FreelanceSpawner.enemyGroups[i][j].PreyAlert();
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the cross-point time lists of the spawner belonging to the first target enemy, or the
	/// first fake enemy if there are no targets, so stun scheduling starts from empty cross times.
	/// Only that one spawner is cleared.
	/// </summary>
	private void ClearCrossTimes()
	{
		List<NavPointEnemyController> enemyList = SpawnController.instance.GetTargetEnemies();

		if (enemyList.Count == 0)
			enemyList = SpawnController.instance.GetFakeEnemies();

		if (enemyList.Count > 0)
		{
			BaseSpawner basedSpawner = enemyList[0].enemySpawner;

			for (int i = 0; i < basedSpawner.crossPointList.Count; i++)
				basedSpawner.crossPointList[i].ClearCrossTimeList();
		}
	}
		    
    /// <summary>
    /// Counts down only while global time is active, so paused time does not use up the stun. It
    /// then zeroes stunTime, which may have gone negative on the last frame, and restores spawning.
    /// </summary>
    System.Collections.IEnumerator EndStun()
    {
        while (stunTime > 0)
        {
            if (TimeManager.Instance.IsGlobalTimeActive())
            {
				stunTime -= Time.deltaTime;
			}

            yield return null;
        }

        stunTime = 0;

        GameStatusHolder.spawningDisabled = false;
        GameStatusHolder.spawnTimerModificator = 1;
    }

    /// <summary>
    /// Stuns the enemies.
    /// </summary>
    public void Stun()
	{
        float stun = ModificatorsManager.Instance.GetFloat(MissionInitializer.MissionType == MissionModes.Boss ? "StunTime" : "StunTime");

        if (MissionInitializer.instance.thisMission.isFreelanceMechanic)
        {
			float maxStunCooldown = 0;

            if (MissionInitializer.instance.thisMission.IsUnderwater())
            {
                // Underwater, spawning slows to 0.2. In FreelanceHunter mode, enemies not yet
                // alerted start alert routes before being stunned. maxStunCooldown stays 0 here,
                // so stunTime equals the base stun.
                GameStatusHolder.spawnTimerModificator = 0.2f;

                List<NavPointEnemyController> enemies = SpawnController.instance.GetTargetEnemies();

                for (int i = 0; i < enemies.Count; i++)
                {
                    if (MissionInitializer.instance.thisMission.type == MissionModes.FreelanceHunter && !isAlerted)
                        enemies[i].StartAlertRoute();

                    (enemies[i] as UnderwaterNavPointEnemyController).Stun();
                }
            }
            else
            {
                // Each enemy gets a random extra stun in [mod, mod + 0.5). For every enemy after
                // the first in a group, mod pads the gap when the enemy would reach the one ahead
                // too soon after that enemy recovers.
                float baseStunCooldown = 0.50f;
				float stunCooldownRange = 0.50f;

				float lastStunCooldown = 0;

				// Hunters are put on alert routes before the stun is applied.
				if (MissionInitializer.instance.thisMission.type == MissionModes.FreelanceHunter && !isAlerted)
					FreelanceAlert();
                
                for (int i = 0; i < SpawnController.instance.FreelanceSpawner.enemyGroups.Count; i++)
				{
					List<GroundNavPointEnemyController> enemyList = SpawnController.instance.FreelanceSpawner.enemyGroups[i];

					for (int j = 0; j < enemyList.Count; j++)
					{
						float restingTimeModificator = 0;

						if (j > 0)
						{
							// Horizontal (x/z) distance to the previous enemy, minus this enemy's
							// length, turned into the time needed to cover it from rest.
							float t_travelDistance = Vector2.Distance(new Vector2(enemyList[j].transform.position.x, enemyList[j].transform.position.z), new Vector2(enemyList[j - 1].transform.position.x, enemyList[j - 1].transform.position.z)) - enemyList[j].length;

							float t_enemyTravelTime = AlertRoute.GetTimeFromAcceleration(t_travelDistance, 0, enemyList[j].acceleration);
							float lastTravelTimeDifference = t_enemyTravelTime - lastStunCooldown;

							// For example, a travel time of 0.3 and a previous extra of 0.1 gives
							// a difference of 0.2. That is under 0.5, so mod is 0.3 and the extra
							// falls in [0.3, 0.8).
							if (lastTravelTimeDifference < baseStunCooldown)
								restingTimeModificator = baseStunCooldown - lastTravelTimeDifference;
						}

						lastStunCooldown = UnityEngine.Random.Range(restingTimeModificator, restingTimeModificator + stunCooldownRange);
                        enemyList[j].StunFreelancePray(stun + lastStunCooldown);

                        if (lastStunCooldown > maxStunCooldown)
                            maxStunCooldown = lastStunCooldown;
                    }
				}

                // Spawning stays off until EndStun finishes.
                GameStatusHolder.spawningDisabled = true;
            }

            GameStatusHolder.freelanceEnemyAlerted = true;

            // The countdown covers the longest staggered stun, so spawning resumes only after that
            // stun has run out.
            stunTime = stun + maxStunCooldown;
            StartCoroutine(EndStun());
        }
        else if (MissionInitializer.instance.thisMission.type == MissionModes.Boss)
        {
            List<NavPointEnemyController> enemyList = SpawnController.instance.GetTargetEnemies();

            if (enemyList.Count > 0)
            {
                var enemy = enemyList [0] as GroundNavPointEnemyController;

                // An alerted boss keeps its current alert path. Otherwise its first alert route is
                // used, and nothing happens if it has none.
                if (isAlerted)
                    enemy.Stun(stun, enemy.alertPointList);
                else
                {
                    List<GroundNavPointEnemyController.RouteData> routeList = enemyList[0].GetAlertRoutes();
                    if (routeList.Count > 0)
                        enemy.Stun(stun, routeList[0].pointList);
                }
            }
        }
		else
		{
			// Regular mission: cross times are reset before the new stun schedule is built.
			ClearCrossTimes();

			List <ZombieController> zombieList = new List<ZombieController>();
			List<NavPointEnemyController> hunterList = new List<NavPointEnemyController>();
			List<NavPointEnemyController> prayList = new List<NavPointEnemyController>();

			AddEnemies(SpawnController.instance.GetTargetEnemies(), ref zombieList, ref hunterList, ref prayList);
			AddEnemies(SpawnController.instance.GetFakeEnemies(), ref zombieList, ref hunterList, ref prayList);

            // Zombies are staggered 0.125 s apart, and hunters continue from the raised value. For
            // example, a stun of 3 with two zombies gives 3 and 3.125, and hunters start at 3.25.
            for (int i = 0; i < zombieList.Count; i++)
            {
				zombieList[i].SetAlertRouteAfterStun(stun);
                stun += 0.125f;
            }

            List<AlertRoute> alertRouteList = new List<AlertRoute>();

            for (int i = 0; i < hunterList.Count; i++)
            {
                var enemy = hunterList[i] as GroundNavPointEnemyController;

                // Alerted enemies offer only their current path. Others offer every alert route.
                if (isAlerted)
                    alertRouteList.Add(new AlertRoute(enemy.alertPointList, enemy));
                else
                {
                    List<GroundNavPointEnemyController.RouteData> routeList = enemy.GetAlertRoutes();

                    for (int j = 0; j < routeList.Count; j++)
                        alertRouteList.Add(new AlertRoute(routeList[j].pointList, enemy));
                }
            }

            List<AlertRoute> alertRoutePrayList = new List<AlertRoute>();

            for (int i = 0; i < prayList.Count; i++)
            {
                var enemy = prayList[i] as GroundNavPointEnemyController;

                if (isAlerted)
                    alertRoutePrayList.Add(new AlertRoute(enemy.alertPointList, enemy));
                else
                {
                    List<GroundNavPointEnemyController.RouteData> routeList = enemy.GetAlertRoutes();

                    for (int j = 0; j < routeList.Count; j++)
                        alertRoutePrayList.Add(new AlertRoute(routeList[j].pointList, enemy));
                }
            }

            // Hunters are scheduled first, and prey continue from the stun time the hunters ended
            // on.
            stun = SetStunPriority(alertRouteList, stun);
            SetStunPriority(alertRoutePrayList, stun);
        }
		isAlerted = true;
    }

    /// <summary>
    /// Each pass recomputes route times with the current cooldown and sorts them ascending. It
    /// stuns the enemy of the first route whose cross-point times are valid, then removes all of
    /// that enemy's candidates. The cooldown rises by 0.125 every pass, so a pass with no valid
    /// route simply retries later. The final cooldown is returned.
    /// </summary>
    private float SetStunPriority(List<AlertRoute> alertRouteList, float stunCooldown)
    {
		while (alertRouteList.Count > 0)
		{
			for (int j = 0; j < alertRouteList.Count; j++)
				alertRouteList[j].CalculateTimes(AlertRoute.AlertType.Stun, stunCooldown, 0);

			alertRouteList.Sort(CompareRouteByTime);

			int validIndex = -1;

			for (int j = 0; j < alertRouteList.Count; j++)
			{
				alertRouteList[j].CalculateCrossPointsTimes();

				if (alertRouteList[j].IsValid())
				{
					validIndex = j;
					break;
				}
			}

			if (validIndex >= 0)
			{
				alertRouteList[validIndex].EnemyStun(stunCooldown);

				var stunnedEnemy = alertRouteList[validIndex].Enemy;
				alertRouteList.RemoveAll(x => x.Enemy == stunnedEnemy);
			}
			stunCooldown += 0.125f;
        }
        return stunCooldown;
    }

    /// <summary>
    /// Places one enemy per outer pass at the current reactionTime, then adds 0.125. Placed enemies
    /// are removed from the caller's enemyList and recorded with their reaction time, and later
    /// routes are checked against those records.
    /// </summary>
    private float SetAlertPriority(List<AlertRoute> alertRouteList, float reactionTime, List<NavPointEnemyController> enemyList)
	{
		const float waitTimeDistance = 0.125f;

		Dictionary<NavPointEnemyController, float> routeSetedDictionary = new Dictionary<NavPointEnemyController, float>();

		bool canIgnoreCrossListSize = true;
        while (alertRouteList.Count > 0)
        {
            bool found = false;

            float waitTime = 0;

            while (!found)
            {
                for (int j = 0; j < alertRouteList.Count; j++)
                    alertRouteList[j].CalculateTimes(AlertRoute.AlertType.Normal, reactionTime, waitTime);

                alertRouteList.Sort(CompareRouteByTime);

                int validIndex = -1;

                for (int j = 0; j < alertRouteList.Count; j++)
                {
					alertRouteList[j].CalculateCrossPointsTimes();

					// While canIgnoreCrossListSize is true, a route must also pass IsValid against
					// the enemies not yet placed, unless that list is empty. Failing the
					// placed-enemy check drops this extra filter for the rest of the search.
					if (!canIgnoreCrossListSize || enemyList.Count == 0 || alertRouteList[j].IsValid(enemyList))
					{
						if (alertRouteList[j].IsValid(routeSetedDictionary))
						{
							validIndex = j;
							break;
						}
						else
							canIgnoreCrossListSize = false;
					}
                }

                if (validIndex >= 0)
                {
                    found = true;
					canIgnoreCrossListSize = true;
					enemyList.Remove(alertRouteList[validIndex].Enemy);
					routeSetedDictionary.Add(alertRouteList[validIndex].Enemy, reactionTime);
					alertRouteList[validIndex].SetRouteToEnemy(reactionTime);
					var placedEnemy = alertRouteList[validIndex].Enemy;
					alertRouteList.RemoveAll(x => x.Enemy == placedEnemy);
                }
                else if (canIgnoreCrossListSize)
                    canIgnoreCrossListSize = false;
                else
                    waitTime += waitTimeDistance;
            }

            reactionTime += waitTimeDistance;
        }
        return reactionTime;
	}

	/// <summary>
	/// Orders routes ascending by Time. List.Sort is unstable, so routes with equal times may come
	/// out in either order.
	/// </summary>
	int CompareRouteByTime(AlertRoute alertRoute1, AlertRoute alertRoute2)
	{
		if (alertRoute1.Time < alertRoute2.Time)
			return -1;

		if (alertRoute1.Time > alertRoute2.Time)
			return 1;

		return 0;
	}

	/// <summary>
	/// Zombies are skipped. Every non-zombie that is not a Hunter counts as prey.
	/// </summary>
	private void AddEnemies(List<NavPointEnemyController> enemyList, ref List<NavPointEnemyController> hunterList, ref List<NavPointEnemyController> prayList)
	{
		for (int i = 0; i < enemyList.Count; i++)
		{
			if (enemyList[i].Type != EnemyType.Zombie)
			{
				if (enemyList[i].stats.type == TypesOfEnemies.Hunter)
					hunterList.Add(enemyList[i]);
				else
					prayList.Add(enemyList[i]);
			}
		}
	}

	private void AddEnemies(List<NavPointEnemyController> enemyList, ref List<ZombieController> zombieList, ref List<NavPointEnemyController> hunterList, ref List<NavPointEnemyController> prayList)
	{
		for (int i = 0; i < enemyList.Count; i++)
		{
			// Zombies are cast to ZombieController for their own stun handling.
			if (enemyList[i].Type == EnemyType.Zombie)
				zombieList.Add(enemyList[i] as ZombieController);
			else if (enemyList[i].stats.type == TypesOfEnemies.Hunter)
				hunterList.Add(enemyList[i]);
			else
				prayList.Add(enemyList[i]);
		}
	}

	void OnEnable()
	{
		// Registered only while enabled, so ResetToDefault runs only during that time.
		ResetHandler.Register(this);
	}

	void OnDisable()
	{
		ResetHandler.Unregister(this);
	}

	public void ResetToDefault()
	{
		// Only the alert flag is cleared. stunTime and any running EndStun coroutine are left as
		// they are.
		isAlerted = false;
	}

    #endregion
}
