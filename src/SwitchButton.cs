/*
 * Two-state toggle for music, sound, or the flag stored in PlayerPrefs under dontAskMe1, activated
 * by tapping or through FlowManager navigation. On enable it registers with FlowManager and reads
 * the current value. Each press flips the value, writes it back to Options or PlayerPrefs, and
 * updates the sprite, the pointer position and the on/off label. In the on state the pointer sits
 * at rightPosition and spriteOn is shown.
 */
using UnityEngine;

public class SwitchButton : AbstractButton, IClickable, IFlowItem
{
    public enum SwitchButtonType
    {
        Music,
        Sound,
        Dontsask
    }

    public Vector3 leftPosition;
    public Vector3 rightPosition;

    public SwitchButtonType type;
    public bool isOn;

    public Transform pointer;
    public StringLabel text;

    public SpriteRenderer switchSprite;
    public Sprite spriteOn;
    public Sprite spriteOff;
    public int priority;
    public int areaNo;

    public Vector3 selectionOffset;
    public bool canDeselect = true;

    public int GetFlowArea()
    {
        return areaNo;
    }

    private void StartFlash()
    {
    }

    private void StopFlash()
    {
    }


    protected virtual void OnEnable()
    {
        FlowManager.RegisterItem(this);

        switch (type)
        {
        case SwitchButtonType.Music:
            isOn = Options.musicOn;
            break;

        case SwitchButtonType.Sound:
            isOn = Options.soundOn;
            break;
        case SwitchButtonType.Dontsask:
            // Any nonzero stored value counts as on; a missing key reads as 0, which is off.
            isOn = PlayerPrefs.GetInt("dontAskMe1", 0) == 0 ? false : true;
            break;
        }

        // The visuals are set from the value just read, so the switch matches the saved setting
        // each time it is enabled.
        if (isOn)
        {
            switchSprite.sprite = spriteOn;
            pointer.localPosition = rightPosition;
        }
        else
        {
            switchSprite.sprite = spriteOff;
            pointer.localPosition = leftPosition;
        }

        text.RefreshWithId(isOn ? "other_on" : "other_off");
    }

    protected virtual void OnDisable()
    {
        FlowManager.DeregisterItem(this);
    }

    public virtual void Select()
    {
        StartFlash();
    }

    public virtual void Deselect()
    {
        StopFlash();
    }

    protected virtual void Pressed()
    {
        // The switch sound plays before the value flips.
        PersistentSingleton<SoundManager>.Instance.PlayButtonSwitch();

        isOn = !isOn;

        switch (type)
        {
        case SwitchButtonType.Music:
            Options.musicOn = isOn;
            break;

        case SwitchButtonType.Sound:
            Options.soundOn = isOn;
            break;
        case SwitchButtonType.Dontsask:
            int dontAsk = isOn ? 1 : 0;
            PlayerPrefs.SetInt("dontAskMe1", dontAsk);
            // Save writes the preference to disk at once rather than waiting for application quit.
            PlayerPrefs.Save();
            break;
        }

        if (isOn)
        {
            switchSprite.sprite = spriteOn;
            pointer.localPosition = rightPosition;
        }
        else
        {
            switchSprite.sprite = spriteOff;
            pointer.localPosition = leftPosition;
        }
        
        text.RefreshWithId(isOn ? "other_on" : "other_off");
    }

    /// <summary>
    /// Toggles when input is enabled. It returns true only if it toggled and canDeselect is set;
    /// when input is disabled it returns false and nothing changes.
    /// </summary>
    public virtual bool Accept()
    {
        if (CanClick())
        {
            Pressed();
            if (canDeselect)
            {
                return true;
            }
        }

        return false;
    }

    public override void OnClick(Vector2 touchPos)
    {
        if (CanClick())
        {
            Pressed();
        }
    }

    public override void OnTouchDrag(Vector2 pos)
    {
    }

    public override void OnRelease(Vector2 touchPos)
    {
    }

    /// <summary>
    /// The only gate is Global.inputEnabled; there is no per-frame, cooldown or animation check as
    /// in the other buttons.
    /// </summary>
    public bool CanClick()
    {
        if (!Global.inputEnabled)
            return false;

        return true;
    }

    public virtual bool IsInteractable()
    {
        return true;
    }

    public Vector2 GetFlowPos()
    {
        // transform.position plus the offset is a Vector3, and the return drops z.
        return transform.position + selectionOffset;
    }

    public int GetFlowPriority()
    {
        return priority;
    }

    public void Drag(Vector3 dir)
    {
    }

    public bool CanDeselect()
    {
        return canDeselect;
    }

    public override string ToString()
    {
        return "[SWITCH BUTTON] " + transform.GetFullPath();
    }
}
