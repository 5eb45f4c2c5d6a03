/*
 * Base for kill-cam bullet sequences. StartKillCam takes the hit target, enemy animator and fake
 * gun from KillCamManager, spawns the chosen bullet model from Resources, places the bullet at the
 * gun's barrel and then hands control to the subclass's MoveBullet coroutine. Subclasses call
 * ShowBullet and ShowMuzzle at the matching moments of their timeline, and Update spins the bullet
 * model while it exists.
 */
using UnityEngine;
using System.Collections;
using MIVEFEN.ProjectModificators;

public abstract class BaseKillCamSequence : MonoBehaviour
{
    [HideInInspector]

    public float bulletRotateSpeed = -300;
    protected KillCamManager manager;
    public Camera killCamCamera;
    public SimpleLookAt lookAtTarget;

    public GameObject bullet;
    protected Transform modelHolder;
    protected Animator enemyAnimator;

    protected Transform bulletTarget;

    private GameObject muzzle;
    private GunPreview fakeGun;

    public enum BulletType
    {
        NormalBullet,
        CrystalBullet,
        UnderwaterBullet
    }

    public virtual void StartKillCam(KillCamManager manager, Transform bulletTarget, Animator enemyAnimator, GunPreview fakeGun, BulletType bulletType)
    {
        this.manager = manager;
        this.enemyAnimator = enemyAnimator;
        this.bulletTarget = bulletTarget;
        this.fakeGun = fakeGun;

        // The prefab is looked up by the enum name, so a Resources asset must be named exactly
        // NormalBullet, CrystalBullet or UnderwaterBullet.
        var actualBullet = Instantiate(Resources.Load<GameObject>(bulletType.ToString()));
        if (actualBullet != null)
        {
            modelHolder = actualBullet.transform;
            modelHolder.parent = bullet.transform;
            modelHolder.ResetAll();
        }
        // The model stays hidden until ShowBullet is called.
        modelHolder.gameObject.SetActive(false);

        bullet.name = "Bullet";
        bullet.transform.parent = fakeGun.barrelEnd;
        bullet.transform.localPosition = Vector3.zero;
        bullet.transform.LookAt(bulletTarget, Vector3.up);

        Vector3 dir = bullet.transform.position - bulletTarget.position;
        Vector3 pos = bullet.transform.position;
        // dir points from the target back to the bullet, so subtracting it moves the bullet 0.1
        // units toward the target, just ahead of the barrel end.
        pos -= dir.normalized * 0.1f;
        bullet.transform.position = pos;

        // Reparenting keeps the world pose, so the bullet stays at the barrel but no longer moves
        // with the gun.
        bullet.transform.parent = transform;
        StartCoroutine(MoveBullet());
    }

    public abstract IEnumerator MoveBullet();

    public virtual void Init()
    {
    }

    public virtual void ShowBullet()
    {
        modelHolder.gameObject.SetActive(true);
    }

    public virtual void ShowMuzzle()
    {
        fakeGun.PlayKillCamMuzzle();
    }

    void Update()
    {
        // Spins about the local z axis in degrees per second; the default of -300 gives one full
        // turn every 1.2 seconds.
        if (modelHolder != null)
            modelHolder.transform.Rotate(0, 0, bulletRotateSpeed * Time.deltaTime);
    }
}
