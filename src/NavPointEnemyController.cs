/*
 * Base behaviour for an enemy that walks a route of connected points, turns along precomputed
 * curves between them, and takes damage, quick-time-event (QTE) slowdowns and death. Spawning code
 * calls an UpdateEnemyStats overload to load stats, speed modifiers and route, and Start then runs
 * Init, which places the enemy on the route via SetStartData. The Move coroutine repeatedly runs
 * the subclass's MoveForward and Turning steps and shifts the CurrentPoint/NextPoint1/NextPoint2
 * window until no turn data remains. Movement coroutines only write desiredPosition and
 * desiredRotation, and Update eases the transform toward them. Animator speed is always recomputed
 * as the state-dependent time scale times the speed modifier.
 */
using ADTransform;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class NavPointEnemyController : MonoBehaviour, ITime {
	/// <summary>
	/// Per-instance stats, filled from game data by UpdateEnemyStats; maxHP is copied from hp after
	/// bonuses so the HP bar ratio starts at 1.
	/// </summary>
	[Serializable]
	public struct EnemyStats {
		public int id;
		public string name;
		public TypesOfEnemies type;
		public float hp;
		public float maxHP;

		public float normalSpeed;
		public float actionSpeed;

		public float alertCooldown;
		public float qtePart1SuccsessAngleMod;
		public float qtePart2SuccsessRadiusMod;
		public float qtePart2DropSpeedMod;
	}

	/// <summary>
	/// Selects which timeline's scale GetTimeScale combines with the global scale; ChangeEnemyState
	/// moves the enemy between TimeManager timelines as this changes.
	/// </summary>
	public enum EnemyState {
		Normal,
		QTEQueued,
		QTEPart1,
		QTEPart2,
		Death,
	}

	protected enum MoveType {
		None,
		Forward,
		Turning,
		ToPlayer,
		Death,
	}

	protected MoveType moveType = MoveType.None;
	public EnemyMovement em;
	public EnemyAnimatorNew enemyAnimator;
	public float boundSize;
	public EnemyProperties properties;
	public EnemyStats stats;
	public GameObject hitParticles;

	private EnemySounds enemySounds;

	public float length;
	public abstract float TimeToQTE();

	public bool IsDead() {
		return (stats.hp <= 0);
	}

	internal float GetCurrentAnimatorTime(int layer) {
		return enemyAnimator.GetCurrentAnimatorTime(layer);
	}
    public BaseSpawner enemySpawner;
	public NavPointRoute navPointRoute;
	public Transform shootTargetTransform;
	private bool _isAlerted = false;
	/// <summary>
	/// Setting this re-runs SetTime for the Global timeline, so the animator speed immediately
	/// switches between normalSpeedMod and alertSpeedMod.
	/// </summary>
	public bool isAlerted
	{
		get
		{
			return _isAlerted;
		}
		set
		{
			_isAlerted = value;
			SetTime(TimeManager.Timelines.Global, PersistentSingleton<TimeManager>.Instance.GetTimeScale(TimeManager.Timelines.Global));
		}
	}
	public float qteDistance = 12;
	public float lastEnemyTime = 1f;

	public float qteSlow = 0.1f;

	public virtual void ResetQTE() {
	}

	internal void PrepareForQTE() {
		HideHPBarInstant();
	}

	public float enemyStartMinTime = 0.2f;
	public float enemyStartMaxTime = 1.5f;

	protected float speedModificator = 1;
	protected float normalSpeedMod = 1f;
	protected float alertSpeedMod = 1f;
	protected bool isStuned;

	private Vector3 velocity = Vector3.zero;
	
	private Coroutine slowMorionCoroutine;
	public float rotSpeed = 50f;
	private float positionSmooth = 0.1f;

	protected Transform tr;

	public Vector3 desiredPosition;

	public Quaternion desiredRotation = Quaternion.identity;

	public Quaternion rotation = Quaternion.identity;

	public Transform dinoCenter;
	public float killCamScaleMultiplier;
	public virtual EnemyType Type
	{
		get { return EnemyType.Ground; }
	}

	private float distanceToPlayer;

	/// <summary>
	/// Cached once per frame: -1 marks the cache as empty, and LateUpdate writes -1 again, so
	/// repeated calls in one frame compute the distance only once.
	/// </summary>
	public float GetDistanceToPlayer()
	{
		if (distanceToPlayer == -1)
		{
			distanceToPlayer = (PlayerMoveController.instance.tr.position - transform.position).magnitude;
		}
		return distanceToPlayer;
	}

	void LateUpdate()
	{
		distanceToPlayer = -1;
	}

	protected virtual bool UseGravity
	{
		get { return true; }
	}

	protected bool IsFreelance
	{
		get { return MissionInitializer.instance.thisMission.isFreelanceMechanic; }
	}

	protected bool IsBoss
	{
		get { return MissionInitializer.instance.thisMission.type == MissionModes.Boss; }
	}

	private Point currentPoint;
	/// <summary>
	/// Each of the three point properties keeps the point's enemyList in sync: the enemy is removed
	/// from the old point's list and added to the new one, and null on either side is skipped.
	/// </summary>
	protected Point CurrentPoint
	{
		get { return currentPoint; }
		set
		{
			if (currentPoint != null)
			{
				currentPoint.enemyList.Remove(this);
			}
			currentPoint = value;
			if (currentPoint != null)
			{
				currentPoint.enemyList.Add(this);
			}
		}
	}

	private Point nextPoint1;
	protected Point NextPoint1
	{
		get { return nextPoint1; }
		set
		{
			if (nextPoint1 != null)
			{
				nextPoint1.enemyList.Remove(this);
			}
			nextPoint1 = value;
			if (nextPoint1 != null)
			{
				nextPoint1.enemyList.Add(this);
			}
		}
	}

	private Point nextPoint2;
	protected Point NextPoint2
	{
		get { return nextPoint2; }
		set
		{
			if (nextPoint2 != null)
			{
				nextPoint2.enemyList.Remove(this);
			}
			nextPoint2 = value;
			if (nextPoint2 != null)
			{
				nextPoint2.enemyList.Add(this);
			}
		}
	}

	bool isUnderwater;

	private bool move = false;
	protected bool IsMoving
	{
		get { return move; }
	}

	private Point.TurnData currentTurnData;

	public Point.TurnData CurrentTurnData
	{
		get { return currentTurnData; }
	}

	protected Vector3 nextTargetPosition;
	private bool attackRouteSelected = false;

	private int currentCurveDistanceIndex;

	private bool isTurning;
	public bool IsTurning
	{
		get { return isTurning; }
	}

	public HPBar hpBar;

	private bool isQuiting;

	/// <summary>
	/// Enemies queued as the next QTE target get a slightly larger floor, for example 0.1 becomes
	/// 0.115.
	/// </summary>
	public float GetQTESlow() {
		if (isNextQteDino) {
			return qteSlow * 1.15f;
        }

		return qteSlow;
    }

	internal void EnableShadows() {
		switch (GameQuality.GetShadows()) {
			case GameQuality.Shadows.None:
				properties.DisableShadows();
				break;
			case GameQuality.Shadows.Blob:
				properties.EnableBlobShadows();
				break;
			case GameQuality.Shadows.Realtime:
				properties.EnableRealTimeShadows();
				break;
		}
	}

	internal void ResetTrigger(string triggerName) {
		enemyAnimator.ResetTrigger(triggerName);
	}

	protected float timeScaleGlobal;
	protected float timeScaleEnemy;
	protected float timeScaleQTE; //only for QTE
	protected float timeScaleDeathQTE; //only for QTE
	protected EnemyState enemyState = EnemyState.Normal;
	public EventExtensions.EventDelegate onDeath;
	public bool isShowcase;
	public bool isBossPresentation;
	private bool canShowHP = true;

	protected bool initialized;
	public bool isNextQteDino;

	/// <summary>
	/// The QTE states must be entered in order Part1, Part2, Death, because each step unregisters
	/// from the previous timeline only.
	/// </summary>
	public void ChangeEnemyState(EnemyState newState) {
		enemyState = newState;
		switch (newState) {
			case EnemyState.Normal:
				//nothing
				break;
			case EnemyState.QTEPart1:
				PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.QTEPart1, this, true);
				break;
			case EnemyState.QTEPart2:
				PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.QTEPart1, this);
				PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.QTEPart2, this, false);
				break;
			case EnemyState.Death:
				PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.QTEPart2, this);
				PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.QTEDeath, this, false);
				timeScaleDeathQTE = timeScaleQTE; // SetTime will be called at the end of Coroutine, so timeScale will be lost for one frame
				break;
            case EnemyState.QTEQueued:
				isNextQteDino = true;
                break;
        }
    }

	private void OnApplicationQuit() {
		isQuiting = true;
	}

	public void ReleasePooledObjects() {
		properties.ReleasePooledObjects();
	}

	protected virtual void OnDestroy() {
		SpawnController.RemoveEnemy(this);
		SpawnController.EnemyDestroyed(this);
	}

	/// <summary>
	/// Follows root motion: each fixed step adds the animator's horizontal delta length along the
	/// facing taken when the coroutine started, and the coroutine loops until it is stopped.
	/// </summary>
	public void MoveWithAnim()
	{
		StartCoroutine(MoveWithAnimC());
	}

	IEnumerator MoveWithAnimC()
	{
		move = true;
		Vector3 direction = transform.forward;
		direction.Normalize();
		while (true)
		{
			Vector3 delta = enemyAnimator.DeltaPosition;
			delta.y = 0;
			float moveDistance = delta.magnitude;
			desiredPosition += direction * moveDistance;
			desiredPosition.y = tr.position.y;
			yield return new WaitForFixedUpdate();
		}
	}
	internal void LockOutline() {
		properties.LockOutline();
	}

	internal void UnlockOutline() {
		properties.UnlockOutline();
	}

	/// <summary>
	/// Computes a constant rate so the speed reaches newSpeed after roughly time seconds, e.g. 0.5
	/// to 1.0 over 2 s gives 0.25 per second.
	/// </summary>
	protected void StartAnimatorSpeedAccelerate(float time, float newSpeed)
	{
		if (enemyAnimator.animator != null)
		{
			float oldSpeed = enemyAnimator.animator.GetFloat("TimeScale");
			float offset = newSpeed - oldSpeed;
			float acceleration = offset / time;
			StartCoroutine(AnimatorSpeedAccelerate(oldSpeed, newSpeed, acceleration));
		}
	}

	/// <summary>
	/// Only ramps upward; if newSpeed is not above oldSpeed the loop is skipped and the final value
	/// is set at once.
	/// </summary>
	IEnumerator AnimatorSpeedAccelerate(float oldSpeed, float newSpeed, float acceleration)
	{
		var speed = oldSpeed;
		while (speed < newSpeed)
		{
			speed += Time.deltaTime * acceleration;
			enemyAnimator.SetAnimatorSpeed(speed);
			yield return null;
		}
		enemyAnimator.SetAnimatorSpeed(newSpeed);
	}

	protected bool IsTimeActive() {
		return GetTimeScale() > 0f;
	}

	public virtual void StopTime(TimeManager.Timelines from) {
		SetTime(from, 0f);
	}

	public virtual void StartTime(TimeManager.Timelines from, float time) {
		SetTime(from, time);
	}

	/// <summary>
	/// Stores the scale for the timeline that changed, then reapplies the combined scale to the
	/// animator. QTE timelines lerp between floors instead of passing time straight through, e.g.
	/// QTEPart1 with slow 0.1 and time 0.5 gives 0.1 + 0.9 * 0.5 = 0.55.
	/// </summary>
	public virtual void SetTime(TimeManager.Timelines from, float time) {
		switch (from) {
			case TimeManager.Timelines.Global:
				timeScaleGlobal = time;
				break;
			case TimeManager.Timelines.Enemy:
				timeScaleEnemy = time;
				break;
			case TimeManager.Timelines.QTEPart1:
				timeScaleQTE = Mathf.Lerp(GetQTESlow(), 1f, time);
				break;
            case TimeManager.Timelines.QTEPart2: {
					timeScaleQTE = Mathf.Lerp(GetQTESlow() * QTEManager.instance.GetPart2Slow(), GetQTESlow(), time);
				}
				break;
			case TimeManager.Timelines.QTEDeath:
				timeScaleDeathQTE = time;
				break;
		}

		var timeScale = GetTimeScale();
		enemyAnimator.SetAnimatorSpeed(timeScale * GetSpeedModificator());
	}

	/// <summary>
	/// Showcase enemies run at full speed unless they are a boss presentation; otherwise the slower
	/// of the global scale and the state's own scale wins.
	/// </summary>
	public virtual float GetTimeScale() {
		if (isShowcase && !isBossPresentation) {
			return 1;
        }

		switch (enemyState) {
			case EnemyState.Normal:
			case EnemyState.QTEQueued:
				return Mathf.Min(timeScaleGlobal, timeScaleEnemy);
			case EnemyState.QTEPart1:
			case EnemyState.QTEPart2:
				return Mathf.Min(timeScaleGlobal, timeScaleQTE);
			case EnemyState.Death:
				return Mathf.Min(timeScaleGlobal, timeScaleDeathQTE);
			default:
				return Mathf.Min(timeScaleGlobal, timeScaleEnemy);
		}
	}

	public float GetSpeed() {
		return enemyAnimator.Speed * enemyAnimator.animationMultiplier * GetSpeedModificator();
	}

	/// <summary>
	/// A dead enemy ignores slow-motion and bonus modifiers; otherwise the alert or normal spawn
	/// bonus is multiplied by the temporary slow-motion factor.
	/// </summary>
	public float GetSpeedModificator() {
		if (IsDead()) {
			return 1f;
		}
		if (isAlerted) {
			return alertSpeedMod * speedModificator;
		}
		return normalSpeedMod * speedModificator;
	}

	void Awake() {
		enemySounds = GetComponent<EnemySounds>();
		tr = transform;
		hpBar.HideInstant();
		properties.DisableOrgans();
	}

	/// <summary>
	/// Showing and then hiding the bar runs UpdateHpBar while the bar is allowed to show and the
	/// enemy has HP.
	/// </summary>
	void Start() {
		if (isShowcase) {
			return;
		}
		EnableHPBar();
		DisableHPBar();
		Init();
	}

	/// <summary>
	/// Restarting replaces any running slow-motion timer, so a second stun resets the duration
	/// rather than adding to it.
	/// </summary>
	protected void SlowMotion(float time) {
		if (slowMorionCoroutine != null) {
			StopCoroutine(slowMorionCoroutine);
		}
		speedModificator = 0.2f;
		enemyAnimator.SetAnimatorSpeed(GetTimeScale() * GetSpeedModificator());
		slowMorionCoroutine = StartCoroutine(EndSlowMotion(time));
	}

	public virtual void Init() {
		SetAnimatorTrigger("Move");
		enemyAnimator.Speed = 0f;
		SetStartData();
		StartCoroutine(PlayRoar());
	}

	/// <summary>
	/// Waits 10 to 20 seconds of global time, so paused time does not count; any exception from the
	/// sound call is swallowed, and the coroutine then starts a fresh copy of itself.
	/// </summary>
	IEnumerator PlayRoar() {
		float roarDelay = UnityEngine.Random.Range(10f, 20f);
		yield return new TimeWait(TimeManager.Timelines.Global, roarDelay);
		try {
			enemySounds.PlayRandomRoarSound();
		} catch {
		}
		StartCoroutine(PlayRoar());
		yield return null;
	}

	internal List<DRCM> GetOrderedHitboxes() {
		return properties.GetOrderedHitboxes();
	}

	public float GetTimeScale(TimeManager.Timelines timeline) {
		switch (timeline) {
			case TimeManager.Timelines.Global:
				return timeScaleGlobal;
			case TimeManager.Timelines.Enemy:
				return timeScaleEnemy;
			case TimeManager.Timelines.QTEPart1:
				return timeScaleQTE;
			case TimeManager.Timelines.QTEDeath:
				return timeScaleDeathQTE;
			default:
				return 1;
		}
	}

	public virtual List<GroundNavPointEnemyController.RouteData> GetAlertRoutes() {
		return new List<GroundNavPointEnemyController.RouteData>();
	}

	/// <summary>
	/// The volume of the mesh bounds is stored in boundSize.
	/// </summary>
	protected void SetStartData()
	{
		var renderer = enemyAnimator.GetComponentInChildren<MeshRenderer>().bounds;
		boundSize = renderer.size.x * renderer.size.y * renderer.size.z;

		// Without forceStartIndex the start is a random idle point, or the first point if none is
		// idle; then the enemy snaps there and faces the next point.
		if (navPointRoute != null && navPointRoute.points.Length > 0)
		{
			//Get startPoint
			if (!navPointRoute.forceStartIndex)
			{
				var idlePoints = new List<Point>();

				for (int i = 0; i < navPointRoute.points.Length; i++)
				{
					if (navPointRoute.points[i].idle)
					{
						idlePoints.Add(navPointRoute.points[i]);
					}
				}

				if (idlePoints.Count > 0)
				{
					CurrentPoint = idlePoints[UnityEngine.Random.Range(0, idlePoints.Count)];
				}
				else
				{
					CurrentPoint = navPointRoute.points[0];
				}
			}
			else
			{
				CurrentPoint = navPointRoute.points[navPointRoute.statrtIndex];
			}

			desiredPosition = tr.position = CurrentPoint.transform.position;

			NextPoint1 = GetNextPoint(CurrentPoint, null);

			if (NextPoint1 != null)
			{
				// The direction is flattened so the enemy never pitches toward a higher or lower
				// point.
				Vector3 dir = NextPoint1.transform.position - tr.position;
				dir.y = 0f;
				desiredRotation = rotation = tr.rotation = Quaternion.LookRotation(dir, Vector3.up);

				NextPoint2 = GetNextPoint(NextPoint1, CurrentPoint);

				if (NextPoint2 != null)
				{
					SetTurnData();
				}
			}
		}
	}

	/// <summary>
	/// With no third point the target is the next point itself; otherwise it is the start of the
	/// turn curve, so MoveForward stops where Turning begins.
	/// </summary>
	protected void SetTurnData()
	{
		currentTurnData = GetTurnData(CurrentPoint, NextPoint1, NextPoint2);
		if (CurrentPoint != null && NextPoint1 != null)
		{
			if (NextPoint2 == null)
			{
				nextTargetPosition = CheckGravity(NextPoint1.transform.position);
			}
			else
			{
				if (currentTurnData != null)
				{
					nextTargetPosition = CheckGravity(currentTurnData.bezierCurve.p0);
				}
			}
		}
	}

	public virtual void Reset() {
	}

	/// <summary>
	/// Turn curves are stored on the middle point p2 in a table indexed by p1's position among p2's
	/// incoming points and p3's position among its outgoing ones. Any missing point, unknown index
	/// or table that is too short yields null, which ends movement in Move.
	/// </summary>
	protected Point.TurnData GetTurnData(Point p1, Point p2, Point p3)
	{
		if (p1 != null && p2 != null && p3 != null)
		{
			if (p2.Type == Point.PointType.Attack)
			{
				var p1Index = -1;

				// An attack point reached from a move point looks up the incoming index in its
				// navPoints array rather than previousPoints.
				if (p1.Type == Point.PointType.Move)
				{
					p1Index = System.Array.IndexOf(((AttackPoint)p2).navPoints, p1);
				}
				else
				{
					p1Index = System.Array.IndexOf(p2.previousPoints, p1);
				}
				if (p1Index >= 0)
				{
					int p3Index = System.Array.IndexOf(p2.nextPoints, p3);
					if (p3Index >= 0)
					{
						if (p1Index < p2.turnDataArray.Length && p3Index < p2.turnDataArray[p1Index].data.Length)
						{
							return p2.turnDataArray[p1Index].data[p3Index];
						}
					}
				}
			}
			else if (p3.Type == Point.PointType.Attack)
			{
				// Entering an attack point uses the move point's separate attackTurnData table and
				// attackPoints order.
				var p1Index = System.Array.IndexOf(p2.previousPoints, p1);
				if (p1Index >= 0)
				{
					var p3Index = System.Array.IndexOf(((NavPoint)p2).attackPoints, p3);
					if (p3Index >= 0)
					{
						if (p1Index < ((NavPoint)p2).attackTurnData.Length && p3Index < ((NavPoint)p2).attackTurnData[p1Index].data.Length)
						{
							return ((NavPoint)p2).attackTurnData[p1Index].data[p3Index];
						}
					}
				}
			}
			else
			{
				// Plain move-to-move turn.
				int p1Index = System.Array.IndexOf(p2.previousPoints, p1);
				if (p1Index >= 0)
				{
					int p3Index = System.Array.IndexOf(p2.nextPoints, p3);
					if (p3Index >= 0)
					{
						if (p1Index < p2.turnDataArray.Length && p3Index < p2.turnDataArray[p1Index].data.Length)
						{
							return p2.turnDataArray[p1Index].data[p3Index];
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// From a move point, a random non-idle successor other than bannedPoint is preferred, which
	/// keeps the enemy from reversing. If the point has no successors its attack points are used,
	/// and if every successor was filtered out a random successor is picked with no filter.
	/// </summary>
	protected virtual Point GetNextPoint(Point point, Point bannedPoint)
	{
		if (point != null)
		{
			Point[] availablePoints = new Point[0];
			if (point.Type == Point.PointType.Move)
			{
				if (point.nextPoints.Length > 0)
				{
					availablePoints = GetPointList(point, false, bannedPoint).ToArray();
				}
				else if (((NavPoint)point).attackPoints.Length > 0)
				{
					availablePoints = ((NavPoint)point).attackPoints;
				}
			}
			if (availablePoints.Length > 0)
			{
				return availablePoints[UnityEngine.Random.Range(0, availablePoints.Length)];
			}
			else if (point.nextPoints.Length > 0)
			{
				return point.nextPoints[UnityEngine.Random.Range(0, point.nextPoints.Length)];
			}
		}
		return null;
	}

	/// <summary>
	/// Each successor is cast to NavPoint, so this requires all successors of a move point to be
	/// NavPoints.
	/// </summary>
	private List<Point> GetPointList(Point point, bool idle, Point bannedPoint)
	{
		var points = new List<Point>();
		if (point.Type == Point.PointType.Move)
		{
			for (int i = 0; i < point.nextPoints.Length; i++)
			{
				var p = (NavPoint)point.nextPoints[i];
				if (p.idle == idle && point.nextPoints[i] != bannedPoint)
				{
					points.Add(point.nextPoints[i]);
				}
			}
		}
		return points;
	}

	/// <summary>
	/// Started by name so that StopMove can stop it by the same string.
	/// </summary>
	protected void StartMove()
	{
		StopCoroutine("Move");
		StartCoroutine("Move");
	}

	/// <summary>
	/// Remaining time before removal is 1 second of global time during in-game control, otherwise
	/// 3.
	/// </summary>
	public void DestroyDino() {
		if (GameController.inGameControlActive) {
			StartCoroutine(DelayerDestroy(1));
		} else {
			StartCoroutine(DelayerDestroy(3));
		}
	}

	IEnumerator DelayerDestroy(float time) {
		yield return new TimeWait(TimeManager.Timelines.Global, time);
		properties.ReleasePooledObjects();
		Destroy(gameObject);
	}

	public void DeathSound()
	{
		enemySounds.PlayDeathSound();
	}

	public void HitSound()
	{
		enemySounds.PlayHitSound();
	}

	/// <summary>
	/// Resets the curve search index so the next MoveOnCurve call scans from the start of the
	/// curve.
	/// </summary>
	protected void StopMove()
	{
		currentCurveDistanceIndex = 0;
		move = false;
		isTurning = false;
		StopCoroutine("Move");
		StopCoroutine("MoveForward");
		StopCoroutine("Turning");
	}

	protected virtual IEnumerator MoveForward() {
		yield return null;
	}

	protected virtual IEnumerator Turning() {
		yield return null;
	}

	public virtual bool WillStartQTE(float seconds) {
		return false;
	}

	internal DRCM GetBodyHitBox() {
		return properties.GetBodyHitBox();
	}

	/// <summary>
	/// The handler removes itself when it runs, so one death frees the player once and the delegate
	/// keeps no stale entry.
	/// </summary>
	protected void FreezePlayer() {
		PlayerMoveController.instance.DisableMove();
		onDeath += EnablePlayerMove;
	}

	void EnablePlayerMove() {
		onDeath -= EnablePlayerMove;
		PlayerMoveController.instance.EnableMove();
	}


	/// <summary>
	/// Slides the three-point window forward one step, banning the point just left as the new far
	/// point.
	/// </summary>
	protected virtual void UpdatePoints()
	{			
		CurrentPoint = NextPoint1;
		NextPoint1 = NextPoint2;
		NextPoint2 = GetNextPoint(NextPoint1, CurrentPoint);
	}

	/// <summary>
	/// Each pass walks to the turn start and then through the turn. When no turn data exists the
	/// route has ended and OnMoveEnd receives the last two points.
	/// </summary>
	IEnumerator Move()
	{
		move = true;

		while (move)
		{
			yield return StartCoroutine(MoveForward());

			if (currentTurnData != null)
			{
				isTurning = true;
				yield return StartCoroutine(Turning());
				UpdatePoints();
				SetTurnData();
			}
			else
			{
				move = false;
			}
			isTurning = false;
		}
		OnMoveEnd(CurrentPoint, NextPoint1);
	}

	/// <summary>
	/// Hunters ending on an attack point get a curve that swings from the approach direction toward
	/// the player; every other case counts as an escape and the enemy is destroyed.
	/// </summary>
	private void OnMoveEnd(Point previous, Point current)
	{
		if (stats.type == TypesOfEnemies.Hunter && previous != null && current != null && current.Type == Point.PointType.Attack)
		{
			Vector3 dir = (previous.transform.position - current.transform.position).normalized;
			Vector3 playerDir = (PlayerMoveController.instance.transform.position - current.transform.position).normalized;
			float angle = Vector2.Angle(new Vector2(dir.x, dir.z), new Vector2(playerDir.x, playerDir.z));
			float distanceMin = 1f;
			float distanceMax = 3f;
			float sideMin = 0.5f;
			float sideMax = 1f;
			// Both values shrink as the player moves away from the approach direction: angle 0
			// gives distance 3 and side 1, angle 90 gives 2 and 0.75, angle 180 gives 1 and 0.5.
			float distance = (distanceMin + (distanceMax - distanceMin) * (1 - angle / 180));
			float side = (sideMin + (sideMax - sideMin) * (1 - angle / 180));
			Vector3 pivot = current.transform.position - dir * distance;
			Vector3 bezierp0 = current.transform.position;
			Vector3 bezierp1 = pivot + dir * side;
			Vector3 bezierp2 = pivot + playerDir * side;
			Vector3 bezierp3 = pivot + playerDir * distance;
			BezierCurve3D curve = new BezierCurve3D(bezierp0, bezierp1, bezierp2, bezierp3);
			StartCoroutine(MoveToPlayer(curve));
			return;
		}
		MissionProgressController.TargetEscaped(this);
		Destroy(gameObject);
	}

	protected virtual IEnumerator MoveToPlayer(BezierCurve3D bezier) {
		yield return null;
	}

	public virtual void ResetMoveToPlayer(float distance, float animTime) {
	}

	/// <summary>
	/// Bezier.Distance holds samples of arc length along the curve. The scan resumes from the
	/// cached index and takes the sample just before the first one past distance, and that index
	/// over the sample count is used as the curve parameter. With 10 samples and distance below
	/// Distance[4], the index becomes 3 and t = 0.3. Past the last sample, end is set and the index
	/// resets.
	/// </summary>
	protected Vector3 MoveOnCurve(BezierCurve3D bezier, float distance, out bool end)
	{
		for (int i = currentCurveDistanceIndex; i < bezier.Distance.Length; i++)
		{
			if (distance < bezier.Distance[i])
			{
				currentCurveDistanceIndex = i - 1;
				end = false;
				return CheckGravity( bezier.GetPoint((float)currentCurveDistanceIndex / (float)bezier.Distance.Length));
			}
		}
		end = true;
		currentCurveDistanceIndex = 0;
		return CheckGravity(bezier.GetPoint(1f));
	}

	public void RotateTowardsPlayer() {
		Vector3 dir = PlayerMoveController.instance.transform.position - transform.position;
		dir.y = 0f;
		Quaternion lookRotation = Quaternion.LookRotation(dir, Vector3.up);
		transform.rotation = lookRotation;
	}

	/// <summary>
	/// Kill through the QTE: counters and mission progress are updated without the normal death
	/// animation, and the object is removed after 5 seconds.
	/// </summary>
	public virtual void QTEDeath(HitBoxType hitType) {
		StopAllCoroutines();

		stats.hp = 0;
		if (stats.id == Constants.zombieID)
		{
			PlayerData.totalZombieKilled += 1;
		}
		else
		{
			PlayerData.totalDinoKilled += 1;
		}

		MissionProgressController.ReportKill(stats.id);
		RemoveEnemyFromList();
		enemyAnimator.animator.SetBool("Dead", true);
		EventExtensions.EventExtensions.Fire(onDeath);
		MissionProgressController.instance.UpdateMissionProgress(stats.id, hitType, Weapon.instance.gun.gunID);
		Destroy(gameObject, 5f);
	}

	
	/// <summary>
	/// Loads stats from GameDataHolder for a spawn without a route. Each call advances the shared
	/// spawn counter by 2 after passing its current value to properties.Init.
	/// </summary>
	public void UpdateEnemyStats(int enemyID, bool bonusStatsEnabled, bool alert, BasicMission.EnemySpawnData spawnerData)
	{
		properties.Init(SpawnController.freelanceSpawnCounter);
		SpawnController.freelanceSpawnCounter += 2;
		normalSpeedMod = 1;
		alertSpeedMod = 1;
		Enemy enemy = GameDataHolder.enemies[enemyID];
		stats.id = enemy.id;
		stats.hp = enemy.hp;

		if (Type != EnemyType.Underwater)
		{
			stats.normalSpeed = 22f;
			stats.actionSpeed = 100f; 
		}
		else
		{
			stats.actionSpeed = stats.normalSpeed = 5;
		}
		

		stats.type = enemy.type;
		stats.qtePart1SuccsessAngleMod = enemy.qtePart1SuccsessAngleMod;
		stats.qtePart2SuccsessRadiusMod = enemy.qtePart2SuccsessRadiusMod;
		stats.qtePart2DropSpeedMod = enemy.qtePart2DropSpeedMod;
		stats.alertCooldown = enemy.reactionDelay + spawnerData.bonusReactionDelay;
		stats.name = StringManager.Get("enemyName_" + stats.id);
		isAlerted = alert;

		// Example: base hp 100, bonusHP 20 and bonusHPgunDMG 30 with a gun below the recommended
		// damage gives 150. Speed bonuses of 0 leave the modifier at 1.
		if (bonusStatsEnabled) {
			int bonusHPgunDMG = 0;
			if (IsZombie()) {
				stats.hp += MissionInitializer.instance.thisMission.bonusFakeZombieHP;
				bonusHPgunDMG = MissionInitializer.instance.thisMission.bonusFakeZombieHPgunDMG;
			} else {
				stats.hp += MissionInitializer.instance.thisMission.bonusHP;
				bonusHPgunDMG = MissionInitializer.instance.thisMission.bonusHPgunDMG;
			}

			if (Weapon.instance.gun.damage < MissionInitializer.instance.thisMission.recommendedDamage && bonusHPgunDMG > 0) {
				stats.hp += bonusHPgunDMG;
			}

			if (spawnerData.bonusNormalSpeed != 0) {
				normalSpeedMod = spawnerData.bonusNormalSpeed;
			}

			if (spawnerData.bonusAlertSpeed != 0) {
				alertSpeedMod = spawnerData.bonusAlertSpeed;
			}
		}

		// With minimalTargetShots 3, the bar gets 2 dividers.
		stats.maxHP = stats.hp;
		hpBar.SetDividers(MissionInitializer.instance.thisMission.minimalTargetShots - 1);

		var timeScale = GetTimeScale();
		enemyAnimator.SetAnimatorSpeed(timeScale * GetSpeedModificator());
	}

	/// <summary>
	/// Same setup as the other overload, plus assigning the route. Underwater enemies are marked so
	/// Update skips terrain snapping, and they start slowed if a stun is still active.
	/// </summary>
	public void UpdateEnemyStats(int enemyID, bool bonusStatsEnabled, NavPointRoute route, bool alert, BasicMission.EnemySpawnData spawnerData)
	{
		properties.Init(SpawnController.freelanceSpawnCounter);
		SpawnController.freelanceSpawnCounter += 2;
		normalSpeedMod = 1;
		alertSpeedMod = 1;
		Enemy enemy = GameDataHolder.enemies[enemyID];
		stats.id = enemy.id;
		stats.hp = enemy.hp;

		if (Type != EnemyType.Underwater)
		{
			stats.normalSpeed = 22f;
			stats.actionSpeed = 100f;
		}
		else
		{
			isUnderwater = true;

			if (AlertManager.Instance.StunTime > 0)
			{
				SlowMotion(AlertManager.Instance.StunTime);
			}

			stats.actionSpeed = stats.normalSpeed = 5;
		}

		stats.type = enemy.type;
		stats.alertCooldown = enemy.reactionDelay + spawnerData.bonusReactionDelay;
		stats.name = StringManager.Get("enemyName_" + stats.id);
		stats.qtePart1SuccsessAngleMod = enemy.qtePart1SuccsessAngleMod;
		stats.qtePart2SuccsessRadiusMod = enemy.qtePart2SuccsessRadiusMod;
		stats.qtePart2DropSpeedMod = enemy.qtePart2DropSpeedMod;

		navPointRoute = route;
		isAlerted = alert;

		if (bonusStatsEnabled) {
			int bonusHPgunDMG = 0;
			if (IsZombie()) {
				stats.hp += MissionInitializer.instance.thisMission.bonusFakeZombieHP;
				bonusHPgunDMG = MissionInitializer.instance.thisMission.bonusFakeZombieHPgunDMG;
			} else {
				stats.hp += MissionInitializer.instance.thisMission.bonusHP;
				bonusHPgunDMG = MissionInitializer.instance.thisMission.bonusHPgunDMG;
			}

			if (Weapon.instance.gun.damage < MissionInitializer.instance.thisMission.recommendedDamage && bonusHPgunDMG > 0) {
				stats.hp += bonusHPgunDMG;
			}

			if (spawnerData.bonusNormalSpeed != 0) {
				normalSpeedMod = spawnerData.bonusNormalSpeed;
			}

			if (spawnerData.bonusAlertSpeed != 0) {
				alertSpeedMod = spawnerData.bonusAlertSpeed;
			}
		}

		stats.maxHP = stats.hp;
		hpBar.SetDividers(MissionInitializer.instance.thisMission.minimalTargetShots - 1);

		var timeScale = GetTimeScale();
		enemyAnimator.SetAnimatorSpeed(timeScale * GetSpeedModificator());

	}

	/// <summary>
	/// The countdown only advances while global time runs, so pauses extend the slow motion;
	/// afterwards the speed factor and stun flag are cleared.
	/// </summary>
	private IEnumerator EndSlowMotion(float time)
	{
		while (time > 0f)
		{
			if (PersistentSingleton<TimeManager>.Instance.IsGlobalTimeActive())
			{
				time -= Time.deltaTime;
			}
			yield return null;
		}
		speedModificator = 1;
		enemyAnimator.SetAnimatorSpeed(GetTimeScale() * GetSpeedModificator());
		isStuned = false;
		slowMorionCoroutine = null;
	}
	
	public bool IsZombie()
	{
		if (stats.id == Constants.zombieID)
		{
			return true;
		}
		return false;
	}

	public virtual void UnsetShootEvent() {

    }

	protected virtual void Attack() {

	}

	protected void StartAttacking()
	{
		if (MissionProgressController.instance.waitingForLevelEnd || GameStatusHolder.gameStatus != GameStatus.Ingame)
			return;

		Attack();
	}

	/// <summary>
	/// Hits on an already dead enemy are ignored, so a kill is reported only once.
	/// </summary>
	public void ApplyDamage(float damage, HitBoxType hitType) {
		if (IsDead()) {
			return;
		}

		TrySendSwrveEvent(hitType);

		PlayerData.shotsInTarget += 1;
		stats.hp -= damage;
		UpdateHpBar();
		if (IsDead()) {
			// Detection values from this shot are saved as the last-kill values.
			EnemyDetect.lastHitDistance = EnemyDetect.hitDistance;
			EnemyDetect.lastboundsSize = EnemyDetect.boundsSize;
			Death(hitType);
			HideHPBarInstant();
		} else {
			float direction = GlobalHelper.AngleDir(transform, PlayerMoveController.instance.tr);
			enemyAnimator.OnHit(direction);
		}
		GUIController.UpdateObjectiveText();
	}

	protected virtual void UpdateForwardData() {

	}

	/// <summary>
	/// Advances the point window at once; while mid-turn, the turn data is left alone so the
	/// current curve is not swapped out.
	/// </summary>
	public virtual void StartAlertRoute() {
		isAlerted = true;
	
		UpdatePoints();

		if (!IsTurning) {

			SetTurnData();
			UpdateForwardData();
		}
	}

	/// <summary>
	/// The animator speed is applied before StopAllCoroutines, which also ends any slow-motion
	/// timer that would otherwise reset it.
	/// </summary>
	public virtual void Death(HitBoxType hitType) {
		var timeScale = GetTimeScale();
		enemyAnimator.SetAnimatorSpeed(timeScale * GetSpeedModificator());
		StopAllCoroutines();

		MissionProgressController.ReportKill(stats.id);

		RemoveEnemyFromList();
		float direction = GlobalHelper.AngleDir(transform, PlayerMoveController.instance.tr);

		enemyAnimator.PlayDeathAnimation(direction, IsZombie());
		EventExtensions.EventExtensions.Fire(onDeath);
		MissionProgressController.instance.UpdateMissionProgress(stats.id, hitType, Weapon.instance.gun.gunID);
	}
	
	
	/// <summary>
	/// Nothing moves while the combined time scale is zero.
	/// </summary>
	protected virtual void Update()
	{
		if (IsTimeActive())
		{
			// At rotSpeed 50 and a 0.02 s frame, the rotation turns by at most 1 degree.
			rotation = Quaternion.RotateTowards(rotation, desiredRotation, Time.deltaTime * rotSpeed);
			if (rotation.eulerAngles != Vector3.zero)
			{
				tr.rotation = rotation;
			}

			if (IsMoving || moveType == MoveType.ToPlayer || moveType == MoveType.Death)
			{
				// Smoothing toward desiredPosition turns the per-step targets from the movement
				// coroutines into continuous motion.
				tr.position = Vector3.SmoothDamp(tr.position, desiredPosition, ref velocity, positionSmooth);
				if (!isUnderwater)
				{
					// Height follows the terrain at up to 10 units per second instead of snapping.
					float height = Mathf.MoveTowards(tr.position.y, em.getPointTerrainHeight(gameObject).y, 10f * Time.deltaTime);
					tr.position = new Vector3(tr.position.x, height, tr.position.z);
				}
				
			}
		}
	}

	private void RemoveEnemyFromList()
	{
		SpawnController.RemoveEnemy(this);
	}

	
	/// <summary>
	/// Runs at most once per install: the stored flag is set on the first qualifying hit, whether
	/// or not that hit matched the kill type.
	/// </summary>
	private void TrySendSwrveEvent(HitBoxType hitType) {
		if (MissionInitializer.instance.thisMission.type == MissionModes.Standard &&
		    MissionInitializer.instance.thisMission.id == 2 &&
		    TutorialManager.infravisionStep == InfravisionTutStep.InfravisionTutorialComplete &&
		    DistributedPrefs.GetInt("SWRVEdetectionShotOccured", 0) == 0) {
			DistributedPrefs.SetInt("SWRVEdetectionShotOccured", 1);
			if (hitType == MissionInitializer.instance.thisMission.killType) {
				SwrveEventsController.SendEventOnce("tutorial.triggered.life_detection.shot_success");
			}
		}
	}

	/// <summary>
	/// For ground enemies, target points keep the enemy's current height, so only Update's terrain
	/// follow changes it.
	/// </summary>
	private Vector3 CheckGravity(Vector3 pos)
	{
		if (UseGravity)
		{
			pos.y = tr.position.y;
		}
		return pos;
	}

	public void SetAnimatorTrigger(string triggerName)
	{
		enemyAnimator.SetTrigger(triggerName);
	}

	public void SetAnimatorBool(string parameter, bool value)
	{
		enemyAnimator.SetBool(parameter, value);
	}

	protected virtual void OnAlerted() { 
	}

	/// <summary>
	/// Registration makes TimeManager call SetTime/StopTime for the Enemy and Global timelines.
	/// </summary>
	public virtual void OnEnable()
	{
		Weapon.onScopeEnabledStart += DisableShowingHPBar;
		Weapon.onScopeDisabled += EnableShowingHPBar;
		GameController.onKillCam += DisableShowingHPBar;
		PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Enemy, this, true);
		PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, true);
		ItemsActivateHelper.onStunGrenadeUse += OnStuned;
	}

	protected virtual void OnStuned() {
		isStuned = true;
	}

	/// <summary>
	/// Removes the enemy from the QTE timeline matching its current state as well as the two base
	/// timelines. Unregistering is skipped while the application is quitting.
	/// </summary>
	public virtual void OnDisable() {
		Weapon.onScopeEnabledStart -= DisableShowingHPBar;
		Weapon.onScopeDisabled -= EnableShowingHPBar;
		GameController.onKillCam -= DisableShowingHPBar;
		if (!AppStateEventDispatcher.isQuiting) {
			switch (enemyState) {
				case EnemyState.QTEPart1:
					PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.QTEPart1, this);
					break;
				case EnemyState.QTEPart2:
					PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.QTEPart2, this);
					break;
				case EnemyState.Death:
					PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.QTEDeath, this);
					break;
			}
			PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Enemy, this);
			PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
		}
		ItemsActivateHelper.onStunGrenadeUse -= OnStuned;
	}

	public virtual void Alert(List<Point> pointList, float reactionTime, float additionalAlertCooldown) {

	}

	/// <summary>
	/// Re-rolls only the far point and its curve; during a turn the current curve depends on it, so
	/// nothing is changed.
	/// </summary>
	protected void RecalculatePoints() {
		if (!isTurning) {
			NextPoint2 = GetNextPoint(NextPoint1, CurrentPoint);

			SetTurnData();
		}
	}

	public void SetHpBar(float percent) {
		if (hpBar != null && canShowHP) {
			hpBar.SetHP(percent);
		}
	}

	/// <summary>
	/// Gives a ratio from 0 to 1 relative to hp after spawn bonuses, and can go negative after
	/// overkill.
	/// </summary>
	public void UpdateHpBar() {
		SetHpBar(stats.hp / stats.maxHP);
	}

	/// <summary>
	/// The bar is shown only when showing is allowed and the enemy is alive.
	/// </summary>
	public void EnableHPBar() {
		if (hpBar != null && canShowHP && stats.hp > 0f) {
			hpBar.ShowBar();
			UpdateHpBar();
		}
	}

	public void DisableHPBar() {
		hpBar.HideBar();
	}

	public void HideHPBarInstant() {
		hpBar.HideInstant();
	}

	public float GetPrecentHP()
	{
		return stats.hp / stats.maxHP;
	}

	/// <summary>
	/// Scope or kill-cam events suppress the bar until the scope is disabled again.
	/// </summary>
	public void DisableShowingHPBar()
	{
		HideHPBarInstant();
		canShowHP = false;
	}

	public void EnableShowingHPBar()
	{
		canShowHP = true;
	}

	/// <summary>
	/// The effect faces along the surface normal and is parented to the hit collider's parent, so
	/// it follows that part of the body.
	/// </summary>
	internal void HitParticles(RaycastHit hitPoint) {
		ParticleSystem bloodEffect = Instantiate(hitParticles).GetComponent<ParticleSystem>();
		bloodEffect.transform.forward = hitPoint.normal;
		bloodEffect.transform.parent = hitPoint.collider.transform.parent;
		bloodEffect.transform.position = hitPoint.point;
		bloodEffect.Play();
	}

	internal void HitParticles(DRCHitInfo hitPoint) {
		properties.ShowHitParticles(hitPoint);
	}

	public virtual void GoToQTE(float slowTime) {

	}

	public int GetEnemyID()
	{
		return stats.id;
	}

	internal void OnFocused() {
		properties.EnableOutline();
	}

	internal void OnFocusLost() {
		properties.DisableOutline();
	}
}
