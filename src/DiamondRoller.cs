using UnityEngine;

/// <summary>
/// Diamond roller => used to sell diamond resource
/// </summary>

public class DiamondRoller : Roller {
	/// <summary>
	/// Function called when diamond roller is loaded or reloaded	(By unity)
	/// </summary>

    public override void OnEnable() {
        CheckSpecialOffer();
        base.OnEnable();
    }

	/// <summary>
	/// Create the offer item from the shop (for when a special offer is detected)
	/// </summary>

    void 	CreateOfferItem() {
        // Create the offer item from the shop
        specialOfferItem = SpecialOfferManager.ShowOfferInShop(specialOfferItem, SpecialOfferManager.currentOfferContentID, transform);
        // Set the roller on the NGUI item
        SetRoller();
    }

	/// <summary>
	/// Set the roller for the created item (search for the NGUI SpecialOfferButtons and give them access to this roller to manipulate it)
	/// </summary>

    void SetRoller() {
       	// Get the controller
		PopupSpecialOfferController controller = specialOfferItem.transform.parent.GetComponent<PopupSpecialOfferController>();
		if(controller != null)
		{
        	for (int i = 0 ; i < controller.specialOfferButtons.Length ; i++)
            	controller.specialOfferButtons[i].SetRoller(this);
		}
    }

	/// <summary>
	/// Remove the offer from the roller and causes him to stop turning (for a quick look)
	/// </summary>

    void	RemoveOfferItem() {
        // Stop the roller
        xDelta = 0f;
        roolSpeedDif = 0;
        // Destroy the special offer item in the roller
        if (specialOfferItem != null)
            Destroy(specialOfferItem);
    }

	/// <summary>
	/// Check if a special offer is in the DiamondRool (diamond related offer)
	/// </summary>

    void CheckSpecialOffer() {
        // Default value
        xDelta = 2.5f;
        roolSpeedDif = 10f;

        if (SpecialOfferManager.offerStatus == SpecialOfferManager.OfferStatus.ExtendedActive) {
            RemoveOfferItem();
            return;
        }

        switch (SpecialOfferManager.activeOffer) {
	        case SpecialOfferManager.SpecialOfferType.StarterPack: {
                CreateOfferItem();
                break;
            } case SpecialOfferManager.SpecialOfferType.LimitedTimeOffer: {
                CreateOfferItem();
                break;
            } case SpecialOfferManager.SpecialOfferType.DiamondDiscount: {
                RemoveOfferItem();
                break;
            } case SpecialOfferManager.SpecialOfferType.ExtraCash: {
                RemoveOfferItem();
                break;
            } case SpecialOfferManager.SpecialOfferType.None: {
                RemoveOfferItem();
                break;
            }
        }
    }
}
