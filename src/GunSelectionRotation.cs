/*
 * Swings RotationPivot back and forth around the Y angle it had at Awake, using a per-frame
 * coroutine that runs while the object is enabled and enableRotation is set. Disabling restores
 * that starting rotation.
 */
using System.Collections;
using UnityEngine;

public class GunSelectionRotation : MonoBehaviour
{
    public bool enableRotation;
    public GameObject RotationPivot;
    Coroutine coroutine;
    float val;

    // Amplitude, Range of val is -a to a;
    public float speed = 1.0f;

    // speed higher = faster transition
    public float amplitude = 1.0f;

    // amplitude higher = bounce amount
    Vector3 initRotation;
    float startTime, elapsedTime;

    void Awake()
    {
        // Captured once, so OnEnable and OnDisable reset the pivot to the rotation it had at
        // Awake.
        initRotation = RotationPivot.transform.eulerAngles;
    }

    IEnumerator Mover()
    {
        while (true)
        {
            if (RotationPivot != null)
            {
                elapsedTime = Time.time - startTime;
                // The Y offset is sin(t * speed) * amplitude, so amplitude 10 swings between Y -
                // 10 and Y + 10 degrees; X and Z are forced to 0.
                val = Mathf.Sin(elapsedTime * speed);
                RotationPivot.transform.eulerAngles =
                    new Vector3(0.0f, initRotation.y + val * amplitude, 0.0f);
            }

            yield return null;
        }
    }

    void OnEnable()
    {
        if (enableRotation)
        {
            // Restarting the clock makes each enable begin at offset 0.
            startTime = Time.time;
            RotationPivot.transform.eulerAngles = initRotation;
            val = 0;
            coroutine = StartCoroutine(Mover());
        }
    }


    void OnDisable()
    {
        RotationPivot.transform.eulerAngles = initRotation;
        val = 0;
        // Only stops the coroutine if enableRotation started it in OnEnable.
        if (coroutine != null)
            StopCoroutine(coroutine);
    }
}
