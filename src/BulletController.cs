/*
 * Flies this object to a point in three phases. First speedCurve ramps the speed up over
 * curveTime. Then the last speed is kept until the bullet is dist short of the target. Finally the
 * animator gets the "Dist" trigger and the flight continues to the full distance. Move must be
 * called to set the target and start the flight.
 */
using UnityEngine;
using System.Collections;

public class BulletController : MonoBehaviour
{
    public GameObject bulletCamera;

    public AnimationCurve speedCurve;

    public float maxSpeed = 10;
    public float curveTime = 3;
    public float dist = 3;

    public Animator bulletAnimator;

    private Vector3 targetPos;
    private float currentDistance;
    private float overallDistance;
    private float currentSpeed;

    public void Move(Vector3 position)
    {
        targetPos = position;
        // Fixed at the start; progress is measured by summing steps into currentDistance, not by
        // measuring the distance to the target again.
        overallDistance = (transform.position - targetPos).magnitude;
        currentDistance = 0;

        StartCoroutine(MoveBullet());
    }

    public void StartAnimation()
    {
        bulletAnimator.SetTrigger("StartBulletCam");
    }

    IEnumerator MoveBullet()
    {
        float time = 0;

        while (time < curveTime)
        {
            // The curve input runs from 0 to 1 over curveTime and is scaled by maxSpeed.
            currentSpeed = speedCurve.Evaluate(time / curveTime) * maxSpeed;
            float step = currentSpeed * Time.deltaTime;

            var direction = (targetPos - transform.position).normalized;
            transform.position += direction * step;

            currentDistance += step;

            time += Time.deltaTime;

            yield return null;
        }

        // Example: with overallDistance 20 and dist 3, "Dist" fires once 17 units have been
        // covered.
        while (currentDistance < overallDistance - dist)
        {
            float step = currentSpeed * Time.deltaTime;

            var direction = (targetPos - transform.position).normalized;
            transform.position += direction * step;

            currentDistance += step;

            yield return null;
        }

        bulletAnimator.SetTrigger("Dist");

        while (currentDistance < overallDistance)
        {
            float step = currentSpeed * Time.deltaTime;

            var direction = (targetPos - transform.position).normalized;
            transform.position += direction * step;

            currentDistance += step;

            yield return null;
        }
    }
}
