/*
 * Runs a quick-time encounter against an approaching enemy as a chain of phase objects: a normal
 * or zoomed pre-part, part 1, a break, part 2, and then a death, success or
 * success-then-next-encounter phase. Each phase is activated, initialised with the shared
 * configuration, given the current enemy and focus transform, and started with a callback, so
 * control moves from phase to phase only through those callbacks. The enemy being fought is at the
 * head of queuedEnemies, and enemies close behind it are queued and slowed on the enemy timeline.
 * Success thresholds are recomputed whenever the current enemy changes. Init must run first,
 * because it sets the static instance and the scene LUT that every phase uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DirectionalRaycasting;
using EventExtensions;
using LUTSystem;
using MIVEFEN.ProjectModificators;
using UnityEngine;

/// <summary>
/// QTE manager class. Handles every step in the QTE with their gui etc.
/// </summary>
public class QTEManager : MonoBehaviour, IReset, ITime
{
    /// <summary>
    /// Assigned in Init rather than on creation, so IsActive and other static users only work after
    /// Init has run.
    /// </summary>
    public static QTEManager instance;

    [SerializeField] public QTEConfiguration qteConfig = null;

    public QTEGui qteGUI;

    private LUTSystem.SceneLUT sceneLUT;

    public QTEBreakPartManager BreakPartManager;
    public QTEPrePartManager prePartManager;
    public QTEZoomedPrePartManager zoomedPrePartManager;
    public QTEPart1Manager part1Manager;
    public QTEBreakPartManager breakPartManager;
    public QTEPart2Manager part2Manager;
    public QTEDeathPart deathPart;
    public QTESuccessPart successPartManager;
    public QTESuccessPartNextQTE successPartNextQTEManager;
    public QTEPreparePart1Manager preparePart1Manager;
    private NavPointEnemyController currentQTEEnemy;
    private EnemySounds currentQTEEnemySound;
    private HitBoxType selectedTargetHitBox;
    private Transform targetFocusPoint;

    /// <summary>
    /// The head is the enemy whose encounter is running and later entries are waiting enemies. The
    /// head is removed only by the success phases or by clearing the whole queue.
    /// </summary>
    public Queue<NavPointEnemyController> queuedEnemies = new Queue<NavPointEnemyController>();

    /// <summary>
    /// Enemy-timeline scale used while an encounter runs. It also widens the window in
    /// FindEnemiesInRange.
    /// </summary>
    private float qteEnemySlow = 0.02f;
    /// <summary>
    /// Longest time-to-encounter, in seconds of enemy movement, for another enemy to be chained
    /// into the current encounter.
    /// </summary>
    private float timeToNextQTE = 0.5f;
    private QTEState state = QTEState.NotStarted;
    private bool applicationIsQuitting = false;

    /// <summary>
    /// Read through IsActive. It is true from PreStart until EndGameplay, ReInitialize or
    /// ResetToDefault clears it.
    /// </summary>
    private bool qteActive = false;
    private float timeScaleGlobal;

    private bool success;
    private bool canHitEnemy = false;
    private NavPointEnemyController nextQteEnemy;
    private float dinoPart1SuccsessAngleMod;
    private float dinoPart2SuccsessRadiusMod;
    private float part1SuccessAngleMod;
    /// <summary>
    /// Result of GetPart2SuccessRadius, recomputed per enemy and passed to the GUI when the part 2
    /// circle is shown or reset.
    /// </summary>
    public float part2SuccsessRadiusMod;

    /// <summary>
    /// Selects which phase manager receives QTEButtonTap and whether BulletHit stops the follow in
    /// the chained success phase.
    /// </summary>
    protected enum QTEState
    {
        NotStarted,
        PrePart,
        FirstPart,
        BreakPart,
        SecondPart,
        Ended,
        Success,
        SuccessStartNew
    }

    public static event Action onQTEStarted;
    public static event Action onQTEEnded;

    public float GetPart2Slow()
    {
        return qteConfig.breakPartSlow;
    }

    public HitBoxType GetSelectedHitBox()
    {
        return selectedTargetHitBox;
    }

    public NavPointEnemyController GetCurrentQTEEnemy()
    {
        return currentQTEEnemy;
    }

    /// <summary>
    /// Both getters read currentQTEEnemy and the per-enemy modifiers, so these must already be set,
    /// as SetCurrentEnemy does before calling this.
    /// </summary>
    public void UpdateModificators()
    {
        part1SuccessAngleMod = GetPart1SuccessAngle();
        part2SuccsessRadiusMod = GetPart2SuccessRadius();
    }

    /// <summary>
    /// The enemy must carry an EnemySounds component, because its sound is passed straight to
    /// SoundQTEManager.
    /// </summary>
    private void SetCurrentEnemy(NavPointEnemyController controller)
    {
        currentQTEEnemy = controller;
        currentQTEEnemySound = currentQTEEnemy.GetComponent<EnemySounds>();
        dinoPart1SuccsessAngleMod = controller.stats.qtePart1SuccsessAngleMod;
        dinoPart2SuccsessRadiusMod = controller.stats.qtePart2SuccsessRadiusMod;
        UpdateModificators();
        SoundQTEManager.Instance.Init(currentQTEEnemySound.Sound);
    }

    /// <summary>
    /// Returns one minus the effective part 1 angle. For example, base 0.5, mission mod 1, no
    /// streak, enemy mod 1, two earlier encounters with penalty 0.1 gives 0.5*1.1^2=0.605, and an
    /// organ mod of 1+0.2 gives 0.726, so the method returns 0.274. ShowQteGUI turns it back into
    /// 0.726.
    /// </summary>
    private float GetPart1SuccessAngle()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("QTEPart1Angle " + ModificatorsManager.Instance.GetFloat("QTEPart1Angle"));
        sb.AppendLine("QTEMissionAngleMod " + MissionInitializer.instance.thisMission.qtePart1SuccessAngleMod);
        sb.AppendLine("dinoPart1SuccsessAngleMod " + dinoPart1SuccsessAngleMod);
        sb.AppendLine("qteWinCnt " + GameStatusHolder.qteWinCnt + "/" + ModificatorsManager.Instance.GetInt("QTEWinsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart1AngleWinInRow"));
        sb.AppendLine("qteFailCnt " + GameStatusHolder.qteFailCnt + "/" + ModificatorsManager.Instance.GetInt("QTEFailsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart1AngleFailInRow"));
        sb.AppendLine("QTEPenalty " + ModificatorsManager.Instance.GetFloat("QTEPenalty") + " missionQTECount " + GameStatusHolder.missionQTEOccurence);

        // A required target uses the mission's kill-type bonus, and any other enemy uses the
        // no-requirement bonus. A kill type outside the listed cases leaves the modifier at 1.
        float organModifier = 1;
        if (MissionProgressController.instance.IsTargetEnemy(currentQTEEnemy.GetEnemyID()))
        {
            switch (MissionInitializer.instance.thisMission.killType)
            {
                case HitBoxType.Any:
                case HitBoxType.BodyShot:
                    organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
                    break;
                case HitBoxType.HeadShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModHead"); break;
                case HitBoxType.BrainShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModBrain"); break;
                case HitBoxType.HeartShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModHeart"); break;
                case HitBoxType.LungShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModLung"); break;
            }
        }
        else
        {
            organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
        }

        // Lowered only when this kill would be the mission's winning kill.
        float lastDinoModifier = 1;
        if (MissionProgressController.instance.IsWinKill(currentQTEEnemy))
        {
            lastDinoModifier -= ModificatorsManager.Instance.GetFloat("QteLastRequiredDinoMod");
        }

        float value = ModificatorsManager.Instance.GetFloat("QTEPart1Angle") * MissionInitializer.instance.thisMission.qtePart1SuccessAngleMod;

        // A win streak takes priority. The fail-streak factor applies only when the win threshold
        // is not reached.
        if (GameStatusHolder.qteWinCnt >= ModificatorsManager.Instance.GetInt("QTEWinsCount"))
        {
            value *= ModificatorsManager.Instance.GetFloat("QTEPart1AngleWinInRow");
        }
        else if (GameStatusHolder.qteFailCnt >= ModificatorsManager.Instance.GetInt("QTEFailsCount"))
        {
            value *= ModificatorsManager.Instance.GetFloat("QTEPart1AngleFailInRow");
        }

        sb.AppendLine("angle " + value * dinoPart1SuccsessAngleMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f));
        sb.AppendLine("OrganMod " + organModifier);
        sb.AppendLine("lastDinoMod " + lastDinoModifier);
        sb.AppendLine("Final VALUE:  " + (1 - organModifier * lastDinoModifier * value * dinoPart1SuccsessAngleMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f)));
      
        // The encounter penalty grows as (1+penalty)^occurrences here, while the part 2 radius
        // uses (1-penalty)^occurrences. With zero occurrences the factor is 1.
        return 1 - organModifier * lastDinoModifier * value * dinoPart1SuccsessAngleMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f + ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f);
    }
    
    /// <summary>
    /// Builds the part 2 radius from the same inputs as the part 1 angle but returns the product
    /// itself, not one minus it. For example, base 0.3, two earlier encounters, penalty 0.1 and
    /// organ mod 1.2 gives 0.3*0.81*1.2=0.2916.
    /// </summary>
    private float GetPart2SuccessRadius()
    {

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("QTEPart2SuccessRadius " + ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadius"));
        sb.AppendLine("MissionSuccsessRadiusMod " + MissionInitializer.instance.thisMission.qtePart2SuccsessRadiusMod);
        sb.AppendLine("dinoPart2SuccsessRadiusMod " + dinoPart2SuccsessRadiusMod);
        sb.AppendLine("qteWinCnt " + GameStatusHolder.qteWinCnt + "/" + ModificatorsManager.Instance.GetInt("QTEWinsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadiusWinInRow"));
        sb.AppendLine("qteFailCnt " + GameStatusHolder.qteFailCnt + "/" + ModificatorsManager.Instance.GetInt("QTEFailsCount") + "  " + ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadiusFailInRow"));
        sb.AppendLine("QTEPenalty " + ModificatorsManager.Instance.GetFloat("QTEPenalty") + " missionQTECount " + GameStatusHolder.missionQTEOccurence);

        float organModifier = 1;
        if (MissionProgressController.instance.IsTargetEnemy(currentQTEEnemy.GetEnemyID()))
        {
            switch (MissionInitializer.instance.thisMission.killType)
            {
                case HitBoxType.Any:
                case HitBoxType.BodyShot:
                    organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
                    break;
                case HitBoxType.HeadShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModHead"); break;
                case HitBoxType.BrainShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModBrain"); break;
                case HitBoxType.HeartShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModHeart"); break;
                case HitBoxType.LungShot: organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModLung"); break;
            }
        }
        else
        {
            organModifier += ModificatorsManager.Instance.GetFloat("QteOrganModNoReq");
        }

        float lastDinoModifier = 1;
        if (MissionProgressController.instance.IsWinKill(currentQTEEnemy))
        {
            lastDinoModifier -= ModificatorsManager.Instance.GetFloat("QteLastRequiredDinoMod");
        }

        float value = ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadius") * MissionInitializer.instance.thisMission.qtePart2SuccsessRadiusMod;

        if (GameStatusHolder.qteWinCnt >= ModificatorsManager.Instance.GetInt("QTEWinsCount"))
        {
            value *= ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadiusWinInRow");
        }
        else if (GameStatusHolder.qteFailCnt >= ModificatorsManager.Instance.GetInt("QTEFailsCount"))
        {
            value *= ModificatorsManager.Instance.GetFloat("QTEPart2SuccessRadiusFailInRow");
        }

        sb.AppendLine("radius " + value * dinoPart2SuccsessRadiusMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f - ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f));
        sb.AppendLine("OrganMod " + organModifier);
        sb.AppendLine("lastDinoMod " + lastDinoModifier);
        sb.AppendLine("Final VALUE:  " + organModifier * lastDinoModifier * value * dinoPart2SuccsessRadiusMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f - ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f));
        return organModifier * lastDinoModifier * value * dinoPart2SuccsessRadiusMod * (GameStatusHolder.missionQTEOccurence > 0 ? Mathf.Pow(1f - ModificatorsManager.Instance.GetFloat("QTEPenalty"), GameStatusHolder.missionQTEOccurence) : 1f);
    }
    
    #region QTE Events

    /// <summary>
    /// Entry point when an enemy reaches encounter range. An enemy already in the queue is ignored.
    /// A newly queued enemy that is not alone is parked in the QTEQueued state with its enemy
    /// timeline stopped. Only the first enemy, with a queue count of 1 after enqueueing, starts the
    /// encounter.
    /// </summary>
    public void PreStart(NavPointEnemyController controller)
    {
        if (TryQueueEnemy(controller))
        {
            if (queuedEnemies.Count > 1)
            {
                controller.ChangeEnemyState(NavPointEnemyController.EnemyState.QTEQueued);
                controller.SetTime(TimeManager.Timelines.Enemy, 0f);
                return;
            }
        }
        else
        {
            return;
        }

        SpawnController.instance.LockOutlines();

        // Must precede SetupEnemy and SelectOrgan, which both read currentQTEEnemy.
        SetCurrentEnemy(controller);

        currentQTEEnemy.ChangeEnemyState(NavPointEnemyController.EnemyState.QTEPart1);
        qteActive = true;
        SetupEnemy();

        onQTEStarted?.Invoke();

        selectedTargetHitBox = SelectOrgan(controller.properties);
        targetFocusPoint = controller.properties.GetHitBoxTransform(selectedTargetHitBox);

        // Slows every enemy to qteEnemySlow and freezes the part 1 timeline until the phases start
        // it.
        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, qteEnemySlow);
        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEPart1, 0f);
        // Runs after the global slow so a nearby enemy can get its own, different enemy-timeline
        // scale.
        FindEnemiesInRange(true);
        // Any zoom state, including zooming in or out, takes the zoomed pre-part.
        if (Weapon.instance.weaponState == Weapon.WeaponState.Zoomed || Weapon.instance.weaponState == Weapon.WeaponState.ZoomIn || Weapon.instance.weaponState == Weapon.WeaponState.ZoomOut)
        {
            StartPrePartZoomed();
        }
        else
        {
            StartPrePart();
        }

        SoundQTEManager.StartEvent.Fire();
    }

    /// <summary>
    /// Finds the nearest other unqueued hunter whose time-to-encounter is positive and below
    /// timeToNextQTE plus qteEnemySlow times one full encounter. It then queues that hunter and
    /// rescales its enemy timeline. For example, with phase times 1, 2, 1, 2 and 1, a full
    /// encounter lasts 6.7, giving a window of 0.5+0.02*6.7=0.634.
    /// </summary>
    private void FindEnemiesInRange(bool usePreTime)
    {
        var allNavPointEnemyControllers = SpawnController.instance.GetAllHunters();

        float distance = float.MaxValue;
        float singleQTETime = GetSingleQTETime(usePreTime);
        NavPointEnemyController toQTE = null;
        // check instantiated dinosaurs for QTE
        for (int i = 0; i < allNavPointEnemyControllers.Count; i++)
        {
            if (allNavPointEnemyControllers[i] == currentQTEEnemy)
            {
                continue;
            }
            
            var t = allNavPointEnemyControllers[i].TimeToQTE();
            if (!queuedEnemies.Contains(allNavPointEnemyControllers[i]) && t < timeToNextQTE + qteEnemySlow * singleQTETime && t > 0f &&
                t < distance)
            {
                distance = t;
                toQTE = allNavPointEnemyControllers[i];
            }
        }

        if (toQTE != null)
        {
            if (TryQueueEnemy(toQTE))
            {
                toQTE.ChangeEnemyState(NavPointEnemyController.EnemyState.QTEQueued);
            }

            // With t=0.3 and a 6.7 encounter, the enemy's timeline runs at 0.3/6.7≈0.045.
            toQTE.SetTime(TimeManager.Timelines.Enemy, distance / singleQTETime);
        }
    }

    /// <summary>
    /// Sum of the phase durations, minus 0.3. The pre-part is left out for chained encounters,
    /// which have none.
    /// </summary>
    private float GetSingleQTETime(bool usePreTime)
    {
        return (usePreTime ? qteConfig.prePartTime : 0) + qteConfig.part1Time + qteConfig.breakPartTime +
               qteConfig.part2Time + qteConfig.successNextQteTime - 0.3f;
    }

    public Transform GetTarget()
    {
        return targetFocusPoint;
    }

    private bool TryQueueEnemy(NavPointEnemyController controller)
    {
        if (!queuedEnemies.Contains(controller))
        {
            queuedEnemies.Enqueue(controller);
            return true;
        }

        return false;
    }

    private NavPointEnemyController DequeueEnemy()
    {
        return queuedEnemies.Dequeue();
    }

    /// <summary>
    /// Returns the queue head when the queue is not empty. Otherwise it enqueues and returns the
    /// enemy most recently recorded by MoveToNextQTE, so that method must have run first.
    /// </summary>
    private NavPointEnemyController GetNextEnemy()
    {
        if (queuedEnemies.Count > 0)
        {
            return queuedEnemies.Peek();
        }

        queuedEnemies.Enqueue(nextQteEnemy);
        return nextQteEnemy;
    }

    public void ShowQteGUI()
    {
        prePartManager.PrepareAimMarker();
        // Converts the stored value back into the effective part 1 angle.
        qteGUI.ShowQteGUI(1f - part1SuccessAngleMod);
    }

    /// <summary>
    /// Restarts part 1 on the current enemy. It resets the configuration and the aim marker and
    /// moves the enemy back to 0.9 of its encounter distance.
    /// </summary>
    public void RestartPart1()
    {
        prePartManager.SetEndValues();
        qteConfig.Reset();
        prePartManager.PrepareAimMarker();
        currentQTEEnemy.ResetMoveToPlayer(0.9f * currentQTEEnemy.qteDistance, 0.02f);
        EnableTap();
        StartPart1();
    }

    /// <summary>
    /// Restarts part 2 with the caller's distance and time. The progress bar is shrunk by the
    /// configured break end size, just as after a normal break.
    /// </summary>
    public void RestartPart2(float time, float distance)
    {
        part1Manager.SetEndValues();
        qteConfig.Reset();
        qteGUI.StopAllCoroutines();
        qteGUI.ResetResetPart2GUI();
        qteGUI.ResetPart2SuccessZone(part2SuccsessRadiusMod);
        qteGUI.SetProgressBarSize(qteGUI.GetProgressBarSize() * qteConfig.breakPartProgressBarEndSize);
        currentQTEEnemy.ResetMoveToPlayer(distance, time);

        StartPart2();
    }

    public void EnableTap()
    {
        prePartManager.StartAimAnim();
    }

    public void ShowTapButtonGUI()
    {
        EnableTap();
        qteGUI.ShowTapButtonGUI();
        // Advances the tutorial only from its info-popup step, so repeated calls do nothing
        // further.
        if (TutorialManager.qteStep == QTETutStep.ShowInfoPopup)
        {
            TutorialManager.ChangeQTEStep(QTETutStep.TapPhase);
        }
    }

    private void StartPrePart()
    {
        state = QTEState.PrePart;
        FPSController.instance.ForceQteRotation();

        Weapon.instance.ForceIdle();

        prePartManager.gameObject.SetActive(true);
        prePartManager.Init(qteConfig);
        prePartManager.Setup(part1SuccessAngleMod, currentQTEEnemy.stats.qtePart2DropSpeedMod);
        prePartManager.SetEnemyControler(currentQTEEnemy);
        prePartManager.SetTarget(targetFocusPoint);
        prePartManager.StartPart(StartPart1);
    }

    private void StartPrePartZoomed()
    {
        state = QTEState.PrePart;
        FPSController.instance.ForceQteRotation();

        // Unlike the normal pre-part, the weapon is reset for the encounter rather than forced
        // idle. The normal pre-part manager is still initialised but not activated, since
        // ShowQteGUI, EnableTap and RestartPart1 call into it whichever pre-part ran.
        Weapon.instance.ResetForQTE();

        prePartManager.Init(qteConfig);

        zoomedPrePartManager.gameObject.SetActive(true);
        zoomedPrePartManager.Init(qteConfig);
        zoomedPrePartManager.Setup(part1SuccessAngleMod, currentQTEEnemy.stats.qtePart2DropSpeedMod);
        zoomedPrePartManager.SetEnemyControler(currentQTEEnemy);
        zoomedPrePartManager.SetTarget(targetFocusPoint);
        zoomedPrePartManager.StartPart(StartPart1);
    }

    /// <summary>
    /// Public so it can be reached both as the pre-part callback and from RestartPart1.
    /// </summary>
    public void StartPart1()
    {
        state = QTEState.FirstPart;
        prePartManager.gameObject.SetActive(false);
        part1Manager.gameObject.SetActive(true);
        part1Manager.Init(qteConfig);
        part1Manager.SetEnemyControler(currentQTEEnemy);
        part1Manager.SetTarget(targetFocusPoint);
        part1Manager.StartPart(StartBreak);
    }

    /// <summary>
    /// Callback at the end of part 1. A completed part leads into the break and then part 2. An
    /// incomplete part ends the encounter with a part 1 death.
    /// </summary>
    private void StartBreak()
    {
        if (part1Manager.IsCompleted())
        {
            SoundQTEManager.StartEventEnd.Fire();
            SoundQTEManager.StartPart2Event.Fire();
            if (TutorialManager.IsQTETutActive())
            {
                TutorialManager.ChangeQTEStep(QTETutStep.SingleTapPhase);
            }

            state = QTEState.BreakPart;
            part1Manager.gameObject.SetActive(false);
            qteGUI.ShowPart2Circle(part2SuccsessRadiusMod);
            qteGUI.HideTapButtonGUI();
            qteGUI.ShowShootButtonGUI();
            breakPartManager.gameObject.SetActive(true);
            breakPartManager.Init(qteConfig);
            breakPartManager.SetEnemyControler(currentQTEEnemy);
            breakPartManager.SetTarget(targetFocusPoint);
            breakPartManager.StartPart(StartPart2);
        }
        else
        {
            state = QTEState.Ended;
            part1Manager.gameObject.SetActive(false);
            PrepareQTEDeath(QTEDeathPart.EndType.Part1Fail);
        }
    }

    /// <summary>
    /// Shared by every losing path. When the death phase finishes, EndGameplay runs.
    /// </summary>
    private void PrepareQTEDeath(QTEDeathPart.EndType deathType)
    {
        deathPart.gameObject.SetActive(true);
        deathPart.Init(qteConfig);
        deathPart.SetEnemyControler(currentQTEEnemy);
        deathPart.SetTarget(targetFocusPoint);
        deathPart.SetEndType(deathType);
        deathPart.StartPart(EndGameplay);
        SoundQTEManager.StartEventEnd.Fire();
        SoundQTEManager.StartDeathQTEEvent.Fire();
    }

    /// <summary>
    /// Ends the run as a predator kill and sets the fail counter to -1. Back navigation is disabled
    /// only if the post-game transition was accepted. Both slowed timelines are restarted so the
    /// game can continue.
    /// </summary>
    private void EndGameplay()
    {
        GameStatusHolder.loseReason = GameStatusHolder.LoseReason.KilledByPredator;
        GameStatusHolder.qteFailCnt = -1;
        qteActive = false;
        if (GameController.instance.TryGoToPostGame(false, 0f))
        {
            GameController.instance.backActionEnabled = false;
        }

        PersistentSingleton<TimeManager>.Instance.StartTime(TimeManager.Timelines.QTEPart1);
        PersistentSingleton<TimeManager>.Instance.StartTime(TimeManager.Timelines.Enemy);
    }

    private void StartPart2()
    {
        // Cleared here so a shot fired during part 2 cannot deal damage. Only EndPart2 enables
        // damage.
        canHitEnemy = false;
        state = QTEState.SecondPart;
        breakPartManager.gameObject.SetActive(false);
        part2Manager.gameObject.SetActive(true);
        part2Manager.Init(qteConfig);
        part2Manager.SetEnemyControler(currentQTEEnemy);
        part2Manager.SetTarget(targetFocusPoint);
        part2Manager.StartPart(EndPart2);
    }

    /// <summary>
    /// Callback at the end of part 2. Only a shot inside the area can win, and only if its damage
    /// would kill the enemy. Too early or too late leads straight to the matching death. During the
    /// tutorial's single-tap step, Win or Lose is deferred until the tutorial popup is closed.
    /// </summary>
    private void EndPart2()
    {
        part2Manager.gameObject.SetActive(false);
        state = QTEState.Ended;
        var t = part2Manager.IsCompleted();
        switch (t)
        {
            case QTEPart2Manager.PartState.InShotArea:
                // Lets the next BulletHit apply damage once.
                canHitEnemy = true;
                if (CanInflictEnoughDamage())
                {
                    if (TutorialManager.qteStep == QTETutStep.SingleTapPhase)
                    {
                        PopupHelper.SetOnClose(Win, false);
                        TutorialManager.ChangeQTEStep(QTETutStep.QTEWellDone);
                    }
                    else
                    {
                        Win();
                    }
                }
                else
                {
                    if (TutorialManager.qteStep == QTETutStep.SingleTapPhase)
                    {
                        PopupHelper.SetOnClose(Lose, false);
                        TutorialManager.ChangeQTEStep(QTETutStep.QTENotEnoughDamage);
                    }
                    else
                    {
                        Lose();
                    }
                }

                break;
            case QTEPart2Manager.PartState.ShotTooQuickly:
                PrepareQTEDeath(QTEDeathPart.EndType.ShotToQuickly);
                break;
            case QTEPart2Manager.PartState.ShotToLate:
                PrepareQTEDeath(QTEDeathPart.EndType.ShotToLate);
                break;
        }

        SoundQTEManager.StartPart2EventEnd.Fire();
    }

    private void Lose()
    {
        PrepareQTEDeath(QTEDeathPart.EndType.NotEnoughDamage);
    }

    /// <summary>
    /// The occurrence count rises before the next thresholds are computed, so a chained encounter
    /// already carries this one's penalty. A chain is chosen only when another enemy is available
    /// and this kill will not complete the level.
    /// </summary>
    private void Win()
    {
        GameStatusHolder.missionQTEOccurence++;
        if (MoveToNextQTE() && !MissionProgressController.instance.WillCompleteLevel(currentQTEEnemy.stats.id, selectedTargetHitBox))
            SuccessPartStartNextQTE();
        else
            SuccessPart();
    }

    private bool CanInflictEnoughDamage()
    {
        // For example, hp 100 and a hit of 120 gives -20, which counts as enough. Exactly 0 also
        // counts.
        return currentQTEEnemy.stats.hp - HitBoxes.CalculateDamage(currentQTEEnemy, selectedTargetHitBox) <= 0f;
    }

    /// <summary>
    /// Returns from an encounter to normal play. It restores the camera, resets per-encounter
    /// fields, empties the queue and unlocks outlines before firing onQTEEnded and checking mission
    /// progress.
    /// </summary>
    public void RestoreIngame()
    {
        CameraHolder.RestoreGameCamera();
        ReInitialize();
        queuedEnemies.Clear();

        SpawnController.instance.UnlockOutlines();
        onQTEEnded?.Invoke();
        GameController.instance.CheckMissionProgress();
    }

    /// <summary>
    /// Returns true at once when a waiting enemy is already queued. Otherwise it searches unqueued
    /// hunters with a time-to-encounter strictly between 0 and timeToNextQTE. Unlike
    /// FindEnemiesInRange, the window has no slow term. The nearest match is stored in nextQteEnemy
    /// for GetNextEnemy, but it is not queued here.
    /// </summary>
    private bool MoveToNextQTE()
    {
        if (queuedEnemies.Count >= 2)
        {
            return true;
        }

        var allNavPointEnemyControllers = SpawnController.instance.GetAllHunters();

        float distance = float.MaxValue;
        // check instantiated dinosaurs for QTE
        for (int i = 0; i < allNavPointEnemyControllers.Count; i++)
        {
            if (allNavPointEnemyControllers[i] == currentQTEEnemy)
            {
                continue;
            }
            
            var t = allNavPointEnemyControllers[i].TimeToQTE();
            if (!queuedEnemies.Contains(allNavPointEnemyControllers[i]) && t < timeToNextQTE
                && t > 0f && t < distance)
            {
                distance = t;
                nextQteEnemy = allNavPointEnemyControllers[i];
            }
        }

        return distance < float.MaxValue;
    }

    /// <summary>
    /// Removes the finished enemy from the queue head and plays the final success phase. EndQTE
    /// runs when it ends.
    /// </summary>
    private void SuccessPart()
    {
        DequeueEnemy();
        state = QTEState.Success;
        part2Manager.gameObject.SetActive(false);
        successPartManager.gameObject.SetActive(true);
        successPartManager.Init(qteConfig);
        successPartManager.SetEnemyControler(currentQTEEnemy);
        successPartManager.SetTarget(targetFocusPoint);
        successPartManager.StartPart(EndQTE);
    }

    /// <summary>
    /// Removes the finished enemy first, so GetNextEnemy sees the waiting enemy at the head, or
    /// enqueues nextQteEnemy if none is waiting. The finished enemy stays current for the success
    /// phase, and the next one is handed over separately.
    /// </summary>
    private void SuccessPartStartNextQTE()
    {
        var tmp = DequeueEnemy();
        successPartNextQTEManager.gameObject.SetActive(true);
        successPartNextQTEManager.Init(qteConfig);
        successPartNextQTEManager.SetNextEnemyControler(GetNextEnemy());
        SetCurrentEnemy(tmp);
        state = QTEState.SuccessStartNew;
        part2Manager.gameObject.SetActive(false);
        successPartNextQTEManager.SetEnemyControler(currentQTEEnemy);
        successPartNextQTEManager.SetTarget(targetFocusPoint);
        successPartNextQTEManager.StartPart(StartNextQTE);
    }

    /// <summary>
    /// Switches to the enemy handed over by the chained success phase and rebuilds its hitbox
    /// target, thresholds and part 1 preparation. Unlike PreStart, it does not fire onQTEStarted or
    /// rescale the enemy timeline, because the encounter stays active throughout.
    /// </summary>
    private void StartNextQTE()
    {
        SetCurrentEnemy(successPartNextQTEManager.GetNextEnemy());
        SetupEnemy();

        currentQTEEnemy.ChangeEnemyState(NavPointEnemyController.EnemyState.QTEPart1);

        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEPart1, 0f);
        selectedTargetHitBox = SelectOrgan(currentQTEEnemy.properties);
        targetFocusPoint = currentQTEEnemy.properties.GetHitBoxTransform(selectedTargetHitBox);

        successPartNextQTEManager.gameObject.SetActive(false);
        preparePart1Manager.gameObject.SetActive(true);
        preparePart1Manager.Init(qteConfig);
        preparePart1Manager.Setup(part1SuccessAngleMod, currentQTEEnemy.stats.qtePart2DropSpeedMod);
        preparePart1Manager.SetEnemyControler(currentQTEEnemy);
        preparePart1Manager.SetTarget(targetFocusPoint);
        preparePart1Manager.StartPart(StartNewPart1);
    }

    private void StartNewPart1()
    {
        // No pre-part runs in a chained encounter, so the search window leaves out its time.
        FindEnemiesInRange(false);
        successPartManager.gameObject.SetActive(false);
        state = QTEState.FirstPart;
        preparePart1Manager.gameObject.SetActive(false);
        part1Manager.gameObject.SetActive(true);
        part1Manager.Init(qteConfig);
        part1Manager.SetEnemyControler(currentQTEEnemy);
        part1Manager.SetTarget(targetFocusPoint);
        part1Manager.StartPart(StartBreak);
    }

    /// <summary>
    /// Only hides the phase and the HP bar instantly. The queue and camera are handled by
    /// RestoreIngame.
    /// </summary>
    private void EndQTE()
    {
        successPartManager.gameObject.SetActive(false);
        qteGUI.hpBarHolder.HideInstant();
    }

    #endregion

    /// <summary>
    /// Damage is applied at most once per successful part 2, because the flag is cleared before the
    /// ray is cast from the barrel end toward the focus point. The hit sound, weapon shot and shot
    /// sound play on every call.
    /// </summary>
    public void BulletHit()
    {
        if (canHitEnemy)
        {
            canHitEnemy = false;
            var startPos = Weapon.instance.GetBarrelEnd();
            var targetPos = targetFocusPoint.position;
            var point = (targetPos - startPos).normalized;
            DRCRay ray = new DRCRay(startPos, point);
            BulletHelper.DetectSkinHitPoint(ray, selectedTargetHitBox);
            qteGUI.UpdateHP(currentQTEEnemy.GetPrecentHP());
        }

        currentQTEEnemySound.PlayHitSound();
        Weapon.instance.QTEShoot();
        SoundQTEManager.Instance.PlayShoot();
        // In the chained success phase, a shot stops that phase's follow behaviour.
        if (state == QTEState.SuccessStartNew)
        {
            successPartNextQTEManager.DisableFollow();
        }
    }

    /// <summary>
    /// Taps in any other state, including the pre-part and break, are ignored.
    /// </summary>
    public void QTEButtonTap()
    {
        switch (state)
        {
            case QTEState.FirstPart:
                part1Manager.ButtonTap();
                break;
            case QTEState.SecondPart:
                part2Manager.ButtonTap();
                break;
        }
    }

    private void SetupEnemy()
    {
        currentQTEEnemy.PrepareForQTE();
        qteGUI.EnableHPBar(currentQTEEnemy.GetPrecentHP());
    }

    /// <summary>
    /// An enemy whose stats id is 1 always gets the brain hitbox. For Any or BodyShot, one organ
    /// hitbox is picked at random, with an exclusive upper bound. A specific organ kill type is
    /// used as is, and any other kill type falls back to the heart.
    /// </summary>
    private HitBoxType SelectOrgan(EnemyProperties properties)
    {
        if (currentQTEEnemy.stats.id == 1)
        {
            return HitBoxType.BrainShot;
        }

        switch (MissionInitializer.instance.thisMission.killType)
        {
            case HitBoxType.Any:
            case HitBoxType.BodyShot:
                var t = UnityEngine.Random.Range(0, properties.organs.Length);
                return properties.organHitboxes[t].hitboxType;
            case HitBoxType.HeadShot:
            case HitBoxType.BrainShot:
            case HitBoxType.HeartShot:
            case HitBoxType.LungShot:
                return MissionInitializer.instance.thisMission.killType;
            default:
                return HitBoxType.HeartShot;
        }
    }

    #region IReset Interface

    /// <summary>
    /// Hands the scene LUT to the phase managers that hold one, registers this object as the static
    /// instance and resets the state.
    /// </summary>
    public void Init(SceneLUT lut)
    {
        sceneLUT = lut;
        prePartManager.sceneLut = sceneLUT;
        zoomedPrePartManager.sceneLut = sceneLUT;
        breakPartManager.sceneLut = sceneLUT;
        deathPart.sceneLut = sceneLUT;
        successPartManager.sceneLut = sceneLUT;
        successPartNextQTEManager.sceneLut = sceneLUT;
        QTEManager.instance = this;
        state = QTEState.NotStarted;
    }

    /// <summary>
    /// Clears per-encounter data while keeping the state value, the queue and the LUT.
    /// ResetToDefault is the full reset.
    /// </summary>
    private void ReInitialize()
    {
        Weapon.instance.ResetWeaponState();
        currentQTEEnemy = null;
        qteActive = false;
        targetFocusPoint = null;
        CameraHolder.ResetGameCamera();
        FPSController.instance.DisableQteRotation();
        deathPart.gameObject.SetActive(false);
    }

    /// <summary>
    /// Full reset through IReset. It also empties the queue, resets the LUT and death camera, and
    /// reactivates the weapon if one exists.
    /// </summary>
    public void ResetToDefault()
    {
        state = QTEState.NotStarted;
        queuedEnemies.Clear();
        currentQTEEnemy = null;
        qteActive = false;
        targetFocusPoint = null;
        CameraHolder.ResetGameCamera();
        FPSController.instance.DisableQteRotation();
        sceneLUT.ResetToDefault();
        CameraHolder.HideDeathCam();
        if (Weapon.instance != null)
        {
            Weapon.instance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The ITime callbacks only record the Global timeline scale, and StopTime stores 0.
    /// </summary>
    public void SetTime(TimeManager.Timelines from, float time)
    {
        timeScaleGlobal = time;
    }

    public void StartTime(TimeManager.Timelines from, float time)
    {
        timeScaleGlobal = time;
    }

    public void StopTime(TimeManager.Timelines from)
    {
        timeScaleGlobal = 0f;
    }

    void OnEnable()
    {
        ResetHandler.Register(this);
        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, true);
    }

    /// <summary>
    /// During application quit, unregistering is skipped, so no call reaches ResetHandler or the
    /// TimeManager singleton while objects are being destroyed.
    /// </summary>
    void OnDisable()
    {
        if (applicationIsQuitting)
        {
            return;
        }

        ResetHandler.Unregister(this);
        PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
    }

    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }

    #endregion

    /// <summary>
    /// Throws a NullReferenceException if Init has not yet set the static instance.
    /// </summary>
    internal static bool IsActive()
    {
        return instance.qteActive;
    }
}
