/*
 * Serializable snapshots of a special-offer popup's layout, plus the offer model.
 * CreateDataFromObject walks a PopupSpecialOfferController and copies the sprites, text,
 * transforms and button data of its active elements into arrays. The copy constructor duplicates
 * those arrays. MeshData records and later reapplies a mesh renderer's material, active state and
 * transform. SpecialOffer holds the offer fields and items, with lookups that give null or -1 for
 * guns and for indexes past the item count.
 */
using UnityEngine;

[System.Serializable]
public struct SpecialOfferPopupData
{
    public TextData[] texts;
    public SpriteData[] icons;
    public ButtonData[] buttons;
    public MeshData[] meshes;

    public SpecialOfferPopupData(SpecialOfferPopupData clone)
    {
        texts = new TextData[clone.texts.Length];
        clone.texts.CopyTo(texts, 0);

        icons = new SpriteData[clone.icons.Length];
        clone.icons.CopyTo(icons, 0);

        buttons = new ButtonData[clone.buttons.Length];
        clone.buttons.CopyTo(buttons, 0);

        meshes = new MeshData[clone.meshes.Length];
        clone.meshes.CopyTo(meshes, 0);
    }

    /// <summary>
    /// Each array is sized by counting only the active elements first, and is then filled in
    /// order with the active elements.
    /// </summary>
    public static SpecialOfferPopupData CreateDataFromObject(PopupSpecialOfferController controller)
    {
        SpecialOfferPopupData popupData = new SpecialOfferPopupData();
        // count serves as both the array size and the write index, so it is reset to 0 before
        // every pass.
        int count = 0;
        for (int i = 0; i < controller.texts.Count; i++)
        {
            if (controller.texts[i].gameObject.activeInHierarchy)
            {
                count++;
            }
        }
        popupData.texts = new TextData[count];
        count = 0;
        for (int i = 0; i < controller.texts.Count; i++)
        {
            if (controller.texts[i].gameObject.activeInHierarchy)
            {
                // Active elements are packed in order, so when an inactive element comes before
                // an active one, the array does not line up with the controller's list.
                popupData.texts[count++] = new TextData(controller.texts[i]);
            }
        }
        count = 0;
        for (int i = 0; i < controller.icons.Count; i++)
        {
            if (controller.icons[i].gameObject.activeInHierarchy)
            {
                count++;
            }
        }
        popupData.icons = new SpriteData[count];
        count = 0;
        for (int i = 0; i < controller.icons.Count; i++)
        {
            if (controller.icons[i].gameObject.activeInHierarchy)
            {
                popupData.icons[count++] = new SpriteData(controller.icons[i].sprite, controller.icons[i].transform.localPosition, controller.icons[i].transform.localScale);
            }
        }
        count = 0;
        for (int i = 0; i < controller.buttons.Length; i++)
        {
            if (controller.buttons[i].gameObject.activeInHierarchy)
            {
                count++;
            }
        }
        popupData.buttons = new ButtonData[count];
        count = 0;
        for (int i = 0; i < controller.buttons.Length; i++)
        {
            if (controller.buttons[i].gameObject.activeInHierarchy)
            {
                Button btn = controller.buttons[i].button;
                SpriteData bg = new SpriteData(btn.bg.sprite, btn.bg.transform.localPosition, btn.bg.transform.localScale);
                TextData text = new TextData(btn.btnText);
                SignData bgSign;
                // A sign is copied only when it exists and is active; otherwise a default SignData
                // with isEnabled false is stored.
                if (controller.buttons[i].sign != null && controller.buttons[i].sign.gameObject.activeInHierarchy)
                {
                    SignController sign = controller.buttons[i].sign;
                    TextData signText = new TextData(sign.text);
                    SpriteData signBg = new SpriteData(sign.BG.sprite, sign.BG.transform.localPosition, sign.BG.transform.localScale);
                    bgSign = new SignData(signText, signBg, sign.isEnabled);
                }
                else
                {
                    bgSign = new SignData();
                    bgSign.isEnabled = false;
                }

                // The button type comes from the button and the animation type from its script;
                // the button's own local position is stored separately from its background's.
                popupData.buttons[count++] = new ButtonData(bg, text, bgSign, null, controller.buttons[i].button.transform.localPosition, btn.type,btn.script.animType);
            }
        }
        count = 0;
        for (int i = 0; i < controller.meshes.Count; i++)
        {
            // Meshes are filtered by the renderer's enabled flag instead of activeInHierarchy, so
            // a disabled renderer on an active object is left out.
            if (controller.meshes[i].enabled)
                count++;

        }
        popupData.meshes = new MeshData[count];
        count = 0;
        for (int i = 0; i < controller.meshes.Count; i++)
        {
            if (controller.meshes[i].enabled)
                popupData.meshes[count++] = new MeshData(controller.meshes[i]);
        }
        return popupData;
    }
}
[System.Serializable]
public struct MeshData
{
    public bool enabled;
    public Material material;
    public Vector3 position;
    public Vector3 scale;

    public MeshData(MeshData clone)
    {
        enabled = clone.enabled;
        material = clone.material;
        position = clone.position;
        scale = clone.scale;
    }

    public MeshData(MeshRenderer _rend)
    {
        // enabled records the object's active state in the hierarchy, not the renderer's flag;
        // SetMesh writes it back with SetActive.
        enabled = _rend.gameObject.activeInHierarchy;
        material = _rend.sharedMaterial;
        position = _rend.transform.localPosition;
        scale = _rend.transform.localScale;
    }
    /// <summary>
    /// Like the renderer constructor, but position and scale come from the caller instead of the
    /// transform.
    /// </summary>
    public MeshData(MeshRenderer _rend, Vector3 _position, Vector3 _scale)
    {
        enabled = _rend.gameObject.activeInHierarchy;
        material = _rend.sharedMaterial;
        position = _position;
        scale = _scale;
    }

    public void SetMesh(MeshRenderer r)
    {
        r.sharedMaterial = material;
        // SetActive sets only the object's own flag, so an object under an inactive parent stays
        // hidden even when enabled is true.
        r.gameObject.SetActive(enabled);
        r.transform.localPosition = position;
        r.transform.localScale = scale;
    }
}
public class SpecialOffer
{
    /// <summary>
    /// One item in an offer; isGun makes the sprite and amount lookups below return null and -1.
    /// </summary>
    public class OfferItem
    {
        public int itemID;
        public int itemAmount;
        public bool isGun;
        public int spriteID;
        public string itemNameID;
        public bool amountEnabled;
    }
    public int id;
    public string offerNameID;
    public string offerDescrID;
    public OfferItem[] offerItems;
    public string offerPriceCurrencyID;
    public float offerPrice;
    public bool advertiseOut;
    public bool isFree;
    public int discountPercent;
    public string iapID;
    public int offerTemplateID;

    public int GetGun()
    {
        // Returns the itemID of the first gun item in array order, or -1 when no item is a gun.
        for (int i = 0; i < offerItems.Length; i++)
        {
            if (offerItems[i].isGun)
            {
                return offerItems[i].itemID;
            }
        }
        return -1;
    }
    public override string ToString()
    {
        string items = string.Empty;
        for (int i = 0; i < offerItems.Length; i++)
        {
            // Each item gets its own line after the header fields; sprite ids and name ids are not
            // listed.
            items += "Item " + i + " itemID " + offerItems[i].itemID + ", itemAmount " + offerItems[i].itemAmount + ", isGun " + offerItems[i].isGun + "\n";
        }
        string s = "[SpecialOffer] " + id + "\n"
            + ",NameID " + offerNameID + "\n"
            + ",DescrID " + offerDescrID + "\n"
            + ",PriceCurrencyID " + offerPriceCurrencyID + "\n"
            + ",Price " + offerPrice + "\n"
            + ",adsOut " + advertiseOut + "\n"
            + ",iapID " + iapID + "\n"
            + items;
        return s;
    }
    public Sprite GetOfferSprite(int rewardNo)
    {
        // A rewardNo past the end returns null instead of throwing.
        if (rewardNo < offerItems.Length)
        {
            OfferItem item = offerItems[rewardNo];
            if (item.isGun)
            {
                return null;
            }
            return GlobalHelper.GetIAPSprite(item.itemID, item.spriteID);
        }
        return null;
    }
    public int GetOfferAmount(int rewardNo)
    {
        if (rewardNo < offerItems.Length)
        {
            OfferItem item = offerItems[rewardNo];
            // Guns and out-of-range indexes both give -1, so the result alone cannot tell them
            // apart.
            if (item.isGun)
            {
                return -1;
            }
            else
                return item.itemAmount;
        }
        return -1;
    }
}
