/*
 * Adds a sway signal to the look-at camera follow. Each follow step advances a private clock by
 * deltaTime times sway speed times a multiplier set through the time callbacks, then samples
 * Perlin noise into the public noise vector. The component registers with the global timeline on
 * enable and unregisters on disable, except while the application is quitting.
 */
using UnityEngine;
using UnityStandardAssets.CinematicEffects;

public class CamSway : UnityStandardAssets.Cameras.LookatTarget, ITime
{
    [SerializeField] public float m_SwaySpeed = 0.5f;
    [SerializeField] public float m_BaseSwayAmount = 0.5f;
    public Vector2 noise;

    private float speedMult = 1.0f;
    private float time = 0.0f;

    private bool isQuiting;
    private void OnApplicationQuit()
    {
        isQuiting = true;
    }

    protected override void FollowTarget(float deltaTime)
    {
        // A zero product, as after StopTime, also skips the base follow, so the camera stops
        // tracking its target as well as swaying.
        if (m_SwaySpeed * speedMult == 0)
        {
            return;
        }
        time += deltaTime * m_SwaySpeed * speedMult;
        base.FollowTarget(deltaTime);
        // Subtracting 0.5 centres the noise near zero, so with an amount of 0.5 each axis stays
        // around -0.25 to 0.25; the Y sample reads a shifted coordinate so it does not mirror X.
        var noiseX = Mathf.PerlinNoise(0, time) - 0.5f;
        var noiseY = Mathf.PerlinNoise(0, time + 100) - 0.5f;
        noiseX *= m_BaseSwayAmount;
        noiseY *= m_BaseSwayAmount;
        noise.x = noiseX;
        noise.y = noiseY;
    }

    public void StopTime(TimeManager.Timelines from)
    {
        speedMult = 0f;
    }

    public void StartTime(TimeManager.Timelines from, float time)
    {
        speedMult = time;
    }

    public void SetTime(TimeManager.Timelines from, float time)
    {
        speedMult = time;
    }

    public void SetTimeEvents()
    {
        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, false);
    }

    public void OnEnable()
    {
        SetTimeEvents();
    }
    public void OnDisable()
    {
        if (!isQuiting)
        {
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
        }
    } 
}
