using UnityEngine;

public class SmoothRandom
{
    // Fractal noise object
    private static FractalNoise s_Noise;

    // Gets the next Vector3 value (must be called each update)
    public static Vector3 GetVector3(float speed)
    {
        // At speed 1, t grows by 0.01 per second. Each axis uses a different second argument so
        // the three components differ.
        var t = Time.time * 0.01f * speed;

        // Return as value as vector
        return new Vector3(
            Get().HybridMultifractal(t, 15.73f, 0),
            Get().HybridMultifractal(t, 63.94f, 0),
            Get().HybridMultifractal(t, 0.2f, 0)
        );
    }

    // Gets a float value (must be called each update)
    public static float Get(float speed)
    {
        var t = Time.time * 0.01f * speed;

        // t is scaled by a further 0.01, so this drifts a hundred times slower than GetVector3 at
        // the same speed.
        return Get().HybridMultifractal(t * 0.01f, 15.7f, 0.65f);
    }

    // Creates the FractalNoise object if it doesn't already exist
    static FractalNoise Get()
    {
        if (s_Noise == null)
        {
            // Created once and shared by all callers.
            s_Noise = new FractalNoise(1.27f, 2.04f, 8.36f);
        }
        return s_Noise;
    }
}
