/*
 * Base component for a hit region on an enemy. On a hit it can show a hit cloud through the game
 * GUI and blood particles through the enemy's controller, and it computes damage from the current
 * weapon. Init stores the root object and, if unset, finds the NavPointEnemyController on that
 * root; Reset, Awake and the context menu all run it. Subclasses fill hitInfo in Start and
 * override OnHit to apply damage before the base effects.
 */
using UnityEngine;
using MIVEFEN.ProjectModificators;

public class AS_BulletHiter : MonoBehaviour {
	[HideInInspector]public Vector3 PositionFocusOffset;
	[HideInInspector]public GameObject RootObject;

    public HitBox hitInfo;
    [HideInInspector]public NavPointEnemyController enemyController;

    void Reset()
	{
        Init();
    }

	[ContextMenu("Init")]
	public void Init()
	{
		RootObject = transform.root.gameObject;

		// A controller assigned in the Inspector is kept; the root is searched only when the field
		// is empty.
		if (enemyController == null)
			enemyController = RootObject.GetComponent<NavPointEnemyController>();
	}

	void Awake()
	{
		Init();
	}

	public void Hit(bool showHitCloud, bool showBlood)
	{

	}

	/// <summary>
	/// The raycast path always shows both the hit cloud and the blood.
	/// </summary>
	internal void Hit(RaycastHit hitElement)
    {
        OnHit(hitElement, true, true);
    }

    public virtual void OnHit(RaycastHit hitElement, bool showHitCloud, bool showBlood = true)
	{
        if (showHitCloud)
        {
            GameGUI.instance.CreateHitCloud(transform, this.hitInfo);
        }
        if (showBlood)
        {
            enemyController.HitParticles(hitElement);
        }
    }

    public float CalculateDamage(NavPointEnemyController enemy)
    {
        // Example: weapon damage 100 with crystal bullets active and a CrystalBulletModDmg of 1.5,
        // times a hit box modifier of 2, gives 300; with crystal bullets inactive the factor is 1,
        // giving 200.
        float crystalModifier = (GameStatusHolder.crystalBulletActive) ? ModificatorsManager.Instance.GetFloat("CrystalBulletModDmg") : 1;
        float result = Weapon.instance.GetDamage() * crystalModifier * this.hitInfo.modifier;
        return result;
    }

    public virtual void AddDamage() {
        // Damage goes to the controller on this hitter's root and is tagged with the hit box type.
        float value = CalculateDamage(this.enemyController);
        this.enemyController.ApplyDamage(value, this.hitInfo.type);
    }
	
}
