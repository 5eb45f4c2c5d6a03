/*
 * Fades the alpha of a full-screen blend object's material up to 0.8 and back down for the QTE
 * background, reached through a static instance. Each Run method stops the opposite fade by name
 * before starting its own, which works because the coroutines are started by string. Reset and
 * disable both snap the blend to transparent and hide it.
 */
using UnityEngine;
using System.Collections;

public class QTEHelper : MonoBehaviour, IReset
{
    public GameObject cameraBlend;
    private Renderer r;
    public static QTEHelper instance;

    void Awake()
    {
        ResetHandler.Register(this);
        instance = this;
        // Renderer.material gives this renderer its own material instance, so the fades do not
        // change the shared asset.
        r = cameraBlend.GetComponent<Renderer>();
    }

    public void ResetToDefault()
    {
        r.material.color = new Color(0f, 0f, 0f, 0f);
        cameraBlend.SetActive(false);
    }

    public void OnDisable()
    {
        r.material.color = new Color(0f, 0f, 0f, 0f);
        cameraBlend.SetActive(false);
    }

    void OnDestroy()
    {
        ResetHandler.Unregister(this);
    }

    public void RunFadeInBG()
    {
        StopCoroutine("FadeOutBG");
        StartCoroutine("FadeInBG");
    }

    public IEnumerator FadeInBG()
    {
        cameraBlend.SetActive(true);
        Color c = new Color(0f, 0f, 0f, 0f);
        r.material.color = c;
        float step = 0;
        while (step < 0.8f)
        {
            // Alpha rises at 2.5 per second and reaches 0.8 after 0.32 s.
            step += Time.deltaTime / 0.4f;
            if (step > 0.8f)
            {
                step = 0.8f;
            }
            c.a = step;
            r.material.color = c;
            yield return null;
        }
    }

    public void RunFadeOutBG()
    {
        StopCoroutine("FadeInBG");
        StartCoroutine("FadeOutBG");
    }

    public IEnumerator FadeOutBG()
    {
        cameraBlend.SetActive(true);
        // Starts from the current alpha, so a fade-out that interrupts a fade-in continues from
        // where it stopped.
        Color c = r.material.color;
        float step = c.a;
        while (step > 0)
        {
            step -= Time.deltaTime / 0.4f;
            if (step < 0)
            {
                step = 0;
            }
            c.a = step;
            r.material.color = c;
            yield return null;
        }

        cameraBlend.SetActive(false);
    }
}
