/*
 * Places a tutorial arrow beside a target transform and animates it. Show stores an ArrowSetup,
 * makes the sprite transparent and starts ShowC. ShowC waits out the delay, turns the arrow toward
 * its direction, slides it in along a curve next to setup.targetTR, and then starts the looping
 * Oscilate or Drag coroutine by name. Hide and OnDisable stop both coroutines; the looping one is
 * stopped through StopArrowAnim using the animation type that was current. isAnimating, set by
 * HideC, holds ShowC back until that reset has finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class ArrowAnimator : MonoBehaviour
{
    /// <summary>
    /// The side of the target the arrow points toward. ShowC turns the arrow so its local up axis
    /// points the opposite way; for example, Bottom gives up = Vector3.up.
    /// </summary>
    public enum Direction
    {
        Left, Top, Right, Bottom
    }

    /// <summary>
    /// The looping animation that runs after the slide-in. Oscilate and Drag must match the
    /// coroutine method names, because ShowC and StopArrowAnim start and stop them with
    /// animType.ToString().
    /// </summary>
    public enum ArrowAnimType
    {
        None,
        Oscilate,
        Drag
    }

    /// <summary>
    /// Phases of the Drag loop, run in the order FadeIn, Move, FadeOut, Break and then back to
    /// FadeIn.
    /// </summary>
    public enum DragAnimPhase
    {
        FadeIn,
        Move,
        FadeOut,
        Break
    }

    /// <summary>
    /// All parameters for one Show call. holderEndPos and targetTR are left for the caller to fill
    /// in after construction.
    /// </summary>
    public struct ArrowSetup
    {
        public bool valid;
        public Vector3 holderEndPos;
        public Direction direction;
        public float slideAnimTime;
        public float maxOscilate;
        public float delay;
        public bool arrowInAnimated;
        public ArrowAnimType animType;
        public Transform targetTR;
        public float animTime;
        
        /// <summary>
        /// Gives an inactive setup: valid is false, there is no looping animation, and the loop
        /// period is two seconds.
        /// </summary>
        public ArrowSetup(bool valid)
        {
            this.valid = false;
            this.direction = Direction.Bottom;
            this.slideAnimTime = 0;
            this.maxOscilate = 0;
            this.delay = 0;
            this.holderEndPos = Vector3.zero;
            this.arrowInAnimated = false;
            this.animType = ArrowAnimType.None;
            this.targetTR = null;
            this.animTime = 2f;
        }
        
        /// <summary>
        /// Here animTime sets the slide-in duration (slideAnimTime), not the loop period, which
        /// stays at two seconds. maxOscilate is both the slide distance and the loop amplitude. For
        /// example, (Bottom, 1, 0.13f, true, 0.2f) slides for one second after a 0.2 second delay
        /// and then oscillates.
        /// </summary>
        public ArrowSetup(Direction direction, float animTime, float maxOscilate, bool arrowInAnimated = true, float delay = 0)
        {
            this.valid = true;
            this.direction = direction;
            this.slideAnimTime = animTime;
            this.maxOscilate = maxOscilate;
            this.delay = delay;
            this.holderEndPos = Vector3.zero;
            this.arrowInAnimated = arrowInAnimated;
            this.animType = ArrowAnimType.Oscilate;
            this.targetTR = null;
            this.animTime = 2f;
        }
    }

    /// <summary>
    /// ShowC rotates and positions this transform, while the looping animations move only arrowTr
    /// along its local y.
    /// </summary>
    public Transform arrowTr;
    public AnimationCurve oscilateCurve;
    public AnimationCurve showCurve;
    public Transform tutHolder;

    /// <summary>
    /// Copied from the active setup when ShowC starts, so the looping coroutines, which take no
    /// parameters, can read it.
    /// </summary>
    private float maxOscilate;
    /// <summary>
    /// Set only while HideC runs. ShowC waits on it so that a new slide does not start in the
    /// middle of the reset.
    /// </summary>
    private bool isAnimating = false;
    /// <summary>
    /// Non-null while a ShowC is pending or running. Show starts a new one only when it is null, so
    /// Hide and OnDisable must clear it.
    /// </summary>
    private IEnumerator showCoroutine;
    /// <summary>
    /// The loop type of the current setup. StopArrowAnim reads it to know which named coroutine to
    /// stop.
    /// </summary>
    private ArrowAnimType animationType;
    public SpriteRenderer arrowSR;
    private ArrowSetup setup;
    
    public void Show(ArrowSetup newSetup)
    {
        // Runs before animationType is overwritten below, so it stops the previous setup's loop by
        // that loop's name.
        StopArrowAnim();
        this.setup = newSetup;
        this.animationType = setup.animType;
        gameObject.SetActive(true);

        // If a ShowC is already running, only setup and animationType change. The running
        // coroutine keeps its captured direction, times and offset, but it reads the new targetTR
        // and starts the new loop type when it finishes.
        if (showCoroutine == null)
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            
            // Stays fully transparent until ShowC turns it white after the delay, so the arrow is
            // not seen at its old spot.
            this.arrowSR.color = new Color(1, 1, 1, 0);
            
            arrowTr.ResetLocalPosition(true, true, false);
            showCoroutine = ShowC(setup.direction, setup.slideAnimTime, setup.maxOscilate, setup.delay, setup.holderEndPos, setup.arrowInAnimated);
            StartCoroutine(showCoroutine);
        }
    }

    private void StopArrowAnim()
    {
        // A string StopCoroutine stops only coroutines started with the same string, which is how
        // ShowC starts them.
        if (animationType != ArrowAnimType.None)
            StopCoroutine(animationType.ToString());
    }

    private IEnumerator ShowC(Direction direction, float animTime, float maxOscilate, float delay, Vector3 holderEndPos, bool animated)
    {
        yield return new WaitForSeconds(delay);

        // Waits while HideC is moving the arrow back to its rest position.
        while (isAnimating)
        {
            yield return null;
        }
        this.maxOscilate = maxOscilate;
        var dir = Vector3.down;
        // Each branch keeps the current forward axis and points local up opposite to dir.
        switch (direction)
        {
            case Direction.Right:
                dir = Vector3.right;
                transform.localRotation = Quaternion.LookRotation(transform.forward, -dir);
                break;
            case Direction.Top:
                dir = Vector3.up;
                transform.localRotation = Quaternion.LookRotation(transform.forward, -dir);
                break;
            case Direction.Left:
                dir = Vector3.left;
                transform.localRotation = Quaternion.LookRotation(transform.forward, -dir);
                break;
            case Direction.Bottom:
                dir = Vector3.down;
                transform.localRotation = Quaternion.LookRotation(transform.forward, -dir);
                break;
        }
        
        arrowSR.color = Color.white;
        
        float t = 0;
        if (animated)
        {
            // t runs from 0 to 1 over animTime seconds, and the slide ends early if the object is
            // deactivated. The position is target + holderEndPos + dir * maxOscilate * curve(t).
            // For Bottom with holderEndPos (0, 0.3, 0), maxOscilate 0.13 and a curve value of 1,
            // the arrow sits 0.17 above the target. setup.targetTR is read on every frame, so it
            // must be assigned, and the arrow follows it if it moves.
            while (t < 1 && gameObject.activeInHierarchy)
            {
                var newPos = setup.targetTR.position + holderEndPos + dir * this.maxOscilate * showCurve.Evaluate(t);
                this.transform.position = newPos;
                // Forces local z back to 0 after the world-space placement.
                transform.SetZLocal(0);
                t += Time.deltaTime / animTime;

                yield return null;
            }
        }
        else
        {
            // Without animation, the arrow is placed at once at the curve's starting value.
            var newPos = setup.targetTR.position + holderEndPos + dir * this.maxOscilate * showCurve.Evaluate(0);
            this.transform.position = newPos;
            transform.SetZLocal(0);
        }
        
        // Started by name so that StopArrowAnim can stop it by the same name.
        if (animationType != ArrowAnimType.None)
            StartCoroutine(animationType.ToString());

        // Cleared here only on normal completion; Hide and OnDisable clear it when they stop the
        // coroutine early.
        showCoroutine = null;
    }

    private IEnumerator Oscilate()
    {
        // The loop period comes from setup.animTime, which both constructors set to 2 seconds.
        var animTime = setup.animTime;
        float t = 0;
        // The offset is measured from arrowTr's local y at the start of the loop. t grows without
        // bound, so how the motion repeats depends on oscilateCurve's wrap mode.
        var baseY = arrowTr.localPosition.y;
        while (gameObject.activeInHierarchy)
        {
            t += Time.deltaTime / animTime;
            arrowTr.SetYLocal(baseY - maxOscilate * oscilateCurve.Evaluate(t));
            yield return null;
        }
    }


    private IEnumerator Drag()
    {
        // These timings give a cycle of about six seconds: a 0.5 s fade in, movement until 3.5 s,
        // a 0.5 s fade out, then a 2 s break.
        var moveTime = 4f;

        var fadeTime = 0.5f;
        var breakTime = 2f;

        var moveTimer = 0f;
        var fadeTimer = 0f;

        var baseY = arrowTr.localPosition.y;

        var arrowColor = new Color(1,1,1,0);
        // The fraction of the move at which fading out begins: (4 - 0.5) / 4 = 0.875. The fade
        // therefore ends as moveTimer reaches about 1, when the arrow has moved the full
        // maxOscilate.
        var fadeOutTime = (moveTime - fadeTime) / moveTime;
        var phase = DragAnimPhase.FadeIn;
        while (gameObject.activeInHierarchy)
        {
            switch (phase)
            {
                case DragAnimPhase.FadeIn:
                    // The arrow keeps moving during the fade-in, and fadeTimer doubles as the
                    // alpha value.
                    arrowColor.a = fadeTimer;
                    arrowSR.color = arrowColor;
                    fadeTimer += Time.deltaTime / fadeTime;
                    moveTimer += Time.deltaTime / moveTime;
                    arrowTr.SetYLocal(baseY - maxOscilate * moveTimer);
                    if (fadeTimer >= 1)
                    {
                        fadeTimer = 1;
                        phase = DragAnimPhase.Move;
                    }

                    break;
                case DragAnimPhase.Move:
                    moveTimer += Time.deltaTime / moveTime;
                    arrowTr.SetYLocal(baseY - maxOscilate * moveTimer);

                    if(moveTimer > fadeOutTime)
                    {
                        phase = DragAnimPhase.FadeOut;
                    }

                    break;
                case DragAnimPhase.FadeOut:
                    arrowColor.a = fadeTimer;
                    arrowSR.color = arrowColor;
                    fadeTimer -= Time.deltaTime / fadeTime;
                    moveTimer += Time.deltaTime / moveTime;
                    arrowTr.SetYLocal(baseY - maxOscilate * moveTimer);
                    if (fadeTimer <= 0)
                    {
                        fadeTimer = 0;
                        phase = DragAnimPhase.Break;
                        // moveTimer is reused as the break timer, so it starts again from 0. The
                        // arrow stays where it stopped, fully transparent, until the next FadeIn
                        // moves it back near baseY.
                        moveTimer = 0;
                    }

                    break;
                case DragAnimPhase.Break:
                    moveTimer += Time.deltaTime / breakTime;
                    if(moveTimer > 1)
                    {
                        moveTimer = 0f;
                        phase = DragAnimPhase.FadeIn;
                    }
                    break;
            }
            yield return null;
        }
    }
    
    public void Hide()
    {
        // Clearing showCoroutine lets the next Show start a fresh slide.
        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
            showCoroutine = null;
        }
        StopArrowAnim();
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Runs the same cleanup when other code deactivates the object, so a later Show is not
        // blocked by a stale showCoroutine.
        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
            showCoroutine = null;
        }
        StopArrowAnim();
    }

    private IEnumerator HideC()
    {
        // Resets this transform and arrowTr after 0.3 seconds; meanwhile isAnimating holds back
        // any waiting ShowC.
        isAnimating = true;
        yield return new WaitForSeconds(0.3f);
        transform.localPosition = Vector3.zero;
        
        arrowTr.ResetLocalPosition(true, true, false);
        isAnimating = false;
    }
}
