using UnityEngine;

/// <summary>
/// Klasa z ktorej dziedziczy slider
/// </summary>
public class Slider : BasicSlider
{
    /// <summary>
    /// Referencja do animacji
    /// </summary>
    public Roller roller;

    /// <summary>
    /// Ostatni indeks pozycji wypelniony przedmiotem
    /// </summary>
    public int lastElement;

    /// <summary>
    /// Czy nastapil toch
    /// </summary>
    public bool touched = false;

    public float rollerSpeed = 10;

    public override void OnTouchDrag(Vector2 touchPos)
    {

        // Finger movement on the bar is scaled by rollerSpeed plus the roller's extra speed, and
        // the direction is opposite to the bar's.
        roller.actualPosition += (lastPos - cam.ScreenToWorldPoint(touchPos).x) * (rollerSpeed + roller.roolSpeedDif);
        roller.Roll();
        lastPos = (cam.ScreenToWorldPoint(touchPos).x - cam.transform.position.x) * speed;
        lastPos = Mathf.Clamp(lastPos, s1, s2);
        // The bar handle stays between s1 and s2 however far the finger moves.
        SetStartPosition(lastPos);

    }

    /// <summary>
    /// Obsluga kilkniecia
    /// </summary>
    public override void OnClick(Vector2 touchPos)
    {
        touched = true;
        roller.actualPosition += (lastPos - cam.ScreenToWorldPoint(touchPos).x) * (rollerSpeed + roller.roolSpeedDif);
        roller.Roll();


        lastPos = (cam.ScreenToWorldPoint(touchPos).x - cam.transform.position.x) * speed;
        lastPos = Mathf.Clamp(lastPos, s1, s2);
        SetStartPosition(lastPos);

    }

    /// <summary>
    /// Obsluga puszczenia
    /// </summary>
    /// <param name="touchPos"></param>
    public override void OnRelease(Vector2 touchPos)
    {
        touched = false;

    }

    /// <summary>
    /// Ustawianie pozycji na f
    /// </summary>
    /// <param name="f"></param>
    public void SetPosition(float f)
    {
        Init();
        if (!touched)
        {
            // Maps the roller range 0..(lastElement+3-GetMaxPos) onto s1..s2. lastElement is
            // negative, so 10 items with GetMaxPos 0 gives 0..-7. While it is being touched the
            // handle follows the finger instead.
            sliderPos.x = GlobalHelper.ConvertRange(0, (lastElement + 3) - roller.GetMaxPos(), s1, s2, f);
            t.localPosition = sliderPos;
        }
    }

    /// <summary>
    /// Obsluga przeciagania slidera
    /// </summary>
    /// <param name="dir"></param>
    public override void Drag(Vector3 dir)
    {
        if (IsInteractable())
        {
            // Keyboard or pointer drag moves both roller and handle, with the roller going the
            // opposite way.
            roller.actualPosition += dir.x * -dragSpeed * (rollerSpeed + roller.roolSpeedDif);
            roller.Roll();
            lastPos += dir.x * dragSpeed;
            lastPos = Mathf.Clamp(lastPos, s1, s2);
            SetStartPosition(lastPos);
        }
    }

    public override string ToString()
    {
        return "[SLIDER] " + transform.GetFullPath();
    }
}
