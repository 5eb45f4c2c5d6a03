/*
 * Lays out a generic popup from a PopupData layout plus per-call content. Both setup methods grow
 * the label and icon pools by cloning their first entry and show only the slots the layout and
 * content cover. They configure each inherited button's type, background, enabled state, text,
 * action and sign, then show or park a side purchase window. SetupWithSize takes StringData
 * content; Setup takes strings and has optional trailing arguments. Enable and Disable add and
 * remove a network-state handler. Clicks return through DoAction1 to DoAction3 and
 * ActionAdditional, and closing runs customCloseAction when set, else PopupHelper.ClosePopup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupGenericController : BasicPopupController
{
    public PopupHelper popupHelper;

    public int no;

    public GameObject mainWindow;

    /// <summary>
    /// Pools reused between setup calls; entry 0 of each list is the template cloned when a layout
    /// needs more slots, so neither list may be empty then.
    /// </summary>
    public List<StringIconLabel> labels = new List<StringIconLabel>();
    public List<SpriteRenderer> icons = new List<SpriteRenderer>();

    /// <summary>
    /// Optional side window; when it is null the main window is always centred.
    /// </summary>
    public AdditionalWindowDataController additionalWindowsController;

    public StringIconLabel timerLabel;

    public PopupButton closeButton;

    private int[] internetBaseButtons;

    /// <summary>
    /// Content arrays (buttonActions, popupsTexts, buttonTexts, buttonsType, signTexts,
    /// buttonActive) are read by slot index against the layout. buttonActive must have an entry for
    /// every button that passes the action check, since it is read without a bounds check.
    /// </summary>
    public virtual void SetupWithSize(PopupData popupData, string _popupID,
            PopupButtonAction[] buttonActions, StringData[] popupsTexts, StringData[] buttonTexts,
            Button.ButtonType[] buttonsType,
            StringData[] signTexts, Sprite[] popupIcons, Sprite[] signIcons,bool[] buttonActive,
            Sprite additionalWindowsItemSprite, Sprite additionalWindowsAmountSprite, StringData additionalWindowItemAmount,
            StringData additionalWindowPriceText, PopupButtonAction additionalWindowAction, bool iapWindowActive, System.Action _closeAction)
    {
        popupID = _popupID;

        // Clones keep the template's parent so they sit in the same layout; e.g. 2 labels and 4
        // layout texts add 2 clones at indexes 2 and 3.
        if (labels.Count < popupData.texts.Length)
        {
            for (int i = labels.Count; i < popupData.texts.Length; i++)
            {
                GameObject go = GameObject.Instantiate(labels[0].gameObject) as GameObject;
                go.transform.parent = labels[0].transform.parent;
                labels.Add(go.GetComponent<StringIconLabel>());
            }
        }

        for (int i = 0; i < popupData.texts.Length; i++)
        {
            labels[i].gameObject.SetActive(true);
            // Here the layout data is applied before the content text, whereas Setup applies the
            // text first and the layout data after.
            labels[i].SetData(popupData.texts[i]);
            // A label the layout defines is still hidden when its content entry is null or
            // missing; e.g. 4 layout texts and 3 contents hide label 3.
            if (i < popupsTexts.Length)
            {
                if (popupsTexts[i] == null)
                {
                    labels[i].gameObject.SetActive(false);
                }
                else
                {
                    labels[i].ReplaceIconTagInString(popupsTexts[i]);
                }
            }
            else
            {
                labels[i].gameObject.SetActive(false);
            }
        }

        // Hides pooled labels left over from a larger earlier layout.
        for (int i = popupData.texts.Length; i < labels.Count; i++)
        {
            labels[i].gameObject.SetActive(false);
        }

        // Icons use the same clone-from-entry-0 growth as labels.
        if (icons.Count < popupData.icons.Length)
        {
            for (int i = icons.Count; i < popupData.icons.Length; i++)
            {
                GameObject go = GameObject.Instantiate(icons[0].gameObject) as GameObject;
                go.transform.parent = icons[0].transform.parent;
                icons.Add(go.GetComponent<SpriteRenderer>());
            }
        }

        // With popupIcons null, the icons the layout covers keep their previous sprite and
        // visibility; only the surplus-hiding loop below still runs.
        if (popupIcons != null)
        {
            for (int i = 0; i < popupData.icons.Length; i++)
            {
                icons[i].gameObject.SetActive(true);

                if (i < popupIcons.Length)
                {
                    icons[i].sprite = popupIcons[i];
                }
                else
                {
                    icons[i].gameObject.SetActive(false);
                }
                // Layout data is applied even to an icon just hidden for lack of a sprite.
                icons[i].SetData(popupData.icons[i]);
            }
        }


        // Icons beyond the layout's count are hidden whatever popupIcons holds.
        for (int i = popupData.icons.Length; i < icons.Count; i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < popupData.buttons.Length; i++)
        {
            // Slots beyond the button array are skipped, and slots without an action are hidden;
            // e.g. a 3-button layout with 3 buttons and 2 actions hides button 2.
            if (i >= buttons.Length || i >= buttonActions.Length)
            {
                if (i < buttons.Length)
                    buttons[i].button.gameObject.SetActive(false);
                continue;
            }
            else
            {
                buttons[i].button.gameObject.SetActive(true);

                // A missing type entry falls back to Normal. The background sprite below is chosen
                // from the layout's own button type, a separate field from this one.
                if (buttons == null || i >= buttonsType.Length)
                {
                    buttons[i].button.type = Button.ButtonType.Normal; 
                }else
                {
                    buttons[i].button.type = buttonsType[i];
                }

                // Share buttons keep their current background sprite, scale and position.
                switch (popupData.buttons[i].type)
                {
                    case Button.ButtonType.Normal:
                    case Button.ButtonType.Green:
                        buttons[i].button.bg.sprite = SpriteManager.GetButtonBG(popupData.buttons[i].type);
                        buttons[i].button.bg.transform.localScale = popupData.buttons[i].buttonBG.scale;
                        buttons[i].button.bg.transform.localPosition = popupData.buttons[i].buttonBG.position;
                        break;
                    case Button.ButtonType.Video:
                        buttons[i].button.bg.sprite = SpriteManager.GetButtonBG(popupData.buttons[i].type);
                        buttons[i].button.script.SetGrayscale(!buttonActive[i]);
                        buttons[i].button.script.btnEnabled = buttonActive[i];
                        buttons[i].button.bg.transform.localScale = popupData.buttons[i].buttonBG.scale;
                        buttons[i].button.bg.transform.localPosition = popupData.buttons[i].buttonBG.position;
                        break;
                    case Button.ButtonType.Share:
                        break;
                }

                // Grayscale and enabled state come from buttonActive for every button type, after
                // the switch.
                buttons[i].button.script.SetGrayscale(!buttonActive[i]);
                buttons[i].button.script.btnEnabled = buttonActive[i];
                buttons[i].button.transform.localPosition = popupData.buttons[i].buttonPosition;

                // Layout text settings are applied first; then the caller's text wins, or else the
                // layout's default text is used.
                buttons[i].button.btnText.SetData(popupData.buttons[i].buttonText);
                if (i < buttonTexts.Length)
                {
                    buttons[i].button.SetButtonTextData(buttonTexts[i]);
                }
                else
                {
                    buttons[i].button.SetButtonText(popupData.buttons[i].buttonText.text);
                }                
                    
                buttons[i].button.script.animType = popupData.buttons[i].animationType;
                // A null action keeps whatever action this slot held from an earlier call.
                if (buttonActions[i] != null)
                {
                    buttons[i].action = buttonActions[i];
                }

                // A sign shows only when the layout enables it and a non-null sign text exists for
                // that slot; otherwise it is hidden.
                if (popupData.buttons[i].sign.isEnabled && i < signTexts.Length && signTexts[i]!=null)
                {
                    buttons[i].sign.gameObject.SetActive(true);
                    buttons[i].sign.BG.SetData(popupData.buttons[i].sign.signSprite);
                    buttons[i].sign.text.SetData(popupData.buttons[i].sign.text);
                    if (i < signTexts.Length)
                    {
                        buttons[i].sign.text.ReplaceIconTagInString(signTexts[i]);
                    }
                    else
                    {
                        buttons[i].sign.text.ReplaceIconTagInString(popupData.buttons[i].sign.text.text);
                    }

                }
                else
                {
                    buttons[i].sign.gameObject.SetActive(false);
                }
            }
        }

        // Buttons past the layout's count are hidden.
        for (int i = popupData.buttons.Length; i < buttons.Length; i++)
        {
            buttons[i].button.gameObject.SetActive(false);
        }



        // The side window needs the controller, the layout flag and iapWindowActive together. The
        // main window then shifts to x −0.33 and the side window sits beside it at x 0.77.
        if (additionalWindowsController != null && popupData.additionalWindow.isEnabled && iapWindowActive)
        {
            mainWindow.transform.localPosition = new Vector3(-0.33f, 0, 0);
            additionalWindowsController.transform.localPosition = new Vector3(0.77f, 0.005f, 0);
            additionalWindowsController.gameObject.SetActive(true);

            additionalWindowsController.amountTextMesh.SetData(popupData.additionalWindow.amount);
            additionalWindowsController.amountTextMesh.ReplaceIconTagInString(additionalWindowItemAmount);

            // Price text is filled here from additionalWindowPriceText; Setup has no price
            // argument and leaves this label as it was.
            additionalWindowsController.priceTextMesh.SetData(popupData.additionalWindow.price);
            additionalWindowsController.priceTextMesh.ReplaceIconTagInString(additionalWindowPriceText);

            additionalWindowsController.itemIcon.sprite = additionalWindowsItemSprite;
            additionalWindowsController.itemIcon.SetData(popupData.additionalWindow.sprite);
            // Stored for ActionAdditional to invoke on click.
            additionalWindowsController.action = additionalWindowAction;


        }
        else
        {
            // Without the side window, the main window is recentred and the side window is moved
            // to x 1 and hidden.
            mainWindow.transform.localPosition = new Vector3(0, 0, 0);
            if (additionalWindowsController != null)
            {
                additionalWindowsController.transform.localPosition = new Vector3(1f, 0.005f, 0);
                additionalWindowsController.gameObject.SetActive(false);
            }
        }

        // Unlike PopupController, a null close action clears any previous one, so each call sets
        // closing behaviour afresh.
        if (_closeAction != null)
        {
            customCloseAction = _closeAction;
        }
        else
        {
            customCloseAction = null;
        }

        // Re-enables the close button each time the popup is set up.
        if (closeButton != null)
            closeButton.btnEnabled = true;
    }

    /// <summary>
    /// Plain-string counterpart of SetupWithSize with optional trailing arguments and no
    /// side-window price text. Empty strings as well as null hide a label or sign. The caller's
    /// text is applied before the layout display data.
    /// </summary>
    public virtual void Setup(PopupData popupData,string _popupID,
            PopupButtonAction[] buttonActions, string[] popupsTexts, string[] buttonTexts,
            Button.ButtonType[] buttonsType,
            string[] signTexts, Sprite[] popupIcons, Sprite[] signIcons, bool[] buttonActive,
            Sprite additionalWindowsItemSprite = null, Sprite additionalWindowsAmountSprite = null, string additionalWindowItemAmount = null,
            PopupButtonAction additionalWindowAction = null, bool iapWindowActive = false, System.Action _closeAction = null)
    {
        popupID = _popupID;

        if (labels.Count < popupData.texts.Length)
        {
            for(int i = labels.Count; i<popupData.texts.Length; i++)
            {
                GameObject go = GameObject.Instantiate(labels[0].gameObject) as GameObject;
                go.transform.parent = labels[0].transform.parent;
                labels.Add(go.GetComponent<StringIconLabel>());
            }
        }

        for(int i = 0; i<popupData.texts.Length;i++)
        {
            labels[i].gameObject.SetActive(true);
            if (i <popupsTexts.Length)
            {
                
                // Null and empty strings both hide the label.
                if (string.IsNullOrEmpty(popupsTexts[i]))
                {
                    labels[i].gameObject.SetActive(false);
                }
                else
                {
                    labels[i].ReplaceIconTagInString(popupsTexts[i]);
                }
            }
            else
            {
                labels[i].gameObject.SetActive(false);
            }
            // Display settings from the layout are applied after the text has been set.
            labels[i].display.SetData(popupData.texts[i]);
        }

        // Hides pooled labels left over from a larger earlier layout.
        for(int i = popupData.texts.Length;i<labels.Count;i++)
        {
            labels[i].gameObject.SetActive(false);
        }

        if (icons.Count < popupData.icons.Length)
        {
            for(int i = icons.Count; i<popupData.icons.Length;i++)
            {
                GameObject go = GameObject.Instantiate(icons[0].gameObject) as GameObject;
                go.transform.parent = icons[0].transform.parent;
                icons.Add(go.GetComponent<SpriteRenderer>());
            }
        }

        // As in SetupWithSize, a null popupIcons leaves the layout's icons untouched.
        if (popupIcons != null)
        {
            for (int i = 0; i < popupData.icons.Length; i++)
            {
                icons[i].gameObject.SetActive(true);

                if (i < popupIcons.Length)
                {
                    icons[i].sprite = popupIcons[i];
                }
                else
                {
                    icons[i].gameObject.SetActive(false);
                }
                icons[i].SetData(popupData.icons[i]);
            }
        }
        

        for(int i = popupData.icons.Length;i<icons.Count;i++)
        {
            icons[i].gameObject.SetActive(false);
        }

        for(int i = 0 ; i<popupData.buttons.Length;i++)
        {
            // Same skip and hide rule as SetupWithSize: no button or no action for the slot means
            // it is not shown.
            if (i >= buttons.Length || i >= buttonActions.Length)
            {
                if (i < buttons.Length)
                    buttons[i].button.gameObject.SetActive(false);
                continue;
            }
            else
            {
                buttons[i].button.gameObject.SetActive(true);

                if (buttons == null || i >= buttonsType.Length)
                {
                    buttons[i].button.type = Button.ButtonType.Normal;
                }else
                {
                    buttons[i].button.type = buttonsType[i];
                }

                switch (popupData.buttons[i].type)
                {
                    case Button.ButtonType.Normal:
                    case Button.ButtonType.Green:
						buttons[i].button.bg.sprite = SpriteManager.GetButtonBG(popupData.buttons[i].type);
                        buttons[i].button.bg.transform.localScale = popupData.buttons[i].buttonBG.scale;
                        buttons[i].button.bg.transform.localPosition = popupData.buttons[i].buttonBG.position;
                        break;
                    case Button.ButtonType.Video:
						buttons[i].button.bg.sprite = SpriteManager.GetButtonBG(popupData.buttons[i].type);
                        buttons[i].button.script.SetGrayscale(!buttonActive[i]);
                        buttons[i].button.script.btnEnabled = buttonActive[i];
                        buttons[i].button.bg.transform.localScale = popupData.buttons[i].buttonBG.scale;
                        buttons[i].button.bg.transform.localPosition = popupData.buttons[i].buttonBG.position;
                        break;
                    case Button.ButtonType.Share:
                        break;
                }

                buttons[i].button.script.SetGrayscale(!buttonActive[i]);
                buttons[i].button.script.btnEnabled = buttonActive[i];
                buttons[i].button.transform.localPosition = popupData.buttons[i].buttonPosition;
                // A missing text entry falls back to the layout's default text for this button.
                if (i < buttonTexts.Length)
                {
                    buttons[i].button.SetButtonText(buttonTexts[i]);
                }
                else
                {
                    buttons[i].button.SetButtonText(popupData.buttons[i].buttonText.text);
                }
                // Animation type goes through SetAnimType here instead of being assigned directly.
                buttons[i].button.script.SetAnimType(popupData.buttons[i].animationType);
                buttons[i].button.btnText.display.SetData(popupData.buttons[i].buttonText);
                if (buttonActions[i] != null)
                {
                    buttons[i].action = buttonActions[i];
                }

                // An empty sign text hides the sign just as a null one does.
                if (popupData.buttons[i].sign.isEnabled && i < signTexts.Length && !string.IsNullOrEmpty(signTexts[i]))
                {
                    buttons[i].sign.gameObject.SetActive(true);
                    buttons[i].sign.BG.SetData(popupData.buttons[i].sign.signSprite);
                    if (i < signTexts.Length)
                    {
                        buttons[i].sign.text.ReplaceIconTagInString(signTexts[i]);
                    }
                    else
                    {
                        buttons[i].sign.text.ReplaceIconTagInString(popupData.buttons[i].sign.text.text);
                    }
                    // The sign's layout display data is applied after its text.
                    buttons[i].sign.text.display.SetData(popupData.buttons[i].sign.text);
                }
                else
                {
                    buttons[i].sign.gameObject.SetActive(false);
                }
            }
        }

        for (int i = popupData.buttons.Length; i < buttons.Length; i++)
        {
            buttons[i].button.gameObject.SetActive(false);
        }
             
        // Only the amount text and item icon are filled here; the price label keeps whatever it
        // showed before.
        if (additionalWindowsController != null && popupData.additionalWindow.isEnabled && iapWindowActive)
        {
            mainWindow.transform.localPosition = new Vector3(-0.33f, 0, 0);
            additionalWindowsController.transform.localPosition = new Vector3(0.77f, 0.005f, 0);
            additionalWindowsController.gameObject.SetActive(true);

            additionalWindowsController.amountTextMesh.ReplaceIconTagInString(additionalWindowItemAmount);
            additionalWindowsController.amountTextMesh.display.SetData(popupData.additionalWindow.amount);

            additionalWindowsController.itemIcon.sprite = additionalWindowsItemSprite;
            additionalWindowsController.itemIcon.SetData(popupData.additionalWindow.sprite);
            additionalWindowsController.action = additionalWindowAction;
        }
        else
        {
            mainWindow.transform.localPosition = new Vector3(0, 0, 0);
            if (additionalWindowsController != null)
            {
                additionalWindowsController.transform.localPosition = new Vector3(1f, 0.005f, 0);
                additionalWindowsController.gameObject.SetActive(false);
            }
        }

        // A null close action clears any previous one.
        if (_closeAction != null)
        {
            customCloseAction = _closeAction;
        }
        else
        {
            customCloseAction = null;
        }

        if (closeButton != null)
            closeButton.btnEnabled = true;
    }


    #region ButtonActions
    /// <summary>
    /// Runs the action stored on button 0 by the last setup call, or by an earlier one if that call
    /// passed null for this slot.
    /// </summary>
    public void DoAction1()
    {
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

    

    /// <summary>
    /// additionalWindowsController must be non-null here, unlike in the setup methods, which check
    /// it.
    /// </summary>
    public void ActionAdditional()
    {
        if (additionalWindowsController.action != null)
        {
            additionalWindowsController.action();
        }
    }

    private void RefreshVideoButtonState(bool state)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].button.type == Button.ButtonType.Video)
            {
            }
        }
    }

    public void UpdateTimer(int gunNo, float timeLeft)
    {
    }

    public override void Disable()
    {
        // Removes the handler Enable added, so the popup stops receiving network changes while
        // disabled.
        Global.OnNetworkStateChanged -= RefreshVideoButtonState;
    }

    /// <summary>
    /// Subscribes after base.Enable runs; Disable must remove the same handler to keep the
    /// subscription balanced.
    /// </summary>
    public override void Enable()
    {
        base.Enable();
        Global.OnNetworkStateChanged += RefreshVideoButtonState;
    }

    public void ClosePopup()
    {
        // Plays the sound first, then runs the custom close action if one was set by the last
        // setup call, else the default close.
        SoundManager.Instance.PlayVerticalMove();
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
