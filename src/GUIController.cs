/*
 * Holds the in-game HUD as a scene-wide singleton: it switches between the game HUD, the post-game
 * HUD and the objective text, and runs screen fades and the stun-grenade flash. OnEnable
 * subscribes it to language changes, resets, QTE start/end events and the global timeline, and
 * OnDisable undoes each of these. The timeline callbacks only store a time scale, which the flash
 * coroutine reads each frame. The static helpers all go through `instance`, so Init must have run
 * before any of them is called or they throw a null reference.
 */
using System.Collections;
using UnityEngine;

public class GUIController : MonoBehaviour, IReset, ITime, ILangUpdatable
{
    public static GUIController instance;

    public Renderer guiBlend;

    public StringLabel objectiveText;

    public StringLabel currentAmmo;

    public GameObject gameGUI;

    public GameObject postGameGUI;

    public MeshRenderer flashBG;

    public AnimationCurve stunFlashCurve;

    public GameGUIButton powerRechargerButton;

    public GameGUIButton crystalBulletButton;

    public GameGUIButton stunGrenadeButton;

    /// <summary>
    /// Set when the application quits so that OnDisable skips unregistering from the TimeManager
    /// during shutdown.
    /// </summary>
    private bool isQuiting;
    /// <summary>
    /// Last scale reported by the global timeline; 0 while time is stopped. Only StunGrenadeAnim
    /// reads it.
    /// </summary>
    private float timeScale = 1f;

    private void OnApplicationQuit()
    {
        isQuiting = true;
    }

    public void Init()
    {
        instance = this;
    }

    public void ResetToDefault()
    {
        CameraHolder.instance.guiCamera.enabled = true;
    }

    public void OnEnable()
    {
        LangChangeHandler.Register(this);
        ResetHandler.Register(this);
        QTEManager.onQTEStarted += QTEStarted;
        QTEManager.onQTEEnded += QTEEnded;

        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this, false);
    }

    public void OnDisable()
    {
        LangChangeHandler.Unregister(this);
        ResetHandler.Unregister(this);
        QTEManager.onQTEEnded -= QTEEnded;
        QTEManager.onQTEStarted -= QTEStarted;
        
        if(!isQuiting) 
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
        
    }

    public void StopTime(TimeManager.Timelines @from)
    {
        timeScale = 0;
    }

    public void StartTime(TimeManager.Timelines @from, float time)
    {
        timeScale = time;
    }

    public void SetTime(TimeManager.Timelines @from, float time)
    {
        timeScale = time;
    }

    public void RefreshText()
    {
        UpdateObjectiveText();
    }

    /// <summary>
    /// Activates this object first if it is inactive in the hierarchy, so the post-game HUD under
    /// it can be shown.
    /// </summary>
    public void EnablePostGame()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        gameGUI.SetActive(false);
        postGameGUI.SetActive(true);
        objectiveText.gameObject.SetActive(false);
    }

    public void EnableGameGUI()
    {
        gameGUI.SetActive(true);
        objectiveText.gameObject.SetActive(true);
        UpdateObjectiveText();
    }

    internal void DisableGameGUI()
    {
        gameGUI.SetActive(false);
        objectiveText.gameObject.SetActive(false);
    }

    /// <summary>
    /// On a QTE the HUD and objective are hidden, the weapon zooms out and the three item buttons
    /// go back to their default state; QTEEnded brings the HUD back.
    /// </summary>
    public void QTEStarted()
    {
        DisableGameGUI();
        Weapon.instance.ZoomOut();
        powerRechargerButton.ResetToDefault();
        crystalBulletButton.ResetToDefault();
        stunGrenadeButton.ResetToDefault();
    }

    public void QTEEnded()
    {
        EnableGameGUI();
    }

    public void StartStunGrenadeAnim()
    {
        StartCoroutine("StunGrenadeAnim");
    }

    /// <summary>
    /// Waits while time is stopped, then plays the flash alpha from the curve at t in [0, 1). t
    /// advances by timeScale times deltaTime, so at a scale of 0.5 the flash lasts about 2 seconds,
    /// and if time stops partway it freezes on the current frame.
    /// </summary>
    public IEnumerator StunGrenadeAnim()
    {
        while(timeScale == 0f)
        {
            yield return null;
        }
        flashBG.enabled = true;
        float t = 0f;
        while (t < 1f)
        {
            flashBG.material.color = new Color(1f, 1f, 1f, stunFlashCurve.Evaluate(t));
            
            t += timeScale * Time.deltaTime;
            yield return null;
        }
        flashBG.enabled = false;
    }

    /// <summary>
    /// Static, so it needs `instance`; it also refreshes the curtain text after the objective label
    /// changes size.
    /// </summary>
    public static void UpdateObjectiveText()
    {
        instance.objectiveText.UpdateTextAndSize(MissionInitializer.GetMissionObjectiveData());
        CurtainResize.UpdateText();
    }

    public static void ClosePopup(bool fadeOut = true, string animationName = null, bool forceClose = false)
    {
        PopupHelper.ClosePopup(fadeOut:fadeOut, animationName:animationName, forceClose:forceClose);
    }

    /// <summary>
    /// The fade runs on the instance, because a static method cannot start a coroutine itself.
    /// </summary>
    public static void BossFadeIn(System.Action onEnded)
    {
        instance.StartCoroutine(BossFadeOutIn(onEnded));
    }

    public static void QuickFadeOut()
    {
        Color c = instance.guiBlend.material.color;
        c.a = 0f;
        instance.guiBlend.material.color = c;
        instance.guiBlend.gameObject.SetActive(false);
    }
    
    public static void BossInstantBlendOn()
    {
        instance.guiBlend.gameObject.SetActive(true);
        Color c = instance.guiBlend.material.color;
        c.a = 1;
        instance.guiBlend.material.color = c;
    }

    /// <summary>
    /// Alpha falls from 1 to 0 over 0.5 seconds of unscaled frame time, ignoring the stored time
    /// scale. The callback runs once, on the first frame where alpha drops below 0.6, which means
    /// time/0.5 &lt; 0.6, so time &lt; 0.3, about 0.2 seconds in, while the blend still covers most
    /// of the screen.
    /// </summary>
    public static IEnumerator BossFadeOutIn(System.Action onEnded)
    {
        float fadeTime = .5f;
        float time = fadeTime;
        instance.guiBlend.gameObject.SetActive(true);
        bool callbackRun = false;
        while (time > 0)
        {
            Color c = instance.guiBlend.material.color;
            c.a = (time / fadeTime);
            instance.guiBlend.material.color = c;
            if (!callbackRun && c.a < 0.6f)
            {
                callbackRun = true;
                onEnded();
            }
            time -= Time.deltaTime;
            yield return null;
        }
        instance.guiBlend.gameObject.SetActive(false);
    }

    public static void FadeIn()
    {
        PopupHelper.FadeIn();
    }

    public static void FadeOut()
    {
        PopupHelper.FadeOut();
    }
}
