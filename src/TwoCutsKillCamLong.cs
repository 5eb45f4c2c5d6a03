/*
 * A two-cut kill cam. StartKillCam attaches the camera to the bullet and plays the first shot, and
 * MoveBullet flies the bullet along firstPartCurve until it is within a speed-scaled hit distance.
 * ShowDinoCamera then takes one of two paths. If the enemy is too close, it applies the hit at
 * once and hands off to a first-person ending. Otherwise it places the camera Init created beside
 * the enemy, slows the Enemy timeline, and kills the enemy a moment later.
 */
using System.Collections;
using UnityEngine;

public class TwoCutsKillCamLong : BaseKillCamSequence
{
    public float maxSpeed;

    public TwoCutsLongConfig config;

    private bool moveBullet;

    private BulletSpeedType speedType;

    public Transform camHolder;

    public AmplifyColorEffect amplify;

    public Animation killCamAnimation;

    private GameObject dinoCameraGO;
    private DinoCameraLook dinoCameraLook;

    
    private enum BulletSpeedType
    {
        Start,
        Fly,
        End,
        SlowDown,
    }
    
    private void Awake()
    {
        // The grading uses the LUT from the scene's QTE settings.
        amplify.LutTexture = MissionInitializer.instance.sceneLUT.qteLutSettings.lutTex;
    }

    public override void StartKillCam(KillCamManager manager, Transform bulletTarget, Animator enemyAnimator, GunPreview fakeGun, BulletType bulletType)
    {
        base.StartKillCam(manager, bulletTarget, enemyAnimator, fakeGun, bulletType);
        // The camera holder now rides with the bullet.
        camHolder.parent = bullet.transform;
        killCamAnimation.Play();
        // Snaps the view onto the model at once instead of turning toward it.
        lookAtTarget.SetTarget(modelHolder.transform);
        lookAtTarget.InstantLookAt();
        killCamCamera.enabled = true;
    }

    [System.Serializable]
    public struct TwoCutsLongConfig
    {
        public CurveAnim firstPartCurve;
        public CurveAnim slowDownCurve;

        /// <summary>
        /// Crossing this distance ends the Start phase even while the curve is still running.
        /// </summary>
        public float slowDownDistance;

        /// <summary>
        /// Scaled by speed in the Fly phase before it is compared with the distance.
        /// </summary>
        public float hitDistance;

        [Header("Part2")] 
        public GameObject part2Camera;
        public float part2raycastDistance;
        public float part2CamAngle;

    }

    public sealed override void Init()
    {
        base.Init();

        dinoCameraGO = Instantiate(config.part2Camera);
        dinoCameraLook = dinoCameraGO.GetComponent<DinoCameraLook>();
        // Created once and kept inactive until ShowTppEnd places and shows it.
        dinoCameraGO.SetActive(false);

    }

    public override IEnumerator MoveBullet()
    {
        float currentSpeed = 0f;
        float distanceTarget = (transform.position - bulletTarget.position).magnitude;
        float step = 0f;
        speedType = BulletSpeedType.Start;
        moveBullet = true;
        Vector3 direction = (bulletTarget.position - bullet.transform.position).normalized;
        while (moveBullet)
        {
            switch (speedType)
            {
                case BulletSpeedType.Start:
                    // Leaves Start when Tick returns false or the bullet is within
                    // slowDownDistance.
                    if (!config.firstPartCurve.Tick(Time.deltaTime, ref currentSpeed) ||
                        distanceTarget < config.slowDownDistance)
                    {
                        speedType = BulletSpeedType.Fly;
                    }
                    break;
                case BulletSpeedType.Fly:
                    config.firstPartCurve.Tick(Time.deltaTime, ref currentSpeed);
                    // Scales the hit distance by speed over 147, clamped to 0.4..1. For example,
                    // with a hitDistance of 5, a speed of 73.5 gives 2.5 and a speed of 20 gives
                    // 2.
                    if (distanceTarget < config.hitDistance * Mathf.Clamp(currentSpeed / 147f, 0.4f, 1f) )
                    {
                        moveBullet = false;
                        Log("[C distanceTarget " + distanceTarget + "  " + step);
                        // The Enemy timeline returns to normal speed before the ending cut.
                        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, 1f);
                        ShowDinoCamera();
                    }
                    break;
            }

            // The step is currentSpeed times maxSpeed times deltaTime.
            step = currentSpeed * maxSpeed * Time.deltaTime;
            
            direction = (bulletTarget.position - bullet.transform.position).normalized;
            Vector3 moveVector = direction * step;
            // Clamps the move so the bullet lands on the target. For example, 0.3 units left with
            // a step of 0.5 moves only 0.3.
            if (distanceTarget < moveVector.magnitude)
            {
                bullet.transform.position += direction * distanceTarget;
                Log("[A] distanceTarget " + distanceTarget + "  " + step);
            }
            else
            {
                bullet.transform.position += direction * step;
                Log("[B] distanceTarget " + distanceTarget + "  " + step + "  " + currentSpeed);
            }

            distanceTarget = (bullet.transform.position - bulletTarget.position).magnitude;

            yield return null;
        }
    }

    private void Log(string message)
    {

    }
    private void ShowDinoCamera()
    {
        var enemScr = BulletHelper.bestHit.drcmObject.enemyController;
        
        // The static tppKillCam flag records which ending ran.
        if (manager.IsEnemyTooClose(enemScr))
        {
            // Close-range path: the hit, the death state and the QTEDeath timeline are all applied
            // at once. The manager then shows the first-person end and this sequence is destroyed.
            KillCamManager.tppKillCam = false;
            enemScr.ResetTrigger("AttackAnimationOn");
            HitBoxes.Hit(BulletHelper.bestHit, enemScr, true,false, BulletHelper.firstHit);
            enemScr.ChangeEnemyState(NavPointEnemyController.EnemyState.Death);
            PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEDeath,1f);
            manager.ShowFppEnd();
            Destroy(gameObject);
            return;
        }
        else
        {
            KillCamManager.tppKillCam = true;
            ShowTppEnd();
        }
    }

    private void ShowTppEnd()
    {
        var target = new GameObject();
        target.transform.parent = bulletTarget;


        var enemScr = BulletHelper.bestHit.drcmObject.enemyController;
        // Scales the hit point's offset from dinoCenter by killCamScaleMultiplier to get the look
        // target.
        target.transform.position = enemScr.dinoCenter.position + (bulletTarget.position -  enemScr.dinoCenter.position) * enemScr.killCamScaleMultiplier;
        
        dinoCameraGO.SetActive(true);
        dinoCameraGO.transform.parent = enemyAnimator.transform;
        // Keeps the target's horizontal position at the enemy animator's height.
        dinoCameraGO.transform.position = new Vector3(target.transform.position.x, enemyAnimator.transform.position.y, target.transform.position.z);

        enemScr.ChangeEnemyState(NavPointEnemyController.EnemyState.Death);
        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.QTEDeath,1f);


        dinoCameraLook.SetLookTarget(target.transform);

        dinoCameraGO.transform.LookAt(PlayerMoveController.instance.transform.position,Vector3.up);


        var angleRad = config.part2CamAngle * Mathf.Deg2Rad;
        var dir = (dinoCameraGO.transform.forward * Mathf.Cos(angleRad) + dinoCameraGO.transform.right * Mathf.Sin(angleRad)).normalized;
        
        
        if (!Physics.Raycast(new Ray(dinoCameraGO.transform.position, dir), config.part2raycastDistance, 1))
        {
            dinoCameraGO.transform.rotation = Quaternion.LookRotation(dir);
            dinoCameraLook.clockwiseDirection = true;
        }
        else
        {
            dir = (dinoCameraGO.transform.forward * Mathf.Cos(-angleRad) + dinoCameraGO.transform.right * Mathf.Sin(-angleRad)).normalized;
            dinoCameraGO.transform.rotation = Quaternion.LookRotation(dir);
            dinoCameraLook.clockwiseDirection = false;
        }

        // Enemy time runs at 0.4 during the third-person cut.
        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, 0.4f);
        // The hit is delayed by 0.01 s through Invoke, after the camera is placed.
        Invoke(nameof(KillDino),0.01f);
    }

    private void KillDino()
    {
        HitBoxes.Hit(BulletHelper.bestHit, BulletHelper.bestHit.drcmObject.enemyController, true,false, BulletHelper.firstHit);
        // The second camera was reparented to the enemy, so it is not destroyed along with this
        // sequence.
        Destroy(gameObject);

    }
}
