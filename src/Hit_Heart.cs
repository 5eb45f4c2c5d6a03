/*
 * Heart-shot hit region. Start selects a damage change and bonus gold from ModificatorsManager for
 * a boss mission, a zombie enemy, or any other enemy. It stores them in a HeartShot HitBox. Each
 * hit applies damage when a controller exists, shows the base cloud and blood effects, then
 * increments PlayerData.heartShotsCount and adds the bonus gold to
 * MissionProgressController.heartShotsBonus.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Hit_Heart : AS_BulletHiter {
    // Use this for initialization
    void Start() {
        float dmgChange = 0;
        int bonusGold = 0;
        if(MissionInitializer.instance.IsBossMission()) {
            // The boss "desired" values apply only if the mission's boss hit type is HeartShot.
            bool isBossType = MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.HeartShot;
            dmgChange = isBossType ?
               ModificatorsManager.Instance.GetFloat("SM_BossDesiredShotDmgChange") :
               ModificatorsManager.Instance.GetFloat("SM_BossOtherShotDmgChange");
            bonusGold = isBossType ? ModificatorsManager.Instance.GetInt("SM_AllHeartShotBonusGold") : ModificatorsManager.Instance.GetInt("SM_BossOtherShotBonusGold");
            // A -1 bonus falls back to SM_AllHeartShotBonusGold.
            if(bonusGold == -1)
                bonusGold = ModificatorsManager.Instance.GetInt("SM_AllHeartShotBonusGold");
        }
        else if(enemyController.IsZombie()) {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_ZombieHeartShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_ZombieHeartShotBonusGold");
        }
        else {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_AllHeartShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_AllHeartShotBonusGold");
        }
        this.hitInfo = new HitBox(HitBoxType.HeartShot, dmgChange, bonusGold);
    }

    public override void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true) {
        if(this.enemyController != null) {
            this.AddDamage();
        }
        base.OnHit(hitElement, showHitCloud, showBlood);
        // The counter and the bonus advance on every hit, even without a controller.
        PlayerData.heartShotsCount++;
        // Example: a bonusGold of 6 over three heart hits adds 18.
        MissionProgressController.heartShotsBonus += this.hitInfo.bonusGold;
    }
}
