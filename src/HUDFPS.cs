/*
 * Shows an averaged frame rate in a TextMesh, refreshed every updateInterval seconds and coloured
 * red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum = 0;
    private int frames = 0;
    private float timeleft;

    public TextMesh fpsText;
    public bool dontDestroy;

    public static int assetsVersion = 0;
    public static int spawnVersion = 0;
    public static int contentVersion = 0;

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Per-frame rates are scaled by timeScale, so a paused game reads 0. For example, frames
        // of 0.02 s and 0.04 s add 50 + 25, which over 2 frames averages 37.5.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fpsNew = accum / frames;

            // "#.##" keeps at most two decimals and drops a leading zero, so 0.5 shows as ".5" and
            // 0 as an empty string.
            string format = fpsNew.ToString("#.##");

            fpsText.text = format;

            if (fpsNew < 10)
                fpsText.color = Color.red;
            else if (fpsNew < 30)
                fpsText.color = Color.yellow;
            else
                fpsText.color = Color.green;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
