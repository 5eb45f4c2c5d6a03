/*
 * Switches infravision for the game's scoped view. A static list of InfraMatChanger objects is
 * turned on or off together, and the alpha of a global shader color marks the mode. A countdown
 * drains only while the mode is active, enabled, zoomed and in game, scaled by the Global
 * timeline's time scale. When it hits zero the mode turns off and a tutorial step may start. The
 * static methods all go through instance, which Awake or Init sets, so one helper must exist
 * before any of them is called.
 */
using System.Collections.Generic;
using EventExtensions;
using UnityEngine;

public class InfraVisionHelper : MonoBehaviour, IReset, ITime
{
    public static InfraVisionHelper instance;
    /// <summary>
    /// Static and shared. Items add and remove themselves, and List.Add accepts the same item
    /// twice.
    /// </summary>
    private static List<InfraMatChanger> infravisionObjects = new List<InfraMatChanger>();

    public Renderer progressRenderer;
    private float infravisionMaxTime;
    public float infravisionTimer;
    public bool infravisionActive;
    public Color infra;

    /// <summary>
    /// This is the player's choice, separate from infravisionActive. TurnOffInravision(false)
    /// clears only the active state, so TryTurnOnInfravision can bring the mode back.
    /// </summary>
    private bool infraEnabled;
    /// <summary>
    /// Set on quit so that OnDisable skips the TimeManager call during shutdown.
    /// </summary>
    private bool isQuiting;

    public Shader infraReplacementShader;

    private void OnApplicationQuit()
    {
        isQuiting = true;
    }

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        instance = this;
    }

    public static void Register(InfraMatChanger item)
    {
        infravisionObjects.Add(item);
    }

    internal static bool IsFull()
    {
        // Exact float comparison, true only while the timer still equals the value last set.
        return instance.infravisionMaxTime == instance.infravisionTimer;
    }

    public static void Unregister(InfraMatChanger item)
    {
        infravisionObjects.Remove(item);
    }

    public static void InfraOn()
    {
        // The start event fires before the objects switch; InfraOff switches the objects first and
        // fires the end event last.
        InfravisionManager.StartInfravisionEvent.Fire();

        for (int i = 0; i < infravisionObjects.Count; i++)
        {
            infravisionObjects[i].InfraOn();
        }
    }

    public static void InfraOff()
    {
        for (int i = 0; i < infravisionObjects.Count; i++)
        {
            infravisionObjects[i].InfraOff();
        }

        InfravisionManager.EndInfravisionEvent.Fire();
    }

    public static void SetInfravisionTimer(float val)
    {
        // Sets both the maximum and the current time, so the progress bar shows full.
        instance.infravisionMaxTime = instance.infravisionTimer = val;
        instance.progressRenderer.material.SetFloat("_Progress", 1f);
    }

    public static void ResetInfravision()
    {
        // Refills the timer to the last maximum.
        SetInfravisionTimer(instance.infravisionMaxTime);
    }

    public void ResetToDefault()
    {
        // Passes true, so a reset also clears the player's enabled choice.
        TurnOffInravision(true);
    }

    public void OnEnable()
    {
        ResetHandler.Register(this);
        PersistentSingleton<TimeManager>.Instance.RegisterItem(TimeManager.Timelines.Global, this,false);
    }

    public void OnDisable()
    {
        ResetHandler.Unregister(this);
        if (!isQuiting)
            PersistentSingleton<TimeManager>.Instance.UnregisterItem(TimeManager.Timelines.Global, this);
    }
    
    public void StopTime(TimeManager.Timelines from)
    {
        timeScale = 0;
    }

    public void StartTime(TimeManager.Timelines from, float time)
    {
        timeScale = time;
    }

    public void SetTime(TimeManager.Timelines from, float time)
    {
        timeScale = time;
    }

    
    
    /// <summary>
    /// Starts at 1 and follows the Global timeline through the ITime callbacks. A value of 0
    /// freezes the drain.
    /// </summary>
    private float timeScale = 1;
    public void Click()
    {
        if (infravisionActive)
        {
            TurnOffInravision(true);
        }
        else
        {
            // If the timer is empty this stores false, so the mode is not considered enabled.
            infraEnabled = TurnOnInfravision();
        }
    }

    public static void TryTurnOnInfravision()
    {
        // Restores the mode only if the player had it enabled when it was switched off
        // temporarily.
        if (instance.infraEnabled)
        {
            instance.infraEnabled = TurnOnInfravision();
        }
    }

    public static bool TurnOnInfravision()
    {
        // Set first and reverted when no time is left, so an empty timer leaves the mode inactive.
        instance.infravisionActive = true;

        if (instance.infravisionTimer <= 0)
        {
            instance.infravisionActive = false;
            return false;
        }

        if(TutorialManager.infravisionStep == InfravisionTutStep.TurnOnInfravision)
            TutorialManager.ChangeInfravisionStep(InfravisionTutStep.InfravisionTutorialDone);

        // An alpha of 1 in _infraColor marks the mode as on; TurnOffInravision writes 0.
        instance.infra.a = 1;
        Shader.SetGlobalColor("_infraColor", instance.infra);

        InfraOn();
        return true;
    }

    public static void TurnOffInravision(bool disableInfraState)
    {
        if (disableInfraState)
        {
            instance.infraEnabled = false;
        }

        instance.infravisionActive = false;
        instance.infra.a = 0;
        Shader.SetGlobalColor("_infraColor", instance.infra);

        InfraOff();
    }

    // Update is called once per frame
    private void Update()
    {
        // The timer drains only while the mode is both active and enabled, a weapon exists and is
        // zoomed, and the game is in play.
        if (!infravisionActive || !infraEnabled || Weapon.instance == null ||
            Weapon.instance.zoomStatus == ZoomStatus.UnZoomed ||
            GameStatusHolder.gameStatus != GameStatus.Ingame)
            return;

        if (timeScale != 0)
        {
            // For example, with a maximum of 10, a timer at 10 and a timeScale of 1, half a second
            // of frames leaves 9.5, and the progress reads 0.95. The timer can dip below zero on
            // the last frame.
            infravisionTimer -= timeScale * Time.deltaTime;
            progressRenderer.material.SetFloat("_Progress", infravisionTimer / infravisionMaxTime);
        }
        if (infravisionTimer <= 0)
        {
            progressRenderer.material.SetFloat("_Progress", 0);
            // Passes true, so the player has to switch the mode on again after the timer runs out.
            TurnOffInravision(true);
            
            // The power recharger popup is shown only if that tutorial is not complete, the
            // recharger has never been used, and the mission's kill type is an organ.
            if(!TutorialManager.completedEvents.Contains(TutorialEvent.CompletedPowerRechargerTut) && PlayerData.GetBountyProgress("use_power_recharger") <= 0 && MissionInitializer.instance.thisMission.killType.IsOrgan())
                 TutorialManager.ChangePowerRechargerStep(PowerRechargerTutStep.ShowInfoPopup);
        }
    }
    
}
