/*
 * Owns the kill-cam rig. Init builds it once from the prefab under the FPS controller.
 * StartKillCam hides the game view and starts the sequence aimed at BulletHelper.bestHit.
 * ShowFppEnd restores the first-person view and destroys the rig. Init must run before
 * StartKillCam, and a detection in BulletHelper must have left a best hit.
 */
using UnityEngine;
using EventExtensions;

public class KillCamManager : MonoBehaviour
{
    public GameObject killCameraPrefab;
    GameObject killShotCameraGO;

    public GameObject dinoKillCamPrefab;
    public bool useOldKillCam = false;

    public HeroAim inGameHero;
    BaseKillCamSequence killCam;

    [HideInInspector]
    public static bool tppKillCam;

    public void Init()
    {
        killShotCameraGO = Instantiate(killCameraPrefab);
        killShotCameraGO.name = "KillCam";
        killShotCameraGO.transform.parent = FPSController.instance.transform;
        killShotCameraGO.transform.ResetLocal();
        // The rig stays inactive until StartKillCam, but its camera is registered with
        // CameraHolder now.
        killShotCameraGO.SetActive(false);
        killCam = killShotCameraGO.GetComponent<BaseKillCamSequence>();
        CameraHolder.instance.killCamCamera = killCam.killCamCamera;
        killCam.Init();
    }

    public void StartKillCam()
    {
        GUIController.instance.gameObject.SetActive(false);
        GameController.instance.DisableBokeh();
        SpawnController.instance.LockOutlines();
        Weapon.instance.gameObject.SetActive(false);
        CameraHolder.instance.KillCamStarted();
        inGameHero.ShowHero();

        GameObject bulletTarget = new GameObject();
        bulletTarget.name = "BulletTarget";
        bulletTarget.transform.position = BulletHelper.bestHit.hitPoint;
        // Parented to the hit object so the target follows the enemy as it moves or animates.
        bulletTarget.transform.parent = BulletHelper.bestHit.drcmObject.transform;

        killShotCameraGO.SetActive(true);
        // Always uses the crystal bullet model.
        killCam.StartKillCam(this, bulletTarget.transform, BulletHelper.bestHit.drcmObject.enemyController.enemyAnimator.animator, inGameHero.fakeGunPreview, BaseKillCamSequence.BulletType.CrystalBullet);
        SoundKillCamManager.StartKillCamEvent.Fire();
    }

    public void ShowFppEnd()
    {
        Weapon.instance.gameObject.SetActive(true);
        CameraHolder.instance.KillEnded();
        inGameHero.HideHero();

        // Enemies keep running at 0.2 speed after the kill cam.
        PersistentSingleton<TimeManager>.Instance.SetTimeScale(TimeManager.Timelines.Enemy, 0.2f);

        Destroy(killShotCameraGO);
    }

    public void TryDisableKillCam()
    {
        // Unity's null check is also true after ShowFppEnd has destroyed the rig.
        if (killShotCameraGO != null)
        {
            killShotCameraGO.SetActive(false);
        }
    }

    public bool IsEnemyTooClose(NavPointEnemyController enemyController)
    {
        var shootedEnemies = SpawnController.instance.GetAllHunters();

        for (int i = 0; i < shootedEnemies.Count; i++)
        {
            // True as soon as any hunter is under 1.5 in TimeToQTE; with no hunters the result is
            // false.
            float tmpTime = shootedEnemies[i].TimeToQTE();
            if (tmpTime < 1.5f)
            {
                return true;
            }
        }
        return false;
    }
}
