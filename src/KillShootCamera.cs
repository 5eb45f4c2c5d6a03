/*
 * Plays a sniper kill-cam. StartAnimation stores the target, enemy animator and preview gun,
 * activates the object and triggers the animator. ShowBullet, SwitchToBulletCamera, GuiCamOff and
 * ShowDinoCam rely on those stored values, so StartAnimation must run first. MoveBullet flies the
 * bullet toward the target at a speed ramped by a curve. ShowDinoCam places a camera beside the
 * enemy, turned to one side, or to the other side if something blocks the first.
 */
using System.Collections;
using UnityEngine;

public class KillShootCamera : MonoBehaviour
{
    public GameObject cameraGui;
    public GameObject bullet;
    public GameObject bulletCamera;
    public GameObject particleSystem;
    public GameObject muzzle;
    public Animator animator;
    
    public Animator dino50anim;
    public Animator dino100anim;
    
    public AnimationCurve bulletStartCurve;
    
    public  AnimationCurve bulletEndCurve;
    public  float periodStartCurve;
    public  float distanceEndCurve;
    public float distanceEndAnim;    
    public float maxSpeed;

    public GameObject dinoCam;
    private GunPreview gunFake;

    
    public float bulletRotateSpeed = 0.2f;
    
    public float distDinoCam = 20f;

    public float raycastDistance = 8f;
    public float angle = 45f;
    
    /// <summary>
    /// The phase that MoveBullet's switch uses to choose how to set the bullet's speed.
    /// </summary>
    public enum BulletSpeedType
    {
        Start,
        AfterStart,
        End,
        AfterEnd,
    }

    public BulletSpeedType speedType;
    
    public void StartAnimation(Transform bulletTarget, Animator enemyAnimator, GunPreview fake)
    {
        this.enemyAnimator = enemyAnimator;
        
        gunFake = fake;
        gameObject.SetActive(true);

        animator.SetTrigger("SniperCamStart");
        this.bulletTarget = bulletTarget;
    }

    public Transform bulletTarget;

    private bool moveBullet;

    public Transform bulletModel;
    public void ShowBullet()
    {
        // Parenting the bullet to the barrel end with a zero local position puts it at the muzzle.
        // It is then pulled back 0.1 units along the line away from the target.
        bullet.transform.parent = gunFake.barrelEnd;
        bullet.transform.localPosition = Vector3.zero;
        
        var distance = bullet.transform.position - bulletTarget.position;
        Vector3 startPos = bullet.transform.position;
        startPos -= distance.normalized * 0.1f;
        bullet.transform.position = startPos;
        

        // Reparenting to this object keeps the bullet from following the gun afterwards.
        bullet.transform.parent = transform;

        
        bullet.SetActive(true);
        StartCoroutine(MoveBullet());
    }

    public void ShowMuzzle()
    {
    }

    public void SwitchToBulletCamera()
    {
        bulletCamera.SetActive(true);
        animator.SetTrigger("BulletCamStart");
    }

    public void GuiCamOff()
    {
        GUIController.instance.gameObject.SetActive(false);
    }

    public float time;
    private IEnumerator MoveBullet()
    {
        float currentSpeed = 0f;
        // The first distance is measured from this object; after the first move it is measured
        // from the bullet.
        var distanceTarget = (transform.position -bulletTarget.position).magnitude;
        var step = 0f;
        moveBullet = true;
        
        speedType = BulletSpeedType.Start;
        Vector3 direction = (bulletTarget.position - bullet.transform.position).normalized;
        while (moveBullet)
        {
            switch (speedType)
            {
                case BulletSpeedType.Start:
                    // time climbs to periodStartCurve and is capped there, so the curve is sampled
                    // over 0..1. For example, with a period of 0.5, after 0.25 s the speed is the
                    // curve's value at 0.5 times maxSpeed.
                    if (time < periodStartCurve)
                    {
                        time += Time.deltaTime;
                        if (time > periodStartCurve)
                        {
                            time =  periodStartCurve;
                        }
                        
                        currentSpeed = bulletStartCurve.Evaluate(time / periodStartCurve) * maxSpeed;
                    }
                    else
                        speedType = BulletSpeedType.AfterStart;
                    break;
                case BulletSpeedType.AfterStart:
                    // After the ramp the speed stays where it ended. The loop stops once the
                    // bullet is closer than distanceEndCurve.
                    if (distanceTarget < distanceEndCurve)
                    {
                        moveBullet = false;
                        speedType = BulletSpeedType.AfterEnd;
                    }

                    break;
                case BulletSpeedType.End:
                    if (distanceTarget > step)
                    { 
                        // The ratio runs from 0 at distanceEndCurve up to 1 at the target. For
                        // example, with an end distance of 10 and a current distance of 4, the
                        // curve is sampled at 0.6.
                        currentSpeed = bulletEndCurve.Evaluate((distanceEndCurve - distanceTarget) / distanceEndCurve) * maxSpeed;
                    }
                    else
                    {
                        moveBullet = false;
                        speedType = BulletSpeedType.AfterEnd;
                        animator.SetTrigger("BulletCamAfterKill");
                    }
                    break;
            }
            
            

            // Once stopped, the bullet does not move on that last frame, and the loop exits at the
            // next check.
            if (speedType != BulletSpeedType.AfterEnd)
            {
                step = currentSpeed * Time.deltaTime;


                bullet.transform.position += direction * step;

                // The bullet is re-aimed every frame, so it follows a target that moves.
                direction = (bulletTarget.position - bullet.transform.position).normalized;

                distanceTarget =  (bullet.transform.position - bulletTarget.position).magnitude;
            }

            yield return null;
        }
    }

    
    private GameObject dinoCameraGO;

    private Animator enemyAnimator;

    private bool dinoCameraShowed;

    
    private Vector3 dir, endPos;
    public void ShowDinoCam()
    {    
        // A helper object parented to the hit point, used as the camera's look target.
        var target = new GameObject();
        target.transform.parent = bulletTarget;


        var enemScr = BulletHelper.bestHit.drcmObject.enemyController;
        // Scales the hit point's offset from dinoCenter. For example, a multiplier of 2 puts the
        // target twice as far from the center as the hit.
        target.transform.position = enemScr.dinoCenter.position + (bulletTarget.position -  enemScr.dinoCenter.position) * enemScr.killCamScaleMultiplier;
        
        dinoCameraGO = Instantiate(dinoCam);
        dinoCameraGO.transform.parent = enemyAnimator.transform;
        // The camera sits at the target's horizontal position but at the height of the enemy
        // animator.
        dinoCameraGO.transform.position = new Vector3(target.transform.position.x, enemyAnimator.transform.position.y, target.transform.position.z);
       

        var drl = dinoCameraGO.GetComponent<DinoCameraLook>();
        drl.SetLookTarget(target.transform);

        // Facing the player first makes forward and right the reference for the side turn below.
        dinoCameraGO.transform.LookAt(PlayerMoveController.instance.transform.position,Vector3.up);


        var angleRad = angle * Mathf.Deg2Rad;
        // Turns forward by angle toward right in the camera's own frame. For example, 45 degrees
        // gives equal parts of forward and right.
        dir = (dinoCameraGO.transform.forward * Mathf.Cos(angleRad) + dinoCameraGO.transform.right * Mathf.Sin(angleRad)).normalized;
        
        // A layer mask of 1 tests only the Default layer. If the turned view is clear within
        // raycastDistance, it is kept; otherwise the mirrored angle is used.
        if (!Physics.Raycast(new Ray(dinoCameraGO.transform.position, dir), raycastDistance, 1))
        {
            dinoCameraGO.transform.rotation = Quaternion.LookRotation(dir);
            // Records which side was chosen for DinoCameraLook.
            drl.clockwiseDirection = true;
        }
        else
        {
             dir = (dinoCameraGO.transform.forward * Mathf.Cos(-angleRad) + dinoCameraGO.transform.right * Mathf.Sin(-angleRad)).normalized;
            dinoCameraGO.transform.rotation = Quaternion.LookRotation(dir);
            drl.clockwiseDirection = false;
        }
        
        dinoCameraShowed = true;
    }
    
    void Update()
    {

        // Spins the bullet model about its local z axis by bulletRotateSpeed degrees per second.
        bulletModel.Rotate(0,0,bulletRotateSpeed * Time.deltaTime);
    }
}
