/*
 * Spins a kill-cam rig around its up axis and eases the spin to a stop after the first collision
 * report. Awake applies the scene's base LUT and publishes the instance, and Start announces the
 * kill cam through KillCamStartedEvent.
 */
using UnityEngine;
using System.Collections;
using EventExtensions;

public class DinoCameraLook : MonoBehaviour
{
    public static EventDelegate KillCamStartedEvent;

    public float rotateSpeed;
    public float slowDownSpeed;

    public bool clockwiseDirection = true;
    private bool rotateEnabled = true;

    public LookAt lookAt;
    public GameObject shake;

    public AmplifyColorEffect amplify;

    public static DinoCameraLook Instance;

    void Awake()
    {
        amplify.LutTexture = MissionInitializer.instance.sceneLUT.baseLUT;
        Instance = this;
    }

    void Start()
    {
        KillCamStartedEvent.Fire();
    }

    void Update()
    {
        if (rotateSpeed != 0)
            transform.Rotate(Vector3.up, (clockwiseDirection ? 1 : -1) * rotateSpeed * Time.deltaTime);
    }

    public void SetLookTarget(Transform target)
    {
        lookAt.SetPoint(target);
    }

    IEnumerator SlowDown()
    {
        // The speed drops by slowDownSpeed per second and is clamped to 0, which also stops
        // Update's rotation.
        while (rotateSpeed > 0)
        {
            rotateSpeed -= slowDownSpeed * Time.deltaTime;
            yield return null;
        }
        rotateSpeed = 0;
    }

    public void OnCollissionDetected()
    {
        // Only the first report starts the slowdown.
        if (rotateEnabled)
        {
            StartCoroutine("SlowDown");
            rotateEnabled = false;
        }
    }
}
