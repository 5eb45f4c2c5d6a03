/*
 * Brain-shot hit region. Start chooses a damage change and bonus gold from ModificatorsManager for
 * one of three cases: a boss mission, a zombie enemy, or any other enemy. It stores them in a
 * BrainShot HitBox. Each hit applies damage if a controller exists, runs the base cloud and blood
 * effects, then increments the player's brain-shot count and adds the bonus gold to the mission's
 * brain-shot bonus.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Hit_Brain : AS_BulletHiter {
    // Use this for initialization
    void Start() {
        float dmgChange = 0;
        int bonusGold = 0;
        if(MissionInitializer.instance.IsBossMission()) {
            // The boss "desired" values apply only when the mission's boss hit type is BrainShot.
            bool isBossType = MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.BrainShot;
            dmgChange = isBossType ?
                ModificatorsManager.Instance.GetFloat("SM_BossDesiredShotDmgChange") :
                ModificatorsManager.Instance.GetFloat("SM_BossOtherShotDmgChange");
            bonusGold = isBossType ? ModificatorsManager.Instance.GetInt("SM_AllBrainShotBonusGold") : ModificatorsManager.Instance.GetInt("SM_BossOtherShotBonusGold");
            // A -1 bonus falls back to SM_AllBrainShotBonusGold.
            if(bonusGold == -1)
                bonusGold = ModificatorsManager.Instance.GetInt("SM_AllBrainShotBonusGold");
        }
        else if(enemyController.IsZombie()) {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_ZombieBrainShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_ZombieBrainShotBonusGold");
        }
        else {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_AllBrainShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_AllBrainShotBonusGold");
        }
        this.hitInfo = new HitBox(HitBoxType.BrainShot, dmgChange, bonusGold);
    }

    public override void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true) {
        if(this.enemyController != null) {
            this.AddDamage();
        }
        base.OnHit(hitElement, showHitCloud, showBlood);
        // The count and the bonus are recorded on every hit, even when no controller received
        // damage.
        PlayerData.brainShotsCount++;
        // Example: with a bonusGold of 5, three brain hits add 15.
        MissionProgressController.brainShotsBonus += this.hitInfo.bonusGold;
    }
}
