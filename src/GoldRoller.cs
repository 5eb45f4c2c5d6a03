using UnityEngine;

/// <summary>
/// Gold roller => used to sell gold currency
/// </summary>

public class GoldRoller : Roller {
	/// <summary>
	/// Function called when gold roller is loaded or reloaded	(By unity)
	/// </summary>

    public override void OnEnable() {
        CheckSpecialOffer();
        base.OnEnable();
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
	/// Create the offer item from the shop (for when a special offer is detected)
	/// </summary>

    void CreateOfferItem() {
        specialOfferItem = SpecialOfferManager.ShowOfferInShop(specialOfferItem, SpecialOfferManager.currentOfferContentID, transform);
        // Set the roller
        SetRoller();
    }

	/// <summary>
	/// Set the roller for the created item (search for the NGUI SpecialOfferButtons and give them access to this roller to manipulate it)
	/// </summary>

    void SetRoller() {
        // Search for children obj specialOfferitem in hierachy and take the correct scripts        
        PopupSpecialOfferController controller = specialOfferItem.transform.parent.GetComponent<PopupSpecialOfferController>();
        for (int i = 0; i < controller.specialOfferButtons.Length; i++)
            controller.specialOfferButtons[i].SetRoller(this);
    }

	/// <summary>
	/// Check if a special offer is in the GoldRoller (gold related offer)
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
                RemoveOfferItem();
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
