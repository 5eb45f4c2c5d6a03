/*
 * Lung-shot hit region. Start reads a damage change and bonus gold from ModificatorsManager,
 * chosen by case: a boss mission, a zombie enemy, or another enemy. It stores them in a LungShot
 * HitBox. Each hit applies damage if a controller exists, runs the base effects, then increments
 * PlayerData.lungShotsCount and adds the bonus gold to MissionProgressController.lungShotsBonus.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Hit_Lung : AS_BulletHiter {
    // Use this for initialization
    void Start() {
        float dmgChange = 0;
        int bonusGold = 0;
        if(MissionInitializer.instance.IsBossMission()) {
            // The boss "desired" values are used only when the mission's boss hit type is
            // LungShot.
            bool isBossType = MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.LungShot;
            dmgChange = isBossType ?
               ModificatorsManager.Instance.GetFloat("SM_BossDesiredShotDmgChange") :
               ModificatorsManager.Instance.GetFloat("SM_BossOtherShotDmgChange");
            bonusGold = isBossType ? ModificatorsManager.Instance.GetInt("SM_AllLungShotBonusGold") : ModificatorsManager.Instance.GetInt("SM_BossOtherShotBonusGold");
            // A bonus of -1 is replaced by SM_AllLungShotBonusGold.
            if(bonusGold == -1)
                bonusGold = ModificatorsManager.Instance.GetInt("SM_AllLungShotBonusGold");
        }
        else if(enemyController.IsZombie()) {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_ZombieLungShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_ZombieLungShotBonusGold");
        }
        else {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_AllLungShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_AllLungShotBonusGold");
        }
        this.hitInfo = new HitBox(HitBoxType.LungShot, dmgChange, bonusGold);
    }

    public override void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true) {
        if(this.enemyController != null) {
            this.AddDamage();
        }
        base.OnHit(hitElement, showHitCloud, showBlood);
        // The counter and the gold are recorded on every hit, even when no damage was applied.
        PlayerData.lungShotsCount++;
        // Example: a bonusGold of 3 over four lung hits adds 12.
        MissionProgressController.lungShotsBonus += this.hitInfo.bonusGold;
    }
}
