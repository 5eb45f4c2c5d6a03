/*
 * Zoom knob control. Dragging feeds the vertical touch value to RotateKnob, which scales it by the
 * gun's zoom-speed modifier and asks the GunController to zoom. When that returns false,
 * onValueChange listeners get the change and the two knob sprites step through their frames.
 * SetZoomValue shows the current zoom as text.
 */
using UnityEngine;
using System;
using MIVEFEN.ProjectModificators;

public class ZoomKnob : AbstractButton, IClickable
{
    public SpriteRenderer knob1;
    public SpriteRenderer knob2;
    public Collider2D collider;

    public Sprite[] knob1Anims;
    public Sprite[] knob2Anims;

    private float animTime = 0;

    public float animSpeed;

    public GunController gunHandler;
    public StringLabel zoomValue;
    public Action<float> onValueChange;

    public void RotateKnob(float delta)
    {
        if (Weapon.instance == null)
            return;

        // The modifier key includes the gun ID, and the value is divided by 40.
        var mod = ModificatorsManager.Instance.GetFloat("Gun_Zoom_Speed_" + Weapon.instance.gun.gunID)/40.0f;

        float actualDelta = delta * mod;

        if (!gunHandler.ZoomWithJoystick(actualDelta))
        {
            if (onValueChange != null)
                onValueChange(actualDelta);

            animTime += delta * animSpeed;

            // animTime is kept in a 0 to 100 cycle, and the index maps it onto the frames. For
            // example, 250 becomes 50, which with 8 frames gives frame 4. knob2Anims needs at
            // least as many frames as knob1Anims.
            if (animTime > 100)
                animTime %= 100;
            else if (animTime < 0)
                animTime = 100 + (-animTime) % 100;

            int i = (int)((animTime % 100) / 100 * knob1Anims.Length);

            knob1.sprite = knob1Anims[i];
            knob2.sprite = knob2Anims[i];
        }
    }

    void OnEnable()
    {
        if (Weapon.instance != null)
        {
            SetZoomValue(Weapon.instance.CurrentZoom);
        }
    }

    public void SetZoomValue(float value)
    {
        // Rounded to one decimal, then shown with two, so 3.47 becomes "3.50X".
        float trulyCurrentZoomValue = Mathf.Round(value * 10) / 10.0f;

        if (Mathf.Approximately(trulyCurrentZoomValue, 10f))
        {
            zoomValue.UpdateText("10.00X");
        }

        if (trulyCurrentZoomValue < 10f)
        {
            zoomValue.UpdateText(trulyCurrentZoomValue.ToString("N2") + "X");
        }
        else
        {
            zoomValue.UpdateText(trulyCurrentZoomValue.ToString("N2") + "X");
        }
    }

    private bool CanClick()
    {
        // Requires no popup animating, input and game control on, the button enabled and the
        // weapon zoomed.
        return PopupHelper.popupAnimationCount <= 0 && Global.inputEnabled && GameController.inGameControlActive && this.btnEnabled && Weapon.instance.zoomStatus == ZoomStatus.Zoomed;
    }

    public override void OnClick(Vector2 touchPos)
    {
        if (CanClick())
        {
            TutorialPart();
        }
    }

    void TutorialPart()
    {
        // A click sends a zero change, which only notifies listeners.
        if (onValueChange != null)
            onValueChange(0);
    }

    public override void OnTouchDrag(Vector2 pos)
    {
        if (CanClick())
        {
            RotateKnob(pos.y);
        }
    }

    public override void OnRelease(Vector2 touchPos)
    {
    }
}
