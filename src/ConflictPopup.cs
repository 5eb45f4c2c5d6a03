/*
 * Shows a conflict popup built from plain strings. Setup fills the label list and hides any label
 * whose text is empty or missing. It then turns on, enables, labels and wires the inherited
 * buttons, and hides those that lack a text or an action. DoAction1 to DoAction3 call the action
 * stored on buttons 0 to 2, so Setup must run first. ClosePopup prefers customCloseAction over
 * PopupHelper.ClosePopup.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConflictPopup : BasicPopupController
{
    public GameObject mainWindow;

    public List<StringIconLabel> labels = new List<StringIconLabel>();

    public virtual void Setup(PopupButtonAction[] buttonActions,string[] popupsTexts, string[] buttonTexts)
    {
        // Text i goes into label i, so the label list needs at least as many entries as
        // popupsTexts.
        for (int i = 0; i < popupsTexts.Length; i++)
        {
            labels[i].gameObject.SetActive(true);
            if (i < popupsTexts.Length)
            {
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
        }

        // Labels past the last text stay hidden; e.g. 2 texts and 4 labels hide labels 2 and 3.
        for (int i = popupsTexts.Length; i < labels.Count; i++)
        {
            labels[i].gameObject.SetActive(false);
        }


        for (int i = 0; i < buttonTexts.Length; i++)
        {
            // A button index with no matching action is hidden and skipped, so three button texts
            // with two actions leave button 2 hidden.
            if (i >= buttons.Length || i >= buttonActions.Length)
            {
                if (i < buttons.Length)
                    buttons[i].button.gameObject.SetActive(false);
                continue;
            }
            else
            {
                buttons[i].button.gameObject.SetActive(true);
                buttons[i].button.script.btnEnabled = true;
                buttons[i].button.btnText.UpdateText(buttonTexts[i]);
            }

            // A null action keeps whatever action this button slot held from an earlier call.
            if (buttonActions[i] != null)
            {
                buttons[i].action = buttonActions[i];
            }
        }

        for (int i = buttonTexts.Length; i < buttons.Length; i++)
        {
            buttons[i].button.gameObject.SetActive(false);
        }
    }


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

    public void ClosePopup()
    {
        if(customCloseAction != null)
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
