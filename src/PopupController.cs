/*
 * A popup driven by StringData. Setup fills the labels, sets the inherited popupButtons' texts,
 * keeps the action array that DoAction1 to DoAction3 call by index, and may set a custom close
 * action. SetButtonStatus then activates or deactivates buttons one by one, and ClosePopup plays a
 * sound before closing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupController : BasicPopupController
{
    /// <summary>
    /// Taken whole from Setup, so DoActionN runs entry N−1 of the array last passed in.
    /// </summary>
    System.Action[] buttonActions;

    public List<StringLabel> labels = new List<StringLabel>();

    public void DoAction1()
    {
        buttonActions[0]();
    }

    public void DoAction2()
    {
        buttonActions[1]();
    }

    public void DoAction3()
    {
        buttonActions[2]();
    }

    public void Setup(StringData[] popupsTexts, StringData[] buttonTexts, System.Action[] buttonActions, System.Action closeAction = null)
    {
        // A null popupsTexts leaves every label as it was; otherwise a null entry, or a label past
        // the end of the texts, is hidden.
        if (popupsTexts != null)
        {
            for (int i = 0; i < labels.Count; i++)
            {
                labels[i].gameObject.SetActive(true);
                if (i < popupsTexts.Length)
                {
                    if (popupsTexts[i] == null)
                    {
                        labels[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        labels[i].UpdateTextAndSize(popupsTexts[i]);
                    }
                }
                else
                {
                    labels[i].gameObject.SetActive(false);
                }
            }
        }

        // Text i goes to popupButtons[i], so there must be at least as many popup buttons as
        // button texts.
        for (int i = 0; i < buttonTexts.Length; i++)
        {
            if (i < buttonTexts.Length)
            {
                popupButtons[i].SetButtonTextData(buttonTexts[i]);
            }
        }

        this.buttonActions = buttonActions;

        // A null closeAction keeps any custom close action set by an earlier call.
        if (closeAction != null)
        {
            customCloseAction = closeAction;
        }
    }

    public void SetButtonStatus(bool[] buttonState)
    {
        if (buttonState != null)
        {
            for (int i = 0; i < buttonState.Length; i++)
            {
                // Flags past the number of popupButtons are ignored; e.g. four flags with three
                // buttons set only buttons 0 to 2.
                if (i < popupButtons.Count)
                {
                    if (buttonState[i])
                    {
                        popupButtons[i].Activate();
                    }
                    else
                    {
                        popupButtons[i].Deactivate();
                    }
                }
            }
        }
    }

    public void ClosePopup()
    {
        // The sound plays before either close path runs.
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
