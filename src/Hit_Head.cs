/*
 * Head-shot hit region. Start picks a damage change and bonus gold from ModificatorsManager,
 * depending on whether this is a boss mission, a zombie enemy, or another enemy. It wraps them in
 * a HeadShot HitBox. Each hit applies damage when a controller is present, runs the base effects,
 * then increments PlayerData.headShotsCount and adds the bonus gold to
 * MissionProgressController.headShotsBonus.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Hit_Head : AS_BulletHiter {
    // Use this for initialization
    void Start() {
        float dmgChange = 0;
        int bonusGold = 0;
        if(MissionInitializer.instance.IsBossMission()) {
            // Only when the boss hit type is HeadShot does this region get the boss "desired"
            // values.
            bool isBossType = MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.HeadShot;
            dmgChange = isBossType ?
                ModificatorsManager.Instance.GetFloat("SM_BossDesiredShotDmgChange") :
                ModificatorsManager.Instance.GetFloat("SM_BossOtherShotDmgChange");
            bonusGold = isBossType ? ModificatorsManager.Instance.GetInt("SM_AllHeadShotBonusGold") : ModificatorsManager.Instance.GetInt("SM_BossOtherShotBonusGold");
            // A configured -1 is replaced by the regular head-shot gold.
            if(bonusGold == -1)
                bonusGold = ModificatorsManager.Instance.GetInt("SM_AllHeadShotBonusGold");
        }
        else if(enemyController.IsZombie()) {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_ZombieHeadShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_ZombieHeadShotBonusGold");
        }
        else {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_AllHeadShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_AllHeadShotBonusGold");
        }
        this.hitInfo = new HitBox(HitBoxType.HeadShot, dmgChange, bonusGold);
    }

    public override void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true) {
        if(this.enemyController != null) {
            this.AddDamage();
        }
        base.OnHit(hitElement, showHitCloud, showBlood);
        // The counter and the gold are updated on every hit, whether or not damage was applied.
        PlayerData.headShotsCount++;
        // Example: a bonusGold of 4 over two head hits adds 8.
        MissionProgressController.headShotsBonus += this.hitInfo.bonusGold;
    }
}
