/*
 * Orders enemy controllers by distance to the player, nearest first; equal distances, and NaN,
 * compare as 0.
 */
using System.Collections.Generic;

public class NavPointEnemyComparer : IComparer<NavPointEnemyController>
{
	public int Compare(NavPointEnemyController x, NavPointEnemyController y)
	{
		float distanceToPlayer = x.GetDistanceToPlayer();
		float distanceToPlayer2 = y.GetDistanceToPlayer();
		if (distanceToPlayer > distanceToPlayer2)
		{
			return 1;
		}
		if (distanceToPlayer < distanceToPlayer2)
		{
			return -1;
		}
		return 0;
	}
}
