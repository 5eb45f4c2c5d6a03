/*
 * On enable, destroys the Normal magazine object in underwater missions and the Water one
 * otherwise, so only the matching variant stays.
 */
using UnityEngine;

[AddComponentMenu("Weapon/Magazines")]
public class WeaponMagazines : MonoBehaviour
{
    public GameObject Normal;
    public GameObject Water;

    void OnEnable()
	{
		if(MissionInitializer.instance.thisMission.IsUnderwater()){
			Destroy(Normal);
		}
		else{
			Destroy(Water);
		}
	}
}
