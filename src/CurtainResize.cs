using UnityEngine;
using System.Collections;

public class CurtainResize : MonoBehaviour
{
	public TextMesh text;
    public GameObject Timer;
    public GameObject TimerMesh;
    public GameObject PauseO;
	
	float StartX;
	float StartY;
	float StartZ;
    Vector3 StartSize;

    static CurtainResize Instance;
    MeshRenderer textMR;
    MeshRenderer timerMR;
    BoxCollider2D pauseBoxCollider;
    SpriteRenderer sr;

    void Awake()
    {
        Instance = this;
        textMR = text.GetComponent<MeshRenderer>();
        timerMR = TimerMesh.GetComponent<MeshRenderer>();
        pauseBoxCollider = PauseO.GetComponent<BoxCollider2D>();
        sr = gameObject.GetComponent<SpriteRenderer>();
    }

    IEnumerator Start () {
        // The first resize waits 0.9 s, giving the text and timer time to settle before their
        // bounds are measured.
        yield return new WaitForSeconds(0.9f);
        Resize();
    }

    public static void UpdateText()
    {
        // Works only after Awake has set Instance. The newest CurtainResize handles it.
        Instance.Resize();
    }

    private void Resize()
    {
        StartSize = sr.bounds.size;
        StartX = transform.localScale.x;
        StartY = transform.localScale.y;
        StartZ = transform.localScale.z;

        // A disabled collider reports empty bounds, so it is enabled just long enough to be
        // measured.
        bool pauseWasDisabled = !pauseBoxCollider.enabled;
        if (pauseWasDisabled)
        {
            pauseBoxCollider.enabled = true;
        }

        //wyznaczanie centrów obecnie wykorzystywanych obiektów
        Vector3 textCenter = textMR.bounds.center;
        Vector3 pauseCenter = pauseBoxCollider.bounds.center;
        Vector3 timerCenter = timerMR.bounds.center;

        //sprawdzanie rozmiarów obecnie wykorzystywanych obiektów
        Vector3 textSize = textMR.bounds.size;
        Vector3 pauseSize = pauseBoxCollider.bounds.size;
        Vector3 timerSize = timerMR.bounds.size;
        
        if (pauseWasDisabled)
        {
            pauseBoxCollider.enabled = false;
        }

        //wyznaczanie centrów prostych, potrzebnych do obliczenia trzeciego centrum potrzebnego do postawienia zasłony we właściwym miejscu
        // prosta prosta przechodzi przez środek obrazka lub tekstu oraz przez krawędź przycisku pauzy, value to miejsce przecięcia
        Vector3 textPause = new Vector3(textCenter.x + (textSize.x / 2), textCenter.y, textCenter.z);
        Vector3 pausePause = new Vector3(pauseCenter.x - (pauseSize.x / 2), pauseCenter.y, pauseCenter.z);
        Vector3 timerPause = new Vector3 (timerCenter.x - (timerSize.x / 2), timerCenter.y, timerCenter.z);
        
        // jest tekst
        float spriteX = (textSize.x > timerSize.x) ? textSize.x + pauseSize.x+ 0.1f: (textSize.x + timerSize.x) + 0.1f; 
        float finalSpriteX = StartX * spriteX / StartSize.x;

        // jeśli jest timer
        float spriteY;
        float tempSpriteY;
        
        if (textSize.x > timerSize.x)
        {
            spriteY = textSize.y + timerSize.y;
            tempSpriteY = StartY * spriteY / StartSize.y + 0.45f;
        }
        else
        {
            spriteY = pauseSize.y;
            tempSpriteY = StartY * spriteY / StartSize.y + 0.35f;
        }
        
        //takie trochę karkołomne stawianie zasłony na miejsce :D
        // ifa można by ukrócić, ale wydaje mi się że to by stracilo na czytelności
        float spriteXPos = (textSize.x > timerSize.x) ? Vector3.Slerp(textPause, pausePause, 0.5f).x : Vector3.Slerp(textPause, timerPause, 0.5f).x;
        // With the timer active, the curtain centres between pause and timer; otherwise it centres
        // between text and pause, with a small upward nudge.
        float spriteYPos = (Timer.activeSelf) ? Vector3.Slerp(pausePause, timerPause, 0.5f).y + 0.03f : Vector3.Slerp(textPause, pausePause, 0.5f).y + 0.01f;
        float spriteZPos = gameObject.transform.position.z;
        
        gameObject.transform.position = new Vector3(spriteXPos, spriteYPos, spriteZPos);
        gameObject.transform.localScale = new Vector3 (finalSpriteX, tempSpriteY, gameObject.transform.localScale.z);

    }
}
