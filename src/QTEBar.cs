/*
 * Drives a QTE progress bar in one of two modes. In multi-tap, each MoveTowards adds clickForce
 * while Update drains progress at a rate shaped by a curve. In single-tap, Update fills the bar
 * steadily. smoothValue follows progress through SmoothDamp and is tested against the pass window.
 * The bar turns white once smoothValue reaches passSectionStartPos.
 */
using UnityEngine;

public class QTEBar : MonoBehaviour
{

    public bool singleTapActive;
    public bool multiTapActive;

    private float progress;
    public SpriteRenderer barRenderer;

    public AnimationCurve forceCurve;
    public float clickForce;
    
    public float descreaseSpeed = 2;
    public float smoothValue;
    /// <summary>
    /// Progress can exceed 1 up to this cap, while the bar's shader value is clamped to 0..1.
    /// </summary>
    public float maxProgress  = 1.1f;
    public float damp = 0.1f;
    private float vel;
    
    public Transform passSectionStart;
    public Transform passSectionEnd;

    private float _passSectionStartPos;

    public float passSectionStartPos
    {
        get { return _passSectionStartPos; }
        set
        {
            _passSectionStartPos = value;
            // The marker's local x is half the section value; for example, 0.8 places it at 0.4.
            passSectionStart.SetXLocal(_passSectionStartPos / 2);
        }
    }
    
    private float _passSectionEndPos;
    
    public float passSectionEndPos
    {
        get { return _passSectionEndPos; }
        set
        {
            _passSectionEndPos = value;
            passSectionEnd.SetXLocal(_passSectionEndPos / 2);
        }
    }


    public void MoveTowards()
    {
        AddForce(clickForce);
    }
    
    public Color normalColor;

    public void Hide()
    {
        Reset();
        gameObject.SetActive(false);
    }
    
    public void Reset()
    {
        smoothValue = 0f;
        progress = 0;
        barRenderer.material.SetFloat("_Progress", Mathf.Clamp01(smoothValue));
        // smoothValue is 0 here, so the bar is white only if passSectionStartPos is 0 or less.
        barRenderer.material.color = smoothValue >= passSectionStartPos ? Color.white : normalColor;
        ScaleTimer(1f);

        singleTapActive = false;
        multiTapActive = false;

    }

    internal void StartMultiTap(float successValue)
    {
        gameObject.SetActive(true);
        singleTapActive = false;
        multiTapActive = true;
        // An end of 200 is beyond maxProgress, so in multi-tap only the start bound decides
        // success.
        passSectionEndPos = 200f;
        passSectionStartPos = successValue;
    }

    internal void StartSingleTap(float startPos, float endPos)
    {
        // The timer bar starts with a scale of 0 in single-tap mode.
        ScaleTimer(0f);
        gameObject.SetActive(true);
        singleTapActive = true;
        multiTapActive = false;
        passSectionStartPos = startPos;
        passSectionEndPos = endPos;
    }

    public Transform timerBar;
    
    public void AddForce(float amount)
    {
        progress += amount;
        if (progress < 0)
        {
            progress = 0;
        }
        if (progress > maxProgress)
        {
            progress = maxProgress;
        }
        // vel carries between calls. Because Update calls this every frame while a mode is active,
        // the smoothing tracks frames as well as taps.
        smoothValue = Mathf.SmoothDamp(smoothValue, progress, ref vel, damp);
        barRenderer.material.SetFloat("_Progress", Mathf.Clamp01(smoothValue));
        barRenderer.material.color = smoothValue >= passSectionStartPos ? Color.white : normalColor;
    }

    public void ScaleTimer(float scale)
    {
        var localScale = timerBar.localScale;
        localScale.x = scale;
        timerBar.localScale = localScale;
    }
    
    private void Update()
    {
        if (multiTapActive)
        {
            // The drain per second is descreaseSpeed times the curve value at the current fill.
            // For example, with 2 and a curve value of 0.5, progress drops 1 per second.
            AddForce( (-Time.deltaTime) * descreaseSpeed * forceCurve.Evaluate(Mathf.Clamp01(smoothValue)));
        }

        if (singleTapActive)
        {
            // Fills at a quarter of descreaseSpeed per second. With 2, the bar goes from 0 to 1 in
            // about 2 s.
            AddForce(Time.deltaTime * descreaseSpeed  /4);
        }
        
    }

    internal void EndPart1()
    {
        singleTapActive = false;
        
        gameObject.SetActive(false);
    }

    internal void Show()
    {
        gameObject.SetActive(true);
    }

    internal bool GetResultSingle()
    {
        // Both bounds are inclusive.
        return smoothValue >= passSectionStartPos && smoothValue <= passSectionEndPos;
    }

    internal bool GetResultMulti()
    {
        return smoothValue >= passSectionStartPos && smoothValue <= passSectionEndPos;
    }
}
