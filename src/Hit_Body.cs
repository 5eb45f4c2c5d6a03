/*
 * Body-shot hit region. In Start it reads a damage change and a bonus gold value from
 * ModificatorsManager, choosing by case: a boss mission, a zombie enemy, or any other enemy. It
 * stores them in a BodyShot HitBox. On a hit it applies damage when a controller exists, then runs
 * the base hit effects.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class Hit_Body : AS_BulletHiter {
	// Use this for initialization
	void Start () {
        float dmgChange = 0;
        int bonusGold = 0;
        if(MissionInitializer.instance.IsBossMission()) {
            // In a boss mission, the "desired" damage value is used only when the mission's boss
            // hit type is BodyShot; otherwise the "other" value is used.
            dmgChange = (MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.BodyShot) ?
                ModificatorsManager.Instance.GetFloat("SM_BossDesiredShotDmgChange") :
                ModificatorsManager.Instance.GetFloat("SM_BossOtherShotDmgChange");
            bonusGold = (MissionInitializer.instance.GetBossMissionHitType() == HitBoxType.BodyShot) ? ModificatorsManager.Instance.GetInt("SM_AllBodyShotBonusGold") : ModificatorsManager.Instance.GetInt("SM_BossOtherShotBonusGold");
            // A bonus of -1 is replaced by the SM_AllBodyShotBonusGold value.
            if(bonusGold == -1)
                bonusGold = ModificatorsManager.Instance.GetInt("SM_AllBodyShotBonusGold");
        }
        else if(enemyController.IsZombie()) {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_ZombieBodyShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_ZombieBodyShotBonusGold");
        }
        else {
            dmgChange = ModificatorsManager.Instance.GetFloat("SM_AllBodyShotDmgChange");
            bonusGold = ModificatorsManager.Instance.GetInt("SM_AllBodyShotBonusGold");
        }
        this.hitInfo = new HitBox(HitBoxType.BodyShot, dmgChange, bonusGold);
    }

    public override void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true) {
        // Body hits add no shot counter or gold bonus here. Damage is applied first, then the
        // visual effects.
        if(this.enemyController != null) {
            this.AddDamage();
        }
        base.OnHit(hitElement, showHitCloud, showBlood);
    }
}
