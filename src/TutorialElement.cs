/*
 * Shows and hides one tutorial callout. SetupElement records its page, position, clips, delays and
 * arrow. Show and Hide then play the in or out clip, or just toggle holder when there is no clip.
 * While a clip plays, animating blocks a second one and Global.animationCounter is raised;
 * AnimationEnded lowers it and runs the one-shot hide callback. Page changes hide the element on
 * leaving its page and replay Show on return.
 */
using System;
using System.Collections;
using UnityEngine;


public class TutorialElement : MonoBehaviour
{
    public Animation _animation;
    public StringLabel label;
    string inAnimationName;
    string outAnimationName;
    public GameObject holder;
    float animInDelay;
    float animOutDelay;
    /// <summary>
    /// MenuPageChanged compares Global.ActivePage with this, and Show checks it again after its
    /// delay so a clip meant for another page is dropped.
    /// </summary>
    private Global.MenuPages assignedPage = Global.MenuPages.None;
    /// <summary>
    /// Cleared by ResetParent, so page changes are ignored until SetupElement sets it again.
    /// </summary>
    [NonSerialized] public bool active = true;
    bool animating;
    /// <summary>
    /// True only while this element holds one increment of Global.animationCounter, so the counter
    /// is lowered at most once for it.
    /// </summary>
    bool counterRaised;
    System.Action onHide;
    bool hiding;
    public ArrowAnimator arrow;
    ArrowAnimator.ArrowSetup arrowSetup;
    public Camera elementCam;
    public string cameraTag;
    public TutorialElementsHolder elementsHolder;
    public UIFloatingElement floatingElement;
    public Transform arrowMaxLeft, arrowMaxRight, arrowMaxTop, arrowMaxBottom;
    public AlphaPulse alphaEffect;
    public IEnumerator effectCoro;
    /// <summary>
    /// AnimationEnded runs this once after a Hide clip and then clears it; a new call replaces a
    /// callback that has not run yet.
    /// </summary>
    public void SetOnHideAction(System.Action hideAction)
    {
        onHide = null;
        onHide = hideAction;
    }
    public void AnimationEnded()
    {
        // On the in-game page the counter, flags and callback are left as they are.
        if (Global.ActivePage != Global.MenuPages.Ingame)
        {
            Global.DecreaseAnimationCounter("Tut Element AnimationEnded");
            counterRaised = false;
            animating = false;
            if (hiding && onHide != null)
            {
                onHide();
                onHide = null;
            }
            hiding = false;
        }
    }
    public void SetCam(Camera cam)
    {
        elementCam = cam;
    }
    public void ResetPosition()
    {
        arrow.transform.localPosition = new Vector3(0, 0, 1);
        arrow.gameObject.SetActive(false);
    }
    void OnEnable()
    {
        Global.onMenuPageChanged -= MenuPageChanged;
        Global.onMenuPageChanged += MenuPageChanged;
    }

    internal void ResetParent()
    {
        transform.parent = TutorialElementsHolder.Instance.transform;
        active = false;
        TutorialElementsHolder.Instance.HideCurrentElement();
    }

    void OnDisable()
    {
        Global.onMenuPageChanged -= MenuPageChanged;
    }
    void MenuPageChanged()
    {
        if (!active || GameStatusHolder.gameStatus != GameStatus.Menu)
            return;
        if (Global.ActivePage != assignedPage)
        {
            if (holder.activeInHierarchy)
                StartCoroutine(Hide());
        }
        else
        {
            ResetElement();
            // Any pending Show or Hide is stopped so it cannot play its clip over the reshown
            // element.
            StopAllCoroutines();
            StartCoroutine(Show(0.25f));
        }
        
    }

    private void ResetElement()
    {
        // Returns the counter increment of a clip cut off mid-play and clears its flags, so a
        // reset does not leave Global.animationCounter raised.
        if (animating)
        {
            if (counterRaised)
                Global.DecreaseAnimationCounter("Reset Element Holder");
            counterRaised = false;
            animating = false;
            hiding = false;
            _animation.Stop();
        }
        if (alphaEffect != null)
        {
            // Cancels any fade queued by DelayedFadeOut and puts the renderer back to full alpha.
            if(effectCoro != null)
                CoroutineManager.Instance.StopC(effectCoro);
            alphaEffect.SetParams(false, false, 1, 0, 0, 1);
            alphaEffect.SetRendererAlpha(1);
            alphaEffect.SetRendererEnabled();
        }
    }

    public void SetupElement(Vector3 position, Global.MenuPages page, ArrowAnimator.ArrowSetup _arrowSetup, string clipIn = null, string clipOut = null, float _animInDelay = 0, float _animOutDelay = 0)
    {
        assignedPage = page;
        active = true;
        // A default ArrowSetup has no target, so the arrow then points at the floating element.
        if (_arrowSetup.targetTR == null)
            _arrowSetup.targetTR = floatingElement.transform;

        arrowSetup = _arrowSetup;
        ResetElement();
        // Stops any Show or Hide from the previous setup before the new clip names and delays
        // replace the old ones.
        StopAllCoroutines();
        transform.localPosition = position;
        inAnimationName = clipIn;
        outAnimationName = clipOut;
        animInDelay = _animInDelay;
        animOutDelay = _animOutDelay;
        // An inactive object can't start coroutines, so the element is shown at once, with no clip
        // or delays.
        if (gameObject.activeInHierarchy)
            StartCoroutine(Show());
        else
        {
            holder.transform.localPosition = new Vector3(0, 0, 0);
            holder.SetActive(true);
            if (arrowSetup.valid)
                arrow.Show(arrowSetup);
            else
                arrow.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// With an out clip, Hide waits animOutDelay, plays the clip and leaves the counter and
    /// callback to AnimationEnded. Without one, the element goes back under the holder and is
    /// hidden at once; hiding stays false, so onHide does not run.
    /// </summary>
    public IEnumerator Hide()
    {
        if(arrow != null)
            arrow.Hide();
        if (_animation != null && !string.IsNullOrEmpty(outAnimationName))
        {
            // animating is set before the wait in both coroutines, so a Hide that starts while
            // another clip or its start delay is running is dropped.
            if (animating)
                yield break;
            animating = true;
            hiding = true;
            yield return new WaitForSeconds(animOutDelay);
            Global.animationCounter++;
            counterRaised = true;
            _animation.Play(outAnimationName);
        }
        else
        {
            transform.parent = TutorialElementsHolder.Instance.transform;
            holder.transform.localPosition = new Vector3(0, 0, 0);
            holder.SetActive(false);
        }
    }

    public IEnumerator Show(float delay = 0)
    {
        if (_animation != null && !string.IsNullOrEmpty(inAnimationName))
        {
            yield return new WaitForSeconds(delay);
            // The page is checked only after delay, so leaving the page within it cancels the
            // show; MenuPageChanged passes 0.25.
            if (Global.ActivePage != assignedPage || animating)
                yield break;
            animating = true;
            yield return new WaitForSeconds(animInDelay);
            Global.animationCounter++;
            counterRaised = true;
            _animation.Play(inAnimationName);
        }
        else
        {
            holder.transform.localPosition = new Vector3(0, 0, 0);
            holder.SetActive(true);
        }
        // Both branches show the arrow after arrowSetup.delay plus one more frame.
        yield return new WaitForSeconds(arrowSetup.delay);
        yield return null;
        if (arrowSetup.valid)
            arrow.Show(arrowSetup);
        else
            arrow.gameObject.SetActive(false);
    }

    public void UpdateText(string id)
    {
        label.RefreshWithId(id);
    }
    public void UpdateLabelText(StringData message)
    {
        label.UpdateTextAndSize(message);
    }

    internal void DelayedFadeOut(float delay)
    {
        // Kept so ResetElement can cancel the fade before it fires.
        effectCoro = TimeManager.InvokeDelayed(TimeManager.Timelines.Global, FadeOut, delay);
    }
    void FadeOut()
    {
        if(alphaEffect != null)
        {
            alphaEffect.SetParams(false, false, 1, 0, 0, 1);
            alphaEffect.ForceFadeOut();
        }
    }
}
