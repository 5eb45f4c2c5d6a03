/*
 * Animates a slide-out item panel along local x between dragUIHiddenX and dragUIVisibleX, and
 * reports to the GameGUISlideButton when done. Each public call stops the running animation first,
 * so only one runs at a time and the new one resumes from where the panel is. The shared t is the
 * position between hidden (0) and visible (1).
 */
using UnityEngine;
using System.Collections;

public class ItemSliderAnim : MonoBehaviour
{
    public Transform dragUI;
    public GameGUISlideButton button;

    public float sliderAnimTime = 0.2f;
    public float sliderUseAnimTime = 0.1f;

    Coroutine sliderC;
    private bool isQuiting = false;
    public float dragUIHiddenX;
    public float dragUIVisibleX = -0.135f;
    private float t = 0;

    void OnApplicationQuit()
    {
        isQuiting = true;
    }

    public void SliderIn()
    {
        if (sliderC != null)
            StopCoroutine(sliderC);

        sliderC = StartCoroutine(SlideInC());
    }

    IEnumerator SlideInC()
    {
        var currentX = dragUI.localPosition.x;
        // t starts at the current x divided by the visible x: with visible at -0.135 and the panel
        // at -0.0675, t is 0.5.
        t = 1 - (dragUIVisibleX - currentX) / dragUIVisibleX;

        while (t < 1)
        {
            currentX = Mathf.Lerp(dragUIHiddenX, dragUIVisibleX, t);
            dragUI.SetXLocal(currentX);
            // t rises by deltaTime/sliderAnimTime, so 0.2 seconds cover the full range.
            t += Time.deltaTime / sliderAnimTime;
            yield return null;
        }

        dragUI.SetXLocal(dragUIVisibleX);
        button.SlideInCompleted();
    }

    public void SlideOut()
    {
        if (sliderC != null)
            StopCoroutine(sliderC);

        sliderC = StartCoroutine(SlideOutC());
    }

    public void UseAnim()
    {
        if (sliderC != null)
            StopCoroutine(sliderC);

        sliderC = StartCoroutine(UseItemC());
    }

    IEnumerator UseItemC()
    {
        var currentX = dragUI.localPosition.x;
        t = 1 - (dragUIVisibleX - currentX) / dragUIVisibleX;

        while (t > 0)
        {
            currentX = Mathf.Lerp(dragUIHiddenX, dragUIVisibleX, t);
            // This moves the button's main part instead of dragUI, and uses the shorter
            // sliderUseAnimTime.
            button.SetMainPartPosX(currentX);

            t -= Time.deltaTime / sliderUseAnimTime;

            yield return null;
        }

        // The end value is set exactly, since t usually overshoots 0.
        button.SetMainPartPosX(dragUIHiddenX);
        button.DeactivateSlider();
    }

    IEnumerator SlideOutC()
    {
        var currentX = dragUI.localPosition.x;
        t = 1 - (dragUIVisibleX - currentX) / dragUIVisibleX;

        while (t > 0)
        {
            currentX = Mathf.Lerp(dragUIHiddenX, dragUIVisibleX, t);
            dragUI.SetXLocal(currentX);
            t -= Time.deltaTime / sliderAnimTime;
            yield return null;
        }

        dragUI.SetXLocal(dragUIHiddenX);
        button.DeactivateSlider();
    }
}
