/*
 * Turns itself on to show an offered gun through the main menu's special offer camera. Each frame
 * it passes holder's local z to SetZLocal.
 */
using UnityEngine;
using System.Collections;


public class PopupGunOfferCamera : MonoBehaviour
{
	public Transform holder;

	public IEnumerator SetupGunC(int gunID)
	{
		yield return null;
	}
	
	public void SetupGun(int gunID)
	{
		gameObject.SetActive(true);
		MainMenuController.instance.specialOfferCam.ShowOfferGun(gunID);
	}

	private void Update()
	{
		transform.SetZLocal(holder.localPosition.z);
	}

}
