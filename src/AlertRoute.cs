/*
 * Predicts how long an enemy takes to travel a route of points after it is alerted, and when it
 * reaches each crossing point on that route. CalculateTimes walks the route once and splits each
 * segment into up to three pieces: an optional piece leaving a turn, a straight piece, and an
 * optional piece entering a turn. Across these pieces it advances a phase machine (keep moving
 * during the reaction, brake to a stop, wait the alert cooldown, accelerate, run), sums the
 * elapsed time into Time, and stores each piece's starting state in routeDataArray.
 * CalculateCrossPointsTimes must run afterwards, because it restarts the timing from those stored
 * states to time every crossing point on each segment. The IsValid overloads then test these times
 * and positions, and SetRouteToEnemy or EnemyStun registers a time window at each crossing point
 * before handing the route to the enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlertRoute
{
    /// <summary>
    /// Outcome of the reaction phase on one piece. end is true when the reaction runs out inside
    /// the piece or exactly at its end. distance is filled in only when the piece is longer than
    /// what the reaction covers, and v is the speed reached.
    /// </summary>
    private struct ReactionTimeData
    {
        public float time, distance, v;
        public bool end;
    }
    /// <summary>
    /// Snapshot at the start of one piece: accumulated route time, speed, phase, which piece it is
    /// and, for turn pieces, the turn geometry.
    /// </summary>
    private struct RouteData
    {
        public float time, v;
        public AlertState alertState;
        public SegmentType segmentType;
        public Point.TurnData turnData;
    }
    /// <summary>
    /// Result of timing one piece: time is the elapsed time, including any timeOffset carried in; v
    /// is the speed at the piece end; alertState is the phase the next piece starts in. In Run, v
    /// stays 0 because the Run branches use RunSpeed instead.
    /// </summary>
    private struct TimeData
    {
        public float time, v;
        public AlertState alertState;
    }
    /// <summary>
    /// Predicted route time at which the enemy reaches a crossing point; GetCrossTime widens it
    /// into a window.
    /// </summary>
    private struct CrossPointTime
    {
        public float time;
        public CrossPointManager.CrossPoint crossPoint;
    }

    /// <summary>
    /// Normal starts in the reaction phase at the enemy's current speed. Zombie and Stun start from
    /// rest already accelerating, and Stun also starts the clock at the reactionTime given to
    /// CalculateTimes.
    /// </summary>
    public enum AlertType
    {
        Normal,
        Zombie,
        Stun
    }

    /// <summary>
    /// Phases in the order the timing methods move through them; a stop in Deaccelerate adds the
    /// alert cooldown before Accelerate.
    /// </summary>
    private enum AlertState
    {
        Reaction,
        Deaccelerate,
        Accelerate,
        Run
    }
    /// <summary>
    /// FirstTurn is the second half of the turn at the segment's start point, Forward is the
    /// straight part, and SecondTurn is the first half of the turn at its end point.
    /// </summary>
    private enum SegmentType
    {
        FirstTurn,
        Forward,
        SecondTurn
    }

    /// <summary>
    /// Running clock while CalculateTimes builds the route; it holds the total route time
    /// afterwards.
    /// </summary>
    private float time;
    /// <summary>
    /// One list per segment j, from pointList[j] to pointList[j+1]. The array is sized
    /// pointList.Count, so the last slot stays null. It is null until CalculateTimes runs, and an
    /// empty list means the enemy is not on that segment.
    /// </summary>
    private List<RouteData>[] routeDataArray;

    /// <summary>
    /// Kept from CalculateTimes so that crossing-point timing and enemy.Alert use the same extra
    /// wait.
    /// </summary>
    private float additionalAlertCooldown;

    private GroundNavPointEnemyController enemy;
    /// <summary>
    /// Filled by CalculateCrossPointsTimes and cleared by both calculation methods.
    /// </summary>
    private List<CrossPointTime> crossPointTimeList = new List<CrossPointTime>();
    private List<Point> pointList = new List<Point>();

    /// <summary>
    /// Stores references only; nothing is timed until CalculateTimes is called.
    /// </summary>
    public AlertRoute(List<Point> pointList, GroundNavPointEnemyController enemy)
    {
        this.pointList = pointList;
        this.enemy = enemy;
    }

    public float Time
    {
        get { return time; }
    }

    public GroundNavPointEnemyController Enemy
    {
        get { return enemy; }
    }

    private float RunAnimationSpeed
    {
        get { return enemy.enemyAnimator.runSpeed; }
    }

    /// <summary>
    /// Run and walk speeds converted by the enemy from animator units into world units per second.
    /// </summary>
    private float RunSpeed
    {
        get { return enemy.GetUnitySpeed(enemy.enemyAnimator.runSpeed); }
    }

    private float WalkSpeed
    {
        get { return enemy.GetUnitySpeed(enemy.enemyAnimator.walkSpeed); }
    }

    /// <summary>
    /// Largest rate used both for speeding up and for braking, converted like the speeds through
    /// GetUnityValue.
    /// </summary>
    private float Acceleration
    {
        get { return GetUnityValue(enemy.acceleration); }
    }

    /// <summary>
    /// Constant acceleration between two speeds; for example, 2 to 6 over 2 s gives 2.
    /// </summary>
    private float GetAcceleration(float v0, float vEnd, float t)
    {
        return (vEnd - v0) / t;
    }

    /// <summary>
    /// Turns a world speed back into an animator speed, dividing by the walk multiplier up to
    /// WalkSpeed and by the run multiplier above it.
    /// </summary>
    private float GetAnimatoinSpeed(float v)
    {
        if (v <= WalkSpeed)
            return v / (enemy.enemyAnimator.walkAnimationMultiplier * enemy.GetSpeedModificator());
        else
            return v / (enemy.enemyAnimator.animationMultiplier * enemy.GetSpeedModificator());
    }

    /// <summary>
    /// Wait applied after the enemy has braked to a stop, before it starts accelerating.
    /// </summary>
    public float GetAlertCooldown(float additionalAlertCooldown)
    {
        return enemy.stats.alertCooldown + additionalAlertCooldown;
    }

    /// <summary>
    /// Needs CalculateTimes and CalculateCrossPointsTimes first. It registers each crossing window
    /// with its crossing point, then starts the alert with the stored extra cooldown.
    /// </summary>
    public void SetRouteToEnemy(float reactionTime)
    {
        for (int i = 0; i < crossPointTimeList.Count; i++)
        {
            crossPointTimeList[i].crossPoint.AddEnemy(enemy, GetCrossTime(crossPointTimeList[i].time,true), GetCrossTime(crossPointTimeList[i].time,false));
        }
            enemy.Alert(pointList, reactionTime, additionalAlertCooldown);

    }

    /// <summary>
    /// Same registration as SetRouteToEnemy, but hands the route to the enemy's stun handling
    /// instead.
    /// </summary>
    public void EnemyStun(float stunCooldown)
    {
        for (int i = 0; i < crossPointTimeList.Count; i++)
        {
            crossPointTimeList[i].crossPoint.AddEnemy(enemy, GetCrossTime(crossPointTimeList[i].time, true), GetCrossTime(crossPointTimeList[i].time, false));
        }
        enemy.Stun(stunCooldown, pointList);
    }

    /// <summary>
    /// During the reaction the enemy keeps following the turn, whose rate takes turn speed up to
    /// WalkSpeed over DistSecondHalf, capped at Acceleration. The distance covered is s = v0*t +
    /// a*t²/2, or 0 when v0 is not positive. For example, v0 = 2, a = 1 and a reaction of 2 s give
    /// s = 6, so on a 10-long piece the reaction ends with 6 covered at speed 4.
    /// </summary>
    private ReactionTimeData GetStartTurnReactionTimeData(float v0, float distance, Point.TurnData turnData, float reactionTime)
    {
        float acceleration = GetTurnAcceleration(turnData.DistSecondHalf, WalkSpeed * turnData.turnSpeedMuliplier, WalkSpeed);
        float s = v0 > 0 ? v0 * reactionTime + acceleration * Mathf.Pow(reactionTime, 2) / 2 : 0;
        // When s reaches the piece end, the reaction outlasts the piece, and its time is the
        // average-speed time up to WalkSpeed.
        if (s >= distance)
                return new ReactionTimeData {v = WalkSpeed, time = GetTimeFromSpeed(distance, v0, WalkSpeed), end = s == distance };
            else            
            return new ReactionTimeData {distance = s, end=true,time = reactionTime, v = v0 + acceleration * reactionTime };
    }

    /// <summary>
    /// Constant speed during the reaction. For example, v0 = 3 and 2 s cover 6: a 10-long piece
    /// ends the reaction with 6 covered, while a 4-long piece takes 4/3 s and the reaction
    /// continues.
    /// </summary>
    private ReactionTimeData GetForwardReactionTimeData(float v0, float distance, float reactionTime)
    {
        float d = v0 * reactionTime;
        if (d >= distance)
            return new ReactionTimeData { v = v0, time = distance / v0 , end = d == distance };
        else
            return new ReactionTimeData { v=v0, time = reactionTime, end = true, distance = d };
    }

    /// <summary>
    /// Same as the start-turn case, but the rate brings WalkSpeed down to turn speed over
    /// DistFirstHalf, so it is negative and the Acceleration cap does not limit it.
    /// </summary>
    private ReactionTimeData GetEndTurnReactionTimeData(float v0, float distance, Point.TurnData turnData, float reactionTime)
    {
        float acceleration = GetTurnAcceleration(turnData.DistFirstHalf, WalkSpeed, WalkSpeed * turnData.turnSpeedMuliplier);
        float s = v0 > 0 ? v0 * reactionTime + acceleration * Mathf.Pow(reactionTime, 2) / 2 : 0;

        if (s >= distance)
            return new ReactionTimeData { v = WalkSpeed*turnData.turnSpeedMuliplier, time = GetTimeFromSpeed(distance, v0, WalkSpeed * turnData.turnSpeedMuliplier), end = s == distance };
        else
            return new ReactionTimeData { distance = s, end = true, time = reactionTime, v = v0 + acceleration * reactionTime };
    }

    /// <summary>
    /// Times the leaving half of a turn. In Reaction, timeOffset is the reaction time still left;
    /// in every other state it is time already spent, added to the result. Callers pass 0 outside
    /// Reaction, and recursive calls carry the time of earlier phases on the same piece.
    /// </summary>
    private TimeData GetStartTurnTimeData(float v0, float distance, Point.TurnData turnData, AlertState type, float additionalAlertCooldown, float timeOffset)
    {
        // Running speed rises from turn speed back to RunSpeed, so the average-speed formula gives
        // the time.
        if (type == AlertState.Run)
            return new TimeData { time = GetTimeFromSpeed(distance, RunSpeed * turnData.turnSpeedMuliplier, RunSpeed) + timeOffset, alertState = AlertState.Run };
        else if (type == AlertState.Reaction)
        {
            ReactionTimeData reactionTime = GetStartTurnReactionTimeData(v0, distance, turnData, timeOffset);
            // The reaction ended inside the piece, so braking starts on the rest of it, with the
            // reaction time as the offset.
            if (reactionTime.end)
                return GetStartTurnTimeData(reactionTime.v, distance - reactionTime.distance, turnData, AlertState.Deaccelerate, additionalAlertCooldown, reactionTime.time);
            else
                return new TimeData { time = reactionTime.time, v = reactionTime.v, alertState = AlertState.Reaction };
        }
        else if (type == AlertState.Deaccelerate)
        {
            // Braking distance to a stop; for example, v0 = 4 and Acceleration 2 give 16/4 = 4.
            float s = GetDistance(v0, 0, -Acceleration);
            // The enemy stops before the piece end, waits the cooldown, then accelerates from rest
            // over what is left.
            if (s<distance)
                return GetStartTurnTimeData(0, distance - s, turnData, AlertState.Accelerate, additionalAlertCooldown, GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset);
            else if(s>distance)
            { 
                // Still braking at the piece end: solve for the time to cover the distance and
                // report the reduced speed.
                float t = GetTimeFromAcceleration(distance, v0, -Acceleration);
                return new TimeData { time = t + timeOffset, v = v0 - Acceleration * t, alertState = AlertState.Deaccelerate };
            }
            else
                return new TimeData { time = GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset, v = 0, alertState = AlertState.Accelerate };
        }
        else
        {
            bool higherThanAcceleration;
            // The rate needed to reach RunSpeed exactly at the piece end; when it exceeds
            // Acceleration, it is capped and RunSpeed is not reached.
            float acceleration = GetTurnAcceleration(distance, v0, RunSpeed, out higherThanAcceleration);
            float t = GetTimeFromAcceleration(distance, v0, acceleration);
            TimeData timeData = new TimeData {time = t + timeOffset };
            // The uncapped rate reaches RunSpeed, so the next piece runs.
            if (!higherThanAcceleration)        
                    timeData.alertState = AlertState.Run;            
            else
                {
                    timeData.v = v0 + acceleration * t;
                    timeData.alertState = AlertState.Accelerate;
                }
            return timeData;
        }
    }
    /// <summary>
    /// Straight-piece counterpart of GetStartTurnTimeData with the same timeOffset rules; the
    /// phases differ only in that speeds are not tied to turn speed.
    /// </summary>
    private TimeData GetForwardTimeData(float v0, float distance, AlertState type, float additionalAlertCooldown, float timeOffset)
    {
        if (type == AlertState.Run)
            return new TimeData {alertState = AlertState.Run, time = (distance / RunSpeed) + timeOffset };
        else if(type == AlertState.Reaction)
        {
            ReactionTimeData reactionTime = GetForwardReactionTimeData(v0, distance, timeOffset);
            if (reactionTime.end)
                return GetForwardTimeData(reactionTime.v, distance - reactionTime.distance, AlertState.Deaccelerate, additionalAlertCooldown, reactionTime.time);
            else
                return new TimeData { time = reactionTime.time, v = reactionTime.v, alertState = AlertState.Reaction };
        }
        else if (type == AlertState.Deaccelerate)
        {
            float s = GetDistance(v0, 0f, -Acceleration);
            if (s < distance)
                return GetForwardTimeData(0, distance - s, AlertState.Accelerate, additionalAlertCooldown, GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset);
            else if(s>distance)
            {
                float t = GetTimeFromAcceleration(distance, v0, -Acceleration);
                return new TimeData { time = t + timeOffset, v = v0 - Acceleration * t, alertState = AlertState.Deaccelerate };
            }
            else
                return new TimeData { time = GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset, v = 0, alertState = AlertState.Accelerate };
        }
        else
        {
            // Distance needed to reach RunSpeed. For example, v0 = 0, RunSpeed 6 and Acceleration
            // 3 need 6: a 10-long piece then takes 2 s plus 4/6 s and ends in Run.
            float s = GetDistance(v0, RunSpeed, Acceleration);
            if (s<=distance)
            {
                float t = GetTimeFromAcceleration(s, v0, Acceleration);
                return new TimeData { time = t + (distance - s) / RunSpeed + timeOffset, alertState = AlertState.Run };
            }
            else
            {
                // The piece is too short to reach RunSpeed, so the enemy is still accelerating at
                // its end.
                float t = GetTimeFromAcceleration(distance, v0, Acceleration);
                return new TimeData { time = t+timeOffset, v = v0 + t * Acceleration, alertState = AlertState.Accelerate };
            }
        }
    }

    /// <summary>
    /// Times the entering half of a turn, with the same timeOffset rules as GetStartTurnTimeData.
    /// </summary>
    private TimeData GetEndTurnTimeData(float v0, float distance, Point.TurnData turnData, AlertState type, float additionalAlertCooldown, float timeOffset)
    {
        // A running enemy slows from RunSpeed to turn speed, timed with the average-speed formula.
        if (type == AlertState.Run)
            return new TimeData { time = GetTimeFromSpeed(distance, RunSpeed, RunSpeed * turnData.turnSpeedMuliplier) + timeOffset, alertState = AlertState.Run };
        else if (type == AlertState.Reaction)
        {
            ReactionTimeData reactionTime = GetEndTurnReactionTimeData(v0, distance, turnData, timeOffset);
            if (reactionTime.end)
                return GetEndTurnTimeData(reactionTime.v, distance - reactionTime.distance, turnData, AlertState.Deaccelerate, additionalAlertCooldown, reactionTime.time);
            else
                return new TimeData { time = reactionTime.time, v = reactionTime.v, alertState = AlertState.Reaction };
        }
        else if (type == AlertState.Deaccelerate)
        {
            float s = GetDistance(v0, 0, -Acceleration);
            if (s < distance)
                return GetEndTurnTimeData(0, distance - s, turnData, AlertState.Accelerate, additionalAlertCooldown, GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset);
            else if(s>distance)
            {
                float t = GetTimeFromAcceleration(distance, v0, -Acceleration);
                return new TimeData { time = t + timeOffset, v = v0 - Acceleration * t, alertState = AlertState.Deaccelerate };
            }
            else
                return new TimeData { time = GetTimeFromSpeed(s, v0, 0) + GetAlertCooldown(additionalAlertCooldown) + timeOffset, alertState = AlertState.Accelerate, v = 0 };
        }
        else
        {

            // The rate is spread over this distance plus the whole second half of the turn, so the
            // enemy keeps accelerating through the turn; the result is always Accelerate.
            float acceleration = GetTurnAcceleration(distance + turnData.DistSecondHalf, v0, RunSpeed);
            float t = GetTimeFromAcceleration(distance, v0, acceleration);
            return new TimeData { time = t + timeOffset, v = v0 + acceleration * t, alertState = AlertState.Accelerate };
        }
    }

    /// <summary>
    /// Widens an arrival time by 0.5 s plus the time to run half the enemy length. For example,
    /// time 10, length 2 and RunSpeed 4 give a margin of 0.75, so the window is 9.25 to 10.75.
    /// </summary>
    private float GetCrossTime(float time, bool start)
    {
        return time + (0.5f + enemy.length * 0.5f / RunSpeed) * (start?-1:1);
    }

    /// <summary>
    /// True only if every crossing point accepts this enemy's window.
    /// </summary>
    public bool IsValid()
    {
        for(int i=0; i<crossPointTimeList.Count;i++)
        {
            if (!crossPointTimeList[i].crossPoint.IsValid(enemy, GetCrossTime(crossPointTimeList[i].time, true), GetCrossTime(crossPointTimeList[i].time, false)))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Like IsValid(), but also tests enemies given with their own reaction times. Every key is
    /// cast to GroundNavPointEnemyController, so other controller types throw.
    /// </summary>
    public bool IsValid(Dictionary<NavPointEnemyController, float> reactionTimes)
    {
        for (int i = 0; i < crossPointTimeList.Count; i++)
        {
            if (!crossPointTimeList[i].crossPoint.IsValid(enemy, GetCrossTime(crossPointTimeList[i].time, true), GetCrossTime(crossPointTimeList[i].time, false)))
                return false;
            foreach(KeyValuePair<NavPointEnemyController,float> pair in reactionTimes)
            {
                // Distance on the XZ plane between the crossing point and the other enemy.
                float crossPointDistance = Vector2.Distance(new Vector2(crossPointTimeList[i].crossPoint.position.x, crossPointTimeList[i].crossPoint.position.z), new Vector2(pair.Key.transform.position.x, pair.Key.transform.position.z));
                GroundNavPointEnemyController groundEnemy = (GroundNavPointEnemyController)pair.Key;
                // Time for that enemy to run half its length; for example, length 2 at run speed 4
                // gives 0.25.
                float invisibleReactionTime = pair.Key.length / 2 / groundEnemy.GetUnitySpeed(groundEnemy.enemyAnimator.runSpeed);
                // An enemy standing on the crossing point blocks it until its reaction time plus
                // that half-length run; this route's window must not start earlier.
                if (crossPointDistance<pair.Key.length/2)
                    if (GetCrossTime(crossPointTimeList[i].time, true) < pair.Value+invisibleReactionTime)
                        return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Position-only test: the route fails if any other enemy stands within half its own length of
    /// any crossing point, whatever the times are.
    /// </summary>
    public bool IsValid(List<NavPointEnemyController> enemyList)
    {
        for (int i = 0; i < crossPointTimeList.Count; i++)
        {
            for (int j = 0; j < enemyList.Count; j++)
            {
                if (enemyList[j] != this.enemy)
                {
                    float dist = Vector2.Distance(new Vector2(crossPointTimeList[i].crossPoint.position.x, crossPointTimeList[i].crossPoint.position.z), new Vector2(enemyList[j].transform.position.x, enemyList[j].transform.position.z));
                    if (dist < enemyList[j].length / 2)
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Needs routeDataArray from CalculateTimes. For each segment it finds the crossing points on
    /// it, measures their straight distance from pointList[j], picks the piece that contains them,
    /// and times them from that piece's stored start state.
    /// </summary>
    public void CalculateCrossPointsTimes()
    {
        // True until the first segment that holds route data, the one where the enemy currently
        // is.
        bool forward = true;
        crossPointTimeList.Clear();
        for (int j = 0; j < pointList.Count - 1; j++)
        {
            // A crossing point belongs to this segment when either of its two line segments joins
            // these two points, in either direction.
            List<CrossPointManager.CrossPoint> crossPointList = enemy.enemySpawner.crossPointList.FindAll(x => x.lineSegment1.point1 == pointList[j + 1] && x.lineSegment1.point2 == pointList[j] ||
            x.lineSegment1.point1 == pointList[j] && x.lineSegment1.point2 == pointList[j + 1] ||
            x.lineSegment2.point1 == pointList[j + 1] && x.lineSegment2.point2 == pointList[j] ||
            x.lineSegment2.point1 == pointList[j] && x.lineSegment2.point2 == pointList[j + 1]);
            float distanceBetweenPoints = Vector2.Distance(new Vector2(pointList[j].transform.position.x, pointList[j].transform.position.z), new Vector2(pointList[j + 1].transform.position.x, pointList[j + 1].transform.position.z));
            RouteData? firstTurnData = null;
            RouteData? forwardData = null;
            RouteData? secondTurnData = null;
            // Empty for a segment the enemy skipped, so its crossing points are left out.
            List < RouteData > pointRouteData = routeDataArray[j];
            for (int k = 0; k < pointRouteData.Count; k++)
            {
                switch (pointRouteData[k].segmentType)
                {
                    case SegmentType.FirstTurn:
                        firstTurnData = pointRouteData[k];
                        break;
                    case SegmentType.Forward:
                        forwardData = pointRouteData[k];
                        break;
                    case SegmentType.SecondTurn:
                        secondTurnData = pointRouteData[k];
                        break;
                }
            }
            if (pointRouteData.Count > 0)
            {

                float offsetDistance = 0;
                // On the enemy's current segment, offsetDistance is how far along the segment the
                // enemy already is, so crossing points behind it are skipped.
                if (forward)
                {
                    if (firstTurnData != null)
                    {
                        // The enemy is in the leaving half of a turn, so the turn distance
                        // travelled is scaled from curve length to straight distance.
                        offsetDistance = enemy.TurnDistance / enemy.CurrentTurnData.DistFirstHalf*enemy.CurrentTurnData.distP0;
                        forward = false;
                    }
                    else if (forwardData != null)
                    {
                        // On the straight piece, the offset is the enemy's XZ distance from the
                        // segment start.
                        offsetDistance = Vector2.Distance(new Vector2(pointList[j].transform.position.x, pointList[j].transform.position.z), new Vector2(enemy.transform.position.x, enemy.transform.position.z));
                        forward = false;
                    }
                    else if (secondTurnData != null)
                    {
                        // Only the entering turn is left, so the offset is the straight part
                        // before that turn plus the scaled turn progress.
                        offsetDistance = distanceBetweenPoints - enemy.CurrentTurnData.distP0 + enemy.TurnDistance / enemy.CurrentTurnData.DistFirstHalf*enemy.CurrentTurnData.distP0;
                        forward = false;
                    }

                }
                for (int i = 0; i < crossPointList.Count; i++)
                {
                    float dist = Vector2.Distance(new Vector2(pointList[j].transform.position.x, pointList[j].transform.position.z), new Vector2(crossPointList[i].position.x, crossPointList[i].position.z));
                    if (dist > offsetDistance)
                    {
                        if (firstTurnData != null)
                        {
                            // Within the leaving turn's straight extent distP3, the straight
                            // distance is scaled to curve length; for example, half of distP3 maps
                            // to half of DistSecondHalf.
                            if(dist < firstTurnData.Value.turnData.distP3)
                            {
                                TimeData timeData = GetStartTurnTimeData(firstTurnData.Value.v, dist / firstTurnData.Value.turnData.distP3 * firstTurnData.Value.turnData.DistSecondHalf, firstTurnData.Value.turnData, firstTurnData.Value.alertState, additionalAlertCooldown, 0);
                                crossPointTimeList.Add(new CrossPointTime { crossPoint = crossPointList[i], time = timeData.time + firstTurnData.Value.time });
                                continue;
                            }
                        }
                        if (secondTurnData!= null)
                        {
                            // Within the last distP0 before the end point, the point lies in the
                            // entering turn. For example, segment 10, distP0 2 and dist 9 give
                            // changedDist 1, which is half of DistFirstHalf.
                            if(dist> distanceBetweenPoints- secondTurnData.Value.turnData.distP0)
                            {
                                float changedDist = dist + secondTurnData.Value.turnData.distP0 - distanceBetweenPoints;
                                TimeData timeData = GetEndTurnTimeData(secondTurnData.Value.v, changedDist / secondTurnData.Value.turnData.distP0 * secondTurnData.Value.turnData.DistFirstHalf, secondTurnData.Value.turnData, secondTurnData.Value.alertState, additionalAlertCooldown, 0);
                                crossPointTimeList.Add(new CrossPointTime { crossPoint = crossPointList[i], time = timeData.time + secondTurnData.Value.time });
                                continue;
                            }
                        }
                        if(forwardData != null)
                        {
                            float changedDist = dist;
                            // The straight piece starts after the leaving turn, so its extent is
                            // subtracted.
                            if (firstTurnData != null)
                                changedDist -= firstTurnData.Value.turnData.distP3;
                            TimeData timeData = GetForwardTimeData(forwardData.Value.v, changedDist, forwardData.Value.alertState, additionalAlertCooldown, 0);
                            crossPointTimeList.Add(new CrossPointTime { crossPoint = crossPointList[i], time = timeData.time + forwardData.Value.time });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the route timing from the enemy's current position. It resets the time, the
    /// cross-point list and routeDataArray, so CalculateCrossPointsTimes must be rerun afterwards.
    /// </summary>
    public void CalculateTimes(AlertType alertType, float reactionTime=0,float additionalAlertCooldown=0)
    {
        routeDataArray = new List<RouteData>[pointList.Count];
        crossPointTimeList.Clear();
            this.additionalAlertCooldown = additionalAlertCooldown;
        time = 0;
        TimeData timeData = new TimeData();
        timeData.time = 0;
        switch (alertType)
        {
            case AlertType.Normal:
                timeData.v = GetUnityValue(enemy.enemyAnimator.Speed);
                timeData.alertState = AlertState.Reaction;
                break;
            case AlertType.Zombie:
                timeData.v = 0;
                timeData.alertState = AlertState.Accelerate;
                break;
            case AlertType.Stun:
                timeData.v = 0;                
                timeData.alertState = AlertState.Accelerate;
                // For Stun, the given reactionTime is used as a delay before moving, not as a
                // reaction phase.
                time = reactionTime;
                break;
        }

        // Set on the first segment when the enemy is already in the second half of the turn at
        // pointList[1], so that segment gets no pieces and the next segment starts in that turn.
        bool isTurning = false;
        Point.TurnData prevTurnData = null;
        for (int j = 0; j < pointList.Count - 1; j++)
        {
            List<RouteData> pointRouteData = new List<RouteData>();
            // Turn at this segment's end point, or null for the last segment or when no turn data
            // matches.
            Point.TurnData turnData = GetEndTurnData(j);
            float distanceBetweenPoints = Vector2.Distance(new Vector2(pointList[j].transform.position.x, pointList[j].transform.position.z), new Vector2(pointList[j + 1].transform.position.x, pointList[j + 1].transform.position.z));
            if (j == 0 || isTurning)
            {
                if (isTurning)
                {

                    pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.FirstTurn, turnData = prevTurnData, v = timeData.v });
                    isTurning = false;
                    // In Reaction, reactionTime minus the elapsed route time is the reaction still
                    // left; the same rule is used at each piece below.
                    timeData = GetStartTurnTimeData(timeData.v, enemy.TurnDistance, prevTurnData, timeData.alertState, additionalAlertCooldown,timeData.alertState == AlertState.Reaction? reactionTime-time:0);
                    time += timeData.time;
                    pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.Forward, v = timeData.v });
                    // The straight part is what remains after the leaving turn's distP3 and any
                    // entering turn's distP0.
                    float s = distanceBetweenPoints - prevTurnData.distP3 - (turnData == null ? 0 : turnData.distP0);
                    timeData = GetForwardTimeData(timeData.v, s, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                    time += timeData.time;


                    if (turnData != null)
                    {

                        pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.SecondTurn, turnData = turnData, v = timeData.v });
                        timeData = GetEndTurnTimeData(timeData.v, turnData.DistFirstHalf, turnData, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                        time += timeData.time;
                    }
                }
                else if (enemy.IsTurning)
                {
                    // On the first segment a turning enemy must be turning at pointList[1], so
                    // turnData has to exist here. Progress beyond DistFirstHalf means it is
                    // already in the second half.
                    if (enemy.TurnDistance > turnData.DistFirstHalf)
                        isTurning = true;
                    else
                    {
                        pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.SecondTurn, turnData = turnData, v = timeData.v });
                        // Only the rest of the entering half is left to travel.
                        float s = turnData.DistFirstHalf - enemy.TurnDistance;
                        timeData = GetEndTurnTimeData(timeData.v, s, turnData, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                        time += timeData.time;
                    }
                }
                else
                {
                    pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.Forward, v = timeData.v });
                    // The straight distance runs from the enemy itself, not from pointList[0].
                    float s = Vector2.Distance(new Vector2(enemy.transform.position.x, enemy.transform.position.z), new Vector2(pointList[j + 1].transform.position.x, pointList[j + 1].transform.position.z));
                    if (turnData != null)
                        s -= turnData.distP0;
                    timeData = GetForwardTimeData(timeData.v, s, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                    time += timeData.time;
                    if (turnData != null)
                    {
                        pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.SecondTurn, turnData = turnData, v = timeData.v });
                        timeData = GetEndTurnTimeData(timeData.v, turnData.DistFirstHalf, turnData, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                        time += timeData.time;
                    }
                }
            }
            else
            {
                // Interior segment: leaving turn, straight part, then entering turn, each starting
                // from the state the previous piece ended in.
                float s = distanceBetweenPoints;
                if (prevTurnData != null)
                {                    
                    pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.FirstTurn, turnData = prevTurnData, v = timeData.v });
                    timeData = GetStartTurnTimeData(timeData.v, prevTurnData.DistSecondHalf, prevTurnData, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                    time += timeData.time;
                    s -= prevTurnData.distP3;
                }
                pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.Forward, v = timeData.v });
                if (turnData != null)
                {
                    s -= turnData.distP0;
                }
                timeData = GetForwardTimeData(timeData.v, s, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                time += timeData.time;
                if (turnData != null)
                {
                    pointRouteData.Add(new RouteData { time = time, alertState = timeData.alertState, segmentType = SegmentType.SecondTurn, turnData = turnData, v = timeData.v });
                    timeData = GetEndTurnTimeData(timeData.v, turnData.DistFirstHalf, turnData, timeData.alertState, additionalAlertCooldown, timeData.alertState == AlertState.Reaction ? reactionTime - time : 0);
                    time += timeData.time;
                }
            }
            // This segment's end turn becomes the next segment's leaving turn.
            prevTurnData = turnData;
            routeDataArray[j] = pointRouteData;
        }
    }

    

    /// <summary>
    /// With t = 2s/(v0+vEnd), the rate works out to (vEnd²−v0²)/(2s). For example, s = 8, v0 = 2
    /// and vEnd = 6 give 2. A result above Acceleration is capped, and the out flag reports that
    /// the cap applied.
    /// </summary>
    private float GetTurnAcceleration(float s, float v0, float vEnd, out bool higherThanAcceleration)
    {        
        float a = (vEnd - v0) / GetTimeFromSpeed(s, v0, vEnd);
        higherThanAcceleration = a > Acceleration;
        return higherThanAcceleration ? Acceleration : a;
    }

    /// <summary>
    /// Same rate and cap as the overload above, without reporting whether the cap applied.
    /// </summary>
    private float GetTurnAcceleration(float s, float v0, float vEnd)
    {
        float a = (vEnd - v0) / GetTimeFromSpeed(s, v0, vEnd);
        return a > Acceleration ? Acceleration : a;
    }
    /// <summary>
    /// Converts an animator value into world units with the run multiplier and the enemy's speed
    /// modifier.
    /// </summary>
    private float GetUnityValue(float param)
    {
        return param * enemy.enemyAnimator.animationMultiplier * enemy.GetSpeedModificator();
    }

    /// <summary>
    /// Time under uniform acceleration from the average speed; for example, s = 10, v0 = 0 and vEnd
    /// = 5 give 4.
    /// </summary>
    private float GetTimeFromSpeed(float s, float v0, float vEnd)
    {
        return (2 * s) / (v0 + vEnd);
    }
    /// <summary>
    /// s = v0*t + at^2/2
    /// </summary>
    public static float GetTimeFromAcceleration(float s, float v0, float a)
    {
        if (s == 0)
            return 0;
        // Discriminant of a*t² + 2*v0*t − 2s = 0, the equation in the summary doubled.
        float d = 4 * Mathf.Pow(v0, 2) + 8 * a * s;
        if (d > 0)
        {
            float x1 = ((-2) * v0 - Mathf.Sqrt(d)) / (2 * a);
            float x2 = ((-2) * v0 + Mathf.Sqrt(d)) / (2 * a);
            // Returns the smaller non-negative root. For example, s = 4, v0 = 0 and a = 2 give d =
            // 64 and roots −2 and 2, so the result is 2.
            if (x1 < 0)
                return x2;
            else if (x2 < 0)
                return x1;
            else
                return x1 < x2 ? x1 : x2;
        }
        else if (d == 0)
        {
            return (-v0) / a;
        }
        // A negative discriminant means braking stops before covering s, and 0 is returned.
        return 0;
    }
    private float GetDistance(float v0, float vEnd, float a)
    {
        // Distance needed to change speed from v0 to vEnd at rate a; pass a negative rate when
        // braking.
        return (Mathf.Pow(vEnd, 2) - Mathf.Pow(v0, 2)) / (2 * a);
    }
    /// <summary>
    /// Turn at pointList[index+1], when a point follows it on the route.
    /// </summary>
    Point.TurnData GetEndTurnData(int index)
    {
        if (index < pointList.Count- 2)
        {
            Point.TurnData endTurnData = GetTurnData(pointList[index], pointList[index + 1], pointList[index + 2]);
            return endTurnData;
        }
        return null;
    }

    /// <summary>
    /// Looks up the precomputed turn at p2 for arriving from p1 and leaving to p3. It uses the
    /// ordinary previous/next tables when both points are found there, and otherwise falls back to
    /// the attack-point tables depending on p2's type.
    /// </summary>
    Point.TurnData GetTurnData(Point p1, Point p2, Point p3)
    {
        int p1Index = System.Array.IndexOf(p2.previousPoints, p1);
        int p3Index = System.Array.IndexOf(p2.nextPoints, p3);
        if (p1Index < 0 || p3Index < 0)
        {
            // For a Move point, p1 must be a previous point, while p3 may be one of its attack
            // points with its own turn table.
            if (p2.Type == Point.PointType.Move)
            {
                if (p1Index >= 0)
                {
                    if (p3Index < 0)
                    {
                        p3Index = System.Array.IndexOf(((NavPoint)p2).attackPoints, p3);
                        if (p3Index >= 0)
                            return ((NavPoint)p2).attackTurnData[p1Index].data[p3Index];

                    }
                    else
                        return p2.turnDataArray[p1Index].data[p3Index];
                }

            }
            else if (p2.Type == Point.PointType.Attack)
            {
                // For an Attack point, p3 must be a next point, while p1 may be one of its nav
                // points indexing the same table.
                if (p3Index >= 0)
                {
                    if (p1Index < 0)
                        p1Index = System.Array.IndexOf(((AttackPoint)p2).navPoints, p1);
                    if (p1Index >= 0)
                        return ((AttackPoint)p2).turnDataArray[p1Index].data[p3Index];

                }
            }
        }
        else
            return p2.turnDataArray[p1Index].data[p3Index];
        // No matching table entry, so the route has no turn at p2.
        return null;
    }

    
}
