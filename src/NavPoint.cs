/*
 * A navigation waypoint that extends Point with links to attack points, keeping a second grid of
 * turn curves, attackTurnData, indexed by previous point and then by attack point.
 * LoadDefaultValues builds that grid, CheckDataValues repairs its size after links change and
 * shortens curve handles so they fit each incoming segment, and UpdateDataValues rebuilds the
 * attack beziers before the base curves. Links to attack points are kept on both sides:
 * SetNaviPoint registers this point with each attack point, and RemoveAttackConnection unlinks
 * both ends.
 */
using System;
using UnityEngine;

public class NavPoint : Point
{
	public bool idle;

	public bool stoppable;

	/// <summary>
	/// Attack points reachable from here; any entry blocks removal in IsRemovable.
	/// </summary>
	public AttackPoint[] attackPoints = new AttackPoint[0];

	/// <summary>
	/// Row i matches previousPoints[i] and column j matches attackPoints[j]; each entry is a curve
	/// from that previous point to that attack point.
	/// </summary>
	public Point.TurnDataArray[] attackTurnData = new Point.TurnDataArray[0];

	/// <summary>
	/// Clears cached distances on both the normal and the attack curves, so each is measured again
	/// after a change.
	/// </summary>
	public override void ClearTurnDistances()
	{
		for (int i = 0; i < this.turnDataArray.Length; i++)
		{
			Point.TurnData[] data = this.turnDataArray[i].data;
			for (int j = 0; j < data.Length; j++)
			{
				data[j].bezierCurve.ClearDistance();
			}
		}
		for (int k = 0; k < this.attackTurnData.Length; k++)
		{
			Point.TurnData[] data2 = this.attackTurnData[k].data;
			for (int l = 0; l < data2.Length; l++)
			{
				data2[l].bezierCurve.ClearDistance();
			}
		}
	}

	protected override void UpdateDataValues()
	{
		// Skipped when there are no incoming points or no attack points, because either leaves the
		// grid with no rows or no columns.
		if (this.previousPoints.Length > 0 && this.attackPoints.Length > 0)
		{
			for (int i = 0; i < this.attackTurnData.Length; i++)
			{
				for (int j = 0; j < this.attackTurnData[i].data.Length; j++)
				{
					base.CreateBezier(ref this.attackTurnData[i].data[j], this.previousPoints[i].transform.position, this.attackPoints[j].transform.position);
				}
			}
		}
		base.UpdateDataValues();
	}

	internal void SetToGroundLevel()
	{
		base.transform.position = GlobalHelper.TerrainFloor(base.transform.position, 0.1f);
	}

	public override void LoadDefaultValues(Point point)
	{
		// Only a linked attack point gets special handling; any other point falls through to the
		// base default.
		int num = Array.IndexOf<Point>(this.attackPoints, point);
		if (num >= 0)
		{
			// Arrays are only grown here, never shrunk, so stale extra rows or columns stay until
			// CheckDataValues trims them.
			if (this.attackTurnData.Length < this.previousPoints.Length)
			{
				Array.Resize<Point.TurnDataArray>(ref this.attackTurnData, this.previousPoints.Length);
			}
			for (int i = 0; i < this.attackTurnData.Length; i++)
			{
				if (this.attackTurnData[i] == null)
				{
					this.attackTurnData[i] = new Point.TurnDataArray();
				}
				if (this.attackTurnData[i].data.Length < this.attackPoints.Length)
				{
					Array.Resize<Point.TurnData>(ref this.attackTurnData[i].data, this.attackPoints.Length);
				}
				// Rebuilds only column num in every row, leaving the other attack curves as they
				// are.
				this.attackTurnData[i].data[num] = base.CreateTurnData(this.previousPoints[i].transform.position, this.attackPoints[num].transform.position);
			}
		}
		else
		{
			base.LoadDefaultValues(point);
		}
	}

	protected override void LoadDefaultValues()
	{
		if (this.previousPoints.Length > 0 && this.attackPoints.Length > 0)
		{
			// Discards any earlier attack curves and rebuilds the full grid.
			this.attackTurnData = new Point.TurnDataArray[this.previousPoints.Length];
			for (int i = 0; i < this.attackTurnData.Length; i++)
			{
				this.attackTurnData[i] = new Point.TurnDataArray();
				this.attackTurnData[i].data = new Point.TurnData[this.attackPoints.Length];
				for (int j = 0; j < this.attackTurnData[i].data.Length; j++)
				{
					this.attackTurnData[i].data[j] = base.CreateTurnData(this.previousPoints[i].transform.position, this.attackPoints[j].transform.position);
				}
			}
		}
		base.LoadDefaultValues();
	}

	protected override void CheckDataValues()
	{
		base.CheckDataValues();
		if (this.attackPoints.Length > 0)
		{
			// Sets the row count to the number of previous points, trimming or padding with nulls
			// that are filled just below.
			if (this.attackTurnData.Length != this.previousPoints.Length)
			{
				Array.Resize<Point.TurnDataArray>(ref this.attackTurnData, this.previousPoints.Length);
			}
			for (int i = 0; i < this.attackTurnData.Length; i++)
			{
				if (this.attackTurnData[i] == null)
				{
					this.attackTurnData[i] = new Point.TurnDataArray();
				}
				if (this.attackTurnData[i].data.Length != this.attackPoints.Length)
				{
					Array.Resize<Point.TurnData>(ref this.attackTurnData[i].data, this.attackPoints.Length);
				}
				for (int j = 0; j < this.attackTurnData[i].data.Length; j++)
				{
					if (this.attackTurnData[i].data[j] == null)
					{
						this.attackTurnData[i].data[j] = base.CreateTurnData(this.previousPoints[i].transform.position, this.attackPoints[j].transform.position);
					}
				}
			}
		}
		// Relies on turnDataArray running parallel to previousPoints, so row k belongs to
		// previousPoints[k].
		for (int k = 0; k < this.turnDataArray.Length; k++)
		{
			Point point = this.previousPoints[k];
			int num3 = Array.IndexOf<Point>(point.nextPoints, this);
			if (num3 >= 0)
			{
				// num4 holds the largest incoming end handle so far, and each outgoing start
				// handle is capped at what is left of the segment.
				float num4 = 0f;
				float num5 = Vector3.Distance(point.transform.position, base.transform.position);
				for (int l = 0; l < point.turnDataArray.Length; l++)
				{
					try
					{
						float num6 = point.turnDataArray[l].data[num3].distP3;
						for (int m = 0; m < this.turnDataArray[k].data.Length; m++)
						{
							float num7 = this.turnDataArray[k].data[m].distP0;
							// Handles that overlap are scaled in proportion to fit 99% of the
							// segment length. For example, with 6 and 6 on a segment of 10, each
							// becomes 6/12·10·0.99 = 4.95, and the cap 10 − 4.95 = 5.05 leaves the
							// start handle unchanged.
							if (num6 + num7 > num5)
							{
								point.turnDataArray[l].data[num3].distP3 = num6 / (num6 + num7) * num5 * 0.99f;
								if (num4 < point.turnDataArray[l].data[num3].distP3)
								{
									num4 = point.turnDataArray[l].data[num3].distP3;
								}
								this.turnDataArray[k].data[m].distP0 = num7 / (num6 + num7) * num5 * 0.99f;
								if (this.turnDataArray[k].data[m].distP0 > num5 - num4)
								{
									this.turnDataArray[k].data[m].distP0 = num5 - num4;
								}
								point.UpdateData();
								this.UpdateData();
							}
						}
						// Attack curves leave from the same spot, so their start handles are
						// fitted against the same incoming handle.
						if (this.attackPoints.Length > 0)
						{
							for (int n = 0; n < this.attackTurnData[k].data.Length; n++)
							{
								float num8 = this.attackTurnData[k].data[n].distP0;
								if (num6 + num8 > num5)
								{
									point.turnDataArray[l].data[num3].distP3 = num6 / (num6 + num8) * num5 * 0.99f;
									if (num4 < point.turnDataArray[l].data[num3].distP3)
									{
										num4 = point.turnDataArray[l].data[num3].distP3;
									}
									this.attackTurnData[k].data[n].distP0 = num8 / (num6 + num8) * num5 * 0.99f;
									if (this.attackTurnData[k].data[n].distP0 > num5 - num4)
									{
										this.attackTurnData[k].data[n].distP0 = num5 - num4;
									}
									point.UpdateData();
									this.UpdateData();
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}

	public void SetNaviPoint()
	{
		for (int i = 0; i < this.attackPoints.Length; i++)
		{
			this.attackPoints[i].AddNaviPoint(this);
		}
	}

	/// <summary>
	/// A point with attack links attached cannot be removed, even when the base would allow it.
	/// </summary>
	public override bool IsRemovable()
	{
		return base.IsRemovable() && this.attackPoints.Length == 0;
	}

	public void AddAttackPoint(AttackPoint point)
	{
		NavPointHelper.AddElelmentToArray<AttackPoint>(ref this.attackPoints, point);
	}

	/// <summary>
	/// Unlinks both ends so neither side keeps pointing at the other.
	/// </summary>
	public void RemoveAttackConnection(AttackPoint connectedPoint)
	{
		NavPointHelper.RemoveElelmentFromArray<AttackPoint>(ref this.attackPoints, connectedPoint);
		NavPointHelper.RemoveElelmentFromArray<NavPoint>(ref connectedPoint.navPoints, this);
	}
}
