/*
 * Shows a special offer either inside the shop or as a popup, with a rendered gun preview. Enable
 * turns on the gun camera and, while the offer is active, subscribes to SpecialOfferManager's
 * timer and completion events, writing the countdown or an expired message into texts[2]; Disable
 * undoes this. SetupWithSize places the view, then fills meshes, texts, icons and buttons from
 * SpecialOfferPopupData, growing text and icon pools from their first entries. It also sets the
 * preview gun and close action. Video buttons follow network state and rewarded-video readiness.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupSpecialOfferController : BasicPopupController
{

    public int no;

    public PopupHelper popupHelper;

    public PopupGunOfferCamera gunOfferCamera;

    public GameObject shopHideableObjects;

    public GameObject holder;
    public Vector3 shopPos;

    public GameObject gunRTPlane;

    public SpecialOfferButton[] specialOfferButtons;

    /// <summary>
    /// Pools reused between setups; entry 0 of texts and icons is the clone template, and texts[2]
    /// also serves as the countdown label.
    /// </summary>
    public List<StringIconLabel> texts = new List<StringIconLabel>();
    public List<SpriteRenderer> icons = new List<SpriteRenderer>();
    public List<MeshRenderer> meshes = new List<MeshRenderer>();

    public override void Enable()
    {
        gunOfferCamera.gameObject.SetActive(true);

        // Only an Active offer gets live timer and completion events. ExtendedActive shows the
        // expired text at once, and any other status leaves texts[2] as it was.
        if (SpecialOfferManager.offerStatus == SpecialOfferManager.OfferStatus.Active)
        {
            SpecialOfferManager.updateTimer += UpdateOfferTimer;
            SpecialOfferManager.onComplete += OnOfferEnd;
            SpecialOfferManager.ResetTimer();
        }
        else if (SpecialOfferManager.offerStatus == SpecialOfferManager.OfferStatus.ExtendedActive)
        {
            texts[2].RefreshWithParams("special_offer_expired");
        }

        Global.OnNetworkStateChanged += RefreshVideoButtonState;
    }

    /// <summary>
    /// Removes the handlers Enable may have added; removing a delegate that was never added leaves
    /// a C# event unchanged.
    /// </summary>
    public override void Disable()
    {
        gunOfferCamera.gameObject.SetActive(false);
        SpecialOfferManager.updateTimer -= UpdateOfferTimer;
        SpecialOfferManager.onComplete -= OnOfferEnd;

        Global.OnNetworkStateChanged -= RefreshVideoButtonState;
    }



    /// <summary>
    /// A video button is enabled only when the network state is true and AdManager reports a
    /// rewarded video ready.
    /// </summary>
    private void RefreshVideoButtonState(bool state)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].button.type == Button.ButtonType.Video)
            {
                buttons[i].button.script.ChangeState(AdManager.IsRewardedVideoReady() && state);
            }
        }

    }

    /// <summary>
    /// Stops the countdown while onComplete stays subscribed until Disable; button 0 is deactivated
    /// with an animation.
    /// </summary>
    private void OnOfferEnd()
    {
        SpecialOfferManager.updateTimer -= UpdateOfferTimer;
        buttons[0].button.DeactivateWithAnim();

        texts[2].RefreshWithParams("special_offer_expired");
    }

    /// <summary>
    /// t is formatted by GlobalHelper.FormatTime into the countdown label.
    /// </summary>
    private void UpdateOfferTimer(float t)
    {
        texts[2].UpdateText(GlobalHelper.FormatTime(t));
    }

    public void SetupWithSize(SpecialOfferPopupData offerData, string _popupID, bool isShopPopup,
        PopupButtonAction[] buttonActions, StringData[] popupsTexts, StringData[] buttonTexts,
        Sprite[] popupIcons, bool[] buttonActive, int previewGun, System.Action _closeAction = null)
    {
        // Shop mode moves the view to shopPos and hides shopHideableObjects; popup mode puts the
        // view at z −0.7 and shows them.
        if (isShopPopup)
        {
            MainMenuController.instance.specialOfferCam.SetShop();


            holder.SetActive(true);
            this.transform.localPosition = shopPos;

            shopHideableObjects.SetActive(false);
        }
        else
        {
            MainMenuController.instance.specialOfferCam.SetPopup();

            this.transform.localPosition = new Vector3(0, 0, -0.7f);

            shopHideableObjects.SetActive(true);
        }

        // Layout mesh i writes into meshes[i], so meshes needs at least as many entries as
        // offerData.meshes; the extras are hidden below.
        for (int i = 0; i < offerData.meshes.Length; i++)
        {
            offerData.meshes[i].SetMesh(meshes[i]);
        }
        for (int i = offerData.meshes.Length; i < meshes.Count; i++)
        {
            meshes[i].gameObject.SetActive(false);
        }


        popupID = _popupID;

        // Clones keep the template's parent; e.g. 3 texts and a 5-text layout add clones at
        // indexes 3 and 4.
        if (texts.Count < offerData.texts.Length)
        {
            for (int i = texts.Count; i < offerData.texts.Length; i++)
            {
                GameObject go = GameObject.Instantiate(texts[0].gameObject) as GameObject;
                go.transform.parent = texts[0].transform.parent;
                texts.Add(go.GetComponent<StringIconLabel>());
            }
        }

        for (int i = 0; i < offerData.texts.Length; i++)
        {
            texts[i].gameObject.SetActive(true);
            texts[i].display.SetData(offerData.texts[i]);
            // A label the layout defines is hidden when its content entry is null or missing.
            if (i < popupsTexts.Length)
            {
                if (popupsTexts[i] == null)
                {
                    texts[i].gameObject.SetActive(false);
                }
                else
                {
                    texts[i].ReplaceIconTagInString(popupsTexts[i]);
                }
            }
            else
            {
                texts[i].gameObject.SetActive(false);
            }
        }

        for (int i = offerData.texts.Length; i < texts.Count; i++)
        {
            texts[i].gameObject.SetActive(false);
        }

        if (icons.Count < offerData.icons.Length)
        {
            for (int i = icons.Count; i < offerData.icons.Length; i++)
            {
                GameObject go = GameObject.Instantiate(icons[0].gameObject) as GameObject;
                go.transform.parent = icons[0].transform.parent;
                icons.Add(go.GetComponent<SpriteRenderer>());
            }
        }

        for (int i = 0; i < offerData.icons.Length; i++)
        {
            icons[i].gameObject.SetActive(true);
            // A null sprite entry keeps the icon visible with its previous sprite; only a missing
            // entry hides it.
            if (i < popupIcons.Length)
            {
                if (popupIcons[i] != null)
                {
                    icons[i].sprite = popupIcons[i];
                }
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
            icons[i].SetData(offerData.icons[i]);
        }


        for (int i = offerData.icons.Length; i < icons.Count; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < offerData.buttons.Length; i++)
        {
            // Slots beyond the button array are skipped, and slots without an action are hidden;
            // buttonActive is read without a bounds check for the rest.
            if (i >= buttons.Length || i >= buttonActions.Length)
            {
                if (i < buttons.Length)
                    buttons[i].button.gameObject.SetActive(false);
                continue;
            }
            else
            {
                buttons[i].button.gameObject.SetActive(true);
                // The button type comes from the offer data, not from a caller argument.
                buttons[i].button.type = offerData.buttons[i].type;


                buttons[i].button.script.SetGrayscale(!buttonActive[i]);
                buttons[i].button.script.btnEnabled = buttonActive[i];

                buttons[i].button.bg.transform.localScale = offerData.buttons[i].buttonBG.scale;
                buttons[i].button.bg.transform.localPosition = offerData.buttons[i].buttonBG.position;

                buttons[i].button.transform.localPosition = offerData.buttons[i].buttonPosition;

                buttons[i].button.btnText.display.SetData(offerData.buttons[i].buttonText);
                // A missing text entry falls back to the layout's default text for this button.
                if (i < buttonTexts.Length)
                {
                    buttons[i].button.SetButtonTextData(buttonTexts[i]);
                }
                else
                {
                    buttons[i].button.SetButtonText(offerData.buttons[i].buttonText.text);
                }

                // A null action keeps whatever action this slot held from an earlier call.
                if (buttonActions[i] != null)
                {
                    buttons[i].action = buttonActions[i];
                }

            }
        }

        for (int i = offerData.buttons.Length; i < buttons.Length; i++)
        {
            buttons[i].button.gameObject.SetActive(false);
        }

        // −1 means no preview and hides the render plane; any other value enables the offer camera
        // and loads that gun.
        if (previewGun == -1)
        {
            gunRTPlane.SetActive(false);
        }
        else
        {
            gunRTPlane.SetActive(true);

            gunOfferCamera.enabled = true;
            gunOfferCamera.SetupGun(previewGun);

        }

        // A null close action clears any previous one, so each setup sets closing behaviour
        // afresh.
        if (_closeAction != null)
        {
            customCloseAction = _closeAction;
        }
        else
        {
            customCloseAction = null;
        }
    }

    #region ButtonActions
    public void DoAction1()
    {
        // Runs the action stored on button 0 by the last SetupWithSize call, or by an earlier one
        // if that call passed null for this slot.
        buttons[0].action();
    }

    public void DoAction2()
    {
        buttons[1].action();
    }

    public void DoAction3()
    {
        buttons[2].action();
    }

    #endregion

    public void ClosePopup()
    {
        if (customCloseAction != null)
        {
            customCloseAction();
        }
        else
        {
            PopupHelper.ClosePopup();
        }
    }

    public void ClosePopupInGame()
    {
        ClosePopup();
    }
}
