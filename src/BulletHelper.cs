/*
 * Chooses which hitbox a shot ray counts as hitting and keeps the result in static fields that
 * later calls use. FirstDetectTarget walks enemies and their hitboxes. It keeps the mission's
 * wanted hit if it finds one, and otherwise the hit with the highest damage modifier. It then
 * reports whether that hit would be a killing shot on the mission target, and the DetectCollision
 * methods store that answer in GameStatusHolder.killCamActive. QuickShot applies bestHit, so a
 * detection call must come before it; KillCamManager reads bestHit too.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BulletHelper
{
    public static HitBox hitType;
    private static Transform _transform;
    public static GameObject defaultBulletParticle;
    public static DRCHitInfo firstHit;
    public static DRCHitInfo bestHit;
    const int sceneLayers = 131073;
    private const int ignoreWalkThru = 917505;

    private static float bestModificator;
    private static HitBoxes.HitBox bestHitBox;

    /// <summary>
    /// Scratch map filled by each hitbox's multi-hit raycast; it is cleared before every hitbox so
    /// hits never carry over.
    /// </summary>
    private static Dictionary<int, DRCHitInfo> hits = new Dictionary<int, DRCHitInfo>();

    public static bool DetectCollision(Transform t, bool takeDamage)
    {
        bestHitBox = null;

        _transform = t;
        // The ray starts at the transform and follows its forward axis.
        return GameStatusHolder.killCamActive = FirstDetectTarget(takeDamage, new DRCRay(_transform.position, _transform.forward));
    }

    public static bool DetectCollisionWithSpread(DRCRay ray, bool takeDamage)
    {
        bestHitBox = null;

        return GameStatusHolder.killCamActive = FirstDetectTarget(takeDamage, ray);
    }

    public static void DoQuickShot(Transform t)
    {
        _transform = t;
        QuickShot();
    }

    static bool IsDesiredShot(AS_BulletHiter bulletHit)
    {
        if (bulletHit.hitInfo.type == MissionInitializer.instance.thisMission.killType
            &&
            MissionInitializer.instance.thisMission.killType != HitBoxType.Any
            && bulletHit.enemyController.stats.id == MissionInitializer.instance.thisMission.GetTargetEnemyID())
        { return true; }
        else
        { return false; }
    }

    /// <summary>
    /// A single raycast of Global.qteRayLenght. If it lands on anything other than a plain
    /// Collider, the hit is applied to that enemy and damage for the given hitbox type is added;
    /// otherwise nothing happens.
    /// </summary>
    public static void DetectSkinHitPoint(DRCRay ray, HitBoxType hitBoxType)
    {
        DRCHitInfo hitResult = new DRCHitInfo();
        DRCS.RayCast(ray, Global.qteRayLenght, ref hitResult, false);

        if (hitResult.hitObject != null && hitResult.hitObjectType != ObjectType.Collider) // Get skin hit
        {
            var enemyController = hitResult.drcmObject.enemyController;
            HitBoxes.Hit(hitResult, enemyController, false, false, true);
            HitBoxes.AddDamage(enemyController, hitBoxType);
            return;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// True only when the hit type equals the mission's kill type, that kill type is not Any, and
    /// the enemy is the mission target.
    /// </summary>
    static bool IsDesiredShot(HitBoxType hitType, int hitEnemyID)
    {
        if (hitType == MissionInitializer.instance.thisMission.killType
            &&
            MissionInitializer.instance.thisMission.killType != HitBoxType.Any
            && hitEnemyID == MissionInitializer.instance.thisMission.GetTargetEnemyID())
        { return true; }
        else
        { return false; }
    }

    public static bool FirstDetectTarget(bool takeDamage, DRCRay ray)
    {
        RaycastHit raycastHit;
        float rayLength = Global.firstRayLenght;
        float firstColliderHitDist = float.MaxValue;

        // P1 is passed as the direction. The nearest scene hit within the first-ray length bounds
        // which enemies count, and float.MaxValue means none was found.
        if (Physics.Raycast(ray.P0, ray.P1, out raycastHit, rayLength, sceneLayers))
        {
            firstColliderHitDist = raycastHit.distance;
        }

        List<NavPointEnemyController> orderedEnemyControllers = SpawnController.instance.OrderEnemies(firstColliderHitDist);
        bestModificator = 0f;

        bool isDesiredShot = false;
        NavPointEnemyController enemyController;
        DRCHitInfo hit = null;

        List<DRCM> drcmList;

        bool findDesiredShot = false;
        bool exitHitLoop = false;
        bool killShot = false;

        bestHit = null;
        bestHitBox = null;
        float firstHitDist = float.MaxValue;

        for (int i = 0; i < orderedEnemyControllers.Count; i++)
        {
            bool inLoopHit = false;

            drcmList = orderedEnemyControllers[i].GetOrderedHitboxes();

            for (int j = 0; j < drcmList.Count; j++)
            {
                // From the second hitbox on, an enemy whose earlier hitboxes gave no AS_Collider
                // hit is left. A dead enemy marks the shot as a kill shot and ends the search.
                if (j > 0)
                {
                    if (!inLoopHit)
                        break;

                    if (orderedEnemyControllers[i].IsDead())
                    {
                        exitHitLoop = true;
                        killShot = true;
                    }
                }

                if (!drcmList[j].gameObject.activeInHierarchy || !drcmList[j].rootTransform.gameObject.activeInHierarchy)
                    continue;

                // A rigid mesh worth less than the best modifier so far cannot improve the result,
                // so this enemy and the whole search stop.
                if (drcmList[j].objectType == ObjectType.RigidMesh && drcmList[j].GetHitMod(HitBoxType.Any) < bestModificator)
                {
                    exitHitLoop = true;
                    break;
                }

                hits.Clear();
                if (drcmList[j].RayCastMultiHit(ray, rayLength, ref hits))
                {
                    foreach (var anyHit in hits)
                    {
                        hit = anyHit.Value;
                        // Plain colliders are skipped: only AS_Collider and RigidMesh hits become
                        // candidates.
                        if (hit.hitObjectType == ObjectType.Collider)
                            continue;

                        float modificator = 0f;

                        enemyController = hit.drcmObject.enemyController;
                        HitBoxType currentHitboxType = HitBoxType.BodyShot;

                        if (hit.hitObjectType == ObjectType.AS_Collider)
                        {
                            // Any AS_Collider hit on this enemy ends the enemy loop once its
                            // hitboxes are done.
                            inLoopHit = true;

                            if (firstHitDist > hit.hitDistance)
                            {
                                firstHitDist = hit.hitDistance;
                                firstHit = hit;
                            }

                            // The collider's tag must be a HitBoxType name; Enum.Parse throws
                            // otherwise.
                            currentHitboxType = (HitBoxType)System.Enum.Parse(typeof(HitBoxType), hit.drcTag);
                            modificator = hit.drcmObject.GetHitMod(currentHitboxType);
                        }
                        else if (hit.hitObjectType == ObjectType.RigidMesh)
                        {
                            currentHitboxType = hit.drcmObject.hitboxType;
                            modificator = hit.drcmObject.GetHitMod(HitBoxType.Any);
                        }

                        isDesiredShot = IsDesiredShot(currentHitboxType, enemyController.stats.id);
                        // With a kill type of Any, every hit counts as wanted for the accuracy
                        // bonus.
                        if (isDesiredShot || MissionInitializer.instance.thisMission.killType == HitBoxType.Any)
                        {
                            findDesiredShot = true;
                        }

                        if (isDesiredShot)
                        {
                            bestHit = hit;
                            bestHitBox = HitBoxes.Get(currentHitboxType);
                            bestModificator = bestHitBox.GetModifier(enemyController.IsZombie());
                            exitHitLoop = true;
                            // break leaves the hits loop; the hitbox loop then stops and
                            // exitHitLoop ends the enemy loop.
                            break;
                        }
                        else //determine best hit only for not desired shot
                        {
                            if (bestHit == null)
                            {
                                bestHit = hit;
                                bestHitBox = HitBoxes.Get(currentHitboxType);
                                bestModificator = bestHitBox.GetModifier(enemyController.IsZombie());
                            }
                            else
                            {
                                float mod = HitBoxes.Get(currentHitboxType).GetModifier(enemyController.IsZombie());
                                // A higher modifier wins, and on a tie an organ hit replaces the
                                // current best. Example: a body hit at 1.0 is kept, a brain hit at
                                // 1.0 replaces it, and a heart hit at 0.8 does not.
                                if (bestModificator < mod || ((currentHitboxType.IsOrgan()) && bestModificator == mod))
                                {
                                    bestHit = hit;
                                    bestHitBox = HitBoxes.Get(currentHitboxType);
                                    bestModificator = mod;
                                }
                            }
                        }
                    }
                }

                // After a wanted hit this ends the hitbox loop; exitHitLoop then ends the enemy
                // loop.
                if (isDesiredShot)
                    break;
            }

            if (exitHitLoop || inLoopHit)
                break;
        }

        // The accuracy bonus is lost when no hit matched the mission's kill requirement.
        if (!findDesiredShot)
        { Bonuses.DisableAccuracyBonus(); }

        // Hits on an already dead enemy never start the kill cam.
        if (killShot)
        {
            return false;
        }

        // With takeDamage true the answer is always false; only a dry run can report a kill cam.
        if (!takeDamage)
        {
            if (bestHit == null)
            {
                return false;
            }

            NavPointEnemyController hittedEnemy = bestHit.drcmObject.enemyController;
            // True only when the predicted damage drops hp to 0 or below and the kill matches the
            // mission target. For example, hp 50 and damage 60 pass the first check.
            if (hittedEnemy != null && hittedEnemy.stats.hp - bestHitBox.CalculateDamage(hittedEnemy) <= 0)
            {
                if (MissionProgressController.CompareKillAndMissionTarget(hittedEnemy.stats.id, bestHitBox.type))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public static void QuickShot()
    {
        // Does nothing unless a detection call left a best hitbox; hitAfterKill is true while the
        // enemy is still alive.
        if (bestHitBox != null)
        {
            bool hitAfterKill = !bestHit.drcmObject.enemyController.IsDead();
            HitBoxes.Hit(bestHit, bestHit.drcmObject.enemyController, hitAfterKill, hitAfterKill, firstHit);
        }
    }

    public static void QuickShotWithoutBlood()
    {
    }
}
