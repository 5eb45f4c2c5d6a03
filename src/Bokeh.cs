/*
 * Restyles a particle system's live particles every LateUpdate while enabled, sizing and fading
 * each one by how far the Y rotation from FPSController is from a random angle fixed for that
 * particle, with occasional timed alpha flickers. Enable allocates the per-particle buffers before
 * the first update.
 */
using UnityEngine;

public class Bokeh : MonoBehaviour
{
    /// <summary>
    /// Per-particle state, matched to the particle buffer by index.
    /// </summary>
    struct ParticleModificators
    {
        public float range;
        public int alphaWiggle;
        public float time;
    }

    ParticleSystem.Particle[] m_Particles;
    ParticleModificators[] particleModificators;

    public ParticleSystem particles;
    public float size;
    public float alpha;
    public float wiggleChance;
    public float wiggleTime;
    public float alphaChange;

    public bool update = false;

    internal void Enable()
    {
        update = true;
        InitializeIfNeeded();
        // Runs one update at once so the particles are styled this frame.
        LateUpdate();
    }

    internal void Disable()
    {
        update = false;
    }

    private float globalSize = 1f;
    private float globalAlpha = 1f;

    public void SetSize(float _globalSize, float _globalAlpha)
    {
        globalSize = _globalSize;
        globalAlpha = _globalAlpha;
    }

    public void LateUpdate()
    {
        if (!update) return;
        float myRotation = FPSController.instance.GetRotationY();
        int liveParticles = particles.GetParticles(m_Particles);
        Color color = Color.white;
        for (int i = 0; i < liveParticles; ++i)
        {
            // Struct copy; it must be written back to keep wiggle changes.
            ParticleModificators pm = particleModificators[i];

            if (pm.alphaWiggle == 0 && Random.Range(0f, 1f) > wiggleChance)
            {
                pm.alphaWiggle = 10;
                pm.time = Time.time;
            }

            // Lerp clamps normDiff to 1, so a difference of 5 or more gives size factor 0.7 and
            // alpha 0; a difference of 2.5 gives 0.85 and half alpha.
            float normDiff = Mathf.Abs(pm.range - myRotation) / 5;
            m_Particles[i].startSize = globalSize * size * Mathf.Lerp(1, 0.7f, normDiff);
            color.a = alpha * Mathf.Lerp(1, 0, normDiff) * globalAlpha;
            // A flicker multiplies alpha by alphaChange for wiggleTime seconds after it starts,
            // then clears.
            if (pm.alphaWiggle > 0 && Time.time - pm.time < wiggleTime)
            {
                color.a *= alphaChange;
            }
            else
            {
                pm.alphaWiggle = 0;
            }
            particleModificators[i] = pm;
            m_Particles[i].startColor = color;
        }
        particles.SetParticles(m_Particles, liveParticles);
    }

    void InitializeIfNeeded()
    {
        // Reallocates when missing or smaller than maxParticles; each particle then gets an
        // integer angle from -90 to 89.
        if (m_Particles == null || m_Particles.Length < particles.maxParticles || particleModificators.Length < particles.maxParticles)
        {
            m_Particles = new ParticleSystem.Particle[particles.maxParticles];
            particleModificators = new ParticleModificators[particles.maxParticles];
            for (int i = 0; i < particleModificators.Length; i++)
            {
                particleModificators[i].range = Random.Range(-90, 90);
            }
        }
    }
}
