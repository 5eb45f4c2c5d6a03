/*
 * Moves an aim marker back to a start position. While aiming, each frame either drains a buffer
 * value or, once the buffer is zero or below, eases the marker toward startPos. A positive buffer
 * therefore delays the return.
 */
using UnityEngine;

public class AimHelper : MonoBehaviour
{
    public bool aiming;
    
    private Transform tr;
    public float smoothTime = 0.2f;
    public float maxSpeed = 1f;
    
    private Vector3 velocity = Vector3.zero;

    private Vector3 startPos;
    
    public float buffor = 1f;

    public float bufforEmptyingSpeed = 2f;

    public float maxBuffor = 2f;
    
    public void Init()
    {
        // Init must run before SetStartPos or Update, because both use tr.
        tr = transform;
    }


    public void AddBuffor(float val)
    {
        buffor += val;
        // Keeps the buffer within 0..maxBuffor. For example, with maxBuffor 2, a buffer of 1.5
        // plus 1 becomes 2.
        buffor = Mathf.Clamp(buffor, 0f, maxBuffor);
    }

    
    public void StartAim()
    {
        aiming = true;
        gameObject.SetActive(true);
        // Clearing the buffer lets the marker start returning on the next frame.
        buffor = 0f;
    }

    public void StopAim()
    {
        aiming = false;
        gameObject.SetActive(false);
    }

    public void SetStartPos(Vector3 position)
    {
        startPos = position;
        tr.position = startPos;
    }
    
    
    
    public void Update()
    {
        // With buffor 1 and bufforEmptyingSpeed 2, the return pauses for about half a second. The
        // last subtraction can leave the buffer slightly below zero, and that also ends the pause.
        if (buffor > 0)
        {
            buffor -= bufforEmptyingSpeed * Time.deltaTime;
        }
        else if (aiming)
        {
            
            // velocity persists between frames, so the easing stays continuous. maxSpeed caps how
            // fast the marker travels.
            tr.position = Vector3.SmoothDamp(tr.position, startPos, ref velocity, smoothTime, maxSpeed);
        }
       
        
        
    }
}
