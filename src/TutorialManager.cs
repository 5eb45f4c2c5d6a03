/*
 * Keeps tutorial progress in static state: the main step, six side-track steps and a list of
 * completed events, each track with a change method that raises its own event. Instance is created
 * on a persistent anchor unless the tutorial is finished, and Init loads progress from player
 * prefs once. Save writes the steps as semicolon-separated integers in a fixed order that Load
 * reads back by position, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GeneralBehaviors;
using P31RestKit;
using Soomla;
using UnityEngine;


public class TutorialManager : MonoBehaviour
{
    private static TutorialManager instance;

    public static TutorialStep step;
    public static InfravisionTutStep infravisionStep;
    public static PowerRechargerTutStep rechargerStep;
    public static QTETutStep qteStep;
    static BountyTutStep _bountyStep;
    static DailyMissionTutStep _dailyMissionStep;
    public static BoostTutStep boostStep;
    public TutorialStep resetStep;

    public static List<TutorialEvent> completedEvents = new List<TutorialEvent>();
    public static bool boostTutControlEnabled = false; // check true if move button touch should call changing boost step
    public static bool zoomInCompleted = false;
    /// <summary>
    /// Static, so Load parses prefs at most once even if the manager is created again.
    /// </summary>
    public static bool loadedPrefs = false;

    public static event Action<TutorialStep> StepChangedEvent;
    public static event Action<InfravisionTutStep> InfravisionStepChangedEvent;
    public static event Action<BoostTutStep> BoostStepChangedEvent;
    public static event Action<QTETutStep> QTEStepChangedEvent;
    public static event Action<PowerRechargerTutStep> RechargerStepChangedEvent;
    
    
    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                Create();
            }

            return instance;
        }
    }

    public static BountyTutStep bountyStep { get { return _bountyStep; } set { _bountyStep = value; } }
    public static DailyMissionTutStep dailyMissionStep { get { return _dailyMissionStep; } set { _dailyMissionStep = value; } }

    public static void Create()
    {

        // Once the tutorial is finished no manager is created, and Instance returns null.
        if (instance || IsAllDone())
            return;
        // instance is set before Init, so Load's calls to Instance find this manager and do not
        // create a second one.
        instance = GlobalHelper.SpawnScriptInstance<TutorialManager>(PersistentAnchor.Get());
        instance.Init();
    }

    

    private void Init()
    {
        Load();
    }


    public static void Save(bool save = false)
    {
        TutorialStep _step = step;
        BoostTutStep _boostStep = boostStep;
        // Boost values 0 to 2 are saved as NotTrigerred and ItemsPageTutSetted as GoToItemsPage,
        // so a reload resumes boost from its start or from the items-page prompt.
        if ((int)_boostStep <= 2)
            _boostStep = BoostTutStep.NotTrigerred;
        if (_boostStep == BoostTutStep.ItemsPageTutSetted)
            _boostStep = BoostTutStep.GoToItemsPage;
        
        string tutorialEvents = string.Empty;
        StringBuilder sb = new StringBuilder();
        foreach (TutorialEvent th in completedEvents)
        {
            // Example: events 3 and 7 build "3;7;", and the trailing separator is then cut to give
            // "3;7".
            sb.Append((int)th).Append(";");    
        }

        tutorialEvents = sb.ToString();
        if (tutorialEvents.EndsWith(";"))
            tutorialEvents = tutorialEvents.Remove(tutorialEvents.Length - 1);
        
        PlayerPrefsController.prefsContainer.tutorialEvents = tutorialEvents;
        
        sb.Clear();
        // Order is main, infravision, recharger, bounty, boost, qte, daily mission; Load reads
        // data[0] to data[6] in that order.
        sb.Append((int) _step).Append(";").Append((int) infravisionStep).Append(";")
            .Append((int) rechargerStep).Append(";").Append((int)bountyStep).Append(";")
            .Append((int)_boostStep).Append(";").Append((int)qteStep).Append(";")
            .Append((int)dailyMissionStep);
        PlayerPrefsController.prefsContainer.tutorialState = sb.ToString();
        if (save)
            PlayerData.Save();
    }

    public static void Load()
    {
        if (!loadedPrefs)
        {
            loadedPrefs = true;
            var state = PlayerPrefsController.prefsContainer.tutorialState;
            
            var eventsString = PlayerPrefsController.prefsContainer.tutorialEvents;
            // An empty events string leaves completedEvents as it is; otherwise the list is
            // replaced. int.Parse throws on any empty or non-numeric part.
            if (!string.IsNullOrEmpty(eventsString))
            {
                string[] split = eventsString.Split(new[] {';'});
                completedEvents.Clear();
                for (int i = 0; i < split.Length; i++)
                {
                    completedEvents.Add((TutorialEvent) int.Parse(split[i]));
                }
            }
            if (!string.IsNullOrEmpty(state))
            {
                // Needs at least seven fields; fewer make the indexing throw.
                string[] data = state.Split(new [] {';'});
                step = (TutorialStep) int.Parse(data[0]);
                infravisionStep = (InfravisionTutStep)int.Parse(data[1]);
                rechargerStep = (PowerRechargerTutStep) int.Parse(data[2]);
                bountyStep = (BountyTutStep)int.Parse(data[3]);
                boostStep = (BoostTutStep)int.Parse(data[4]);
                // Same boost remapping as Save, so state saved under an older rule is mapped the
                // same way.
                if ((int)boostStep <= 2)
                    boostStep = BoostTutStep.NotTrigerred;
                if (boostStep == BoostTutStep.ItemsPageTutSetted)
                    boostStep = BoostTutStep.GoToItemsPage;
                qteStep = (QTETutStep) int.Parse(data[5]);
                dailyMissionStep = (DailyMissionTutStep) int.Parse(data[6]);
                // At step 80 or above the saved step is kept. Below that, StartTutorial resets the
                // main step to TouchMoveButtons instead of resuming the saved one.
                if ((int)step < 80)
                    Instance.StartTutorial();

            }
            else
            {
                Instance.StartTutorial();
            }
        }
    }

    public static bool CurrentStep(TutorialStep currentStep)
    {
        if (!IsAllDone() && step == currentStep)
            return true;
        return false;
    }

    void StartTutorial()
    {
        ChangeStep(TutorialStep.TouchMoveButtons);
    }

    public static void ChangeStep(TutorialStep _step)
    {
        step = _step;
        // Raised even when the step is unchanged; unlike ChangePowerRechargerStep, nothing is
        // saved here.
        if (StepChangedEvent != null)
            StepChangedEvent(step);
    }

    public static void ChangeInfravisionStep(InfravisionTutStep _step)
    {
        infravisionStep = _step;
        if (InfravisionStepChangedEvent != null)
            InfravisionStepChangedEvent(infravisionStep);
    }

    public static void ChangeBoostStep(BoostTutStep _step)
    {
        boostStep = _step;
        if (BoostStepChangedEvent != null)
            BoostStepChangedEvent(boostStep);
    }

    public static void ChangePowerRechargerStep(PowerRechargerTutStep _step)
    {
        rechargerStep = _step;
        if (RechargerStepChangedEvent != null)
            RechargerStepChangedEvent(rechargerStep);
        // This is the only change method that saves; the others leave it to a later Save call.
        TutorialManager.Save(false);
    }

    /// <summary>
    /// Changes memory only; nothing is stored until Save. The main step goes to BuyFirstGun, not
    /// the TouchMoveButtons step that StartTutorial uses.
    /// </summary>
    internal static void ResetProgress()
    {
        step = TutorialStep.BuyFirstGun;
        infravisionStep = InfravisionTutStep.NotTrigerred;
        boostStep = BoostTutStep.NotTrigerred;
        qteStep = QTETutStep.NotTrigerred;
        rechargerStep = PowerRechargerTutStep.NotTrigerred;
        bountyStep = BountyTutStep.NotTrigerred;
        dailyMissionStep = DailyMissionTutStep.NotTrigerred;
        completedEvents.Clear();
    }

    public static void ChangeQTEStep(QTETutStep _step)
    {
         qteStep = _step;
        if (QTEStepChangedEvent != null)
            QTEStepChangedEvent(qteStep);
    }

    public static bool IsQTETutActive()
    {
        // True for qte values 1 to 19.
        return (qteStep > 0 && (int)qteStep < 20);
    }

    public static bool StepIsDone(TutorialStep _step)
    {
        // Strictly greater, so the current step itself is not done: with step at 50, StepIsDone of
        // 50 is false and of 49 is true.
        return (int)step > (int)_step;
    }
    public static bool InfraStepIsDone(InfravisionTutStep _step)
    {
        return infravisionStep > _step;
    }

    public static bool IsMainDone()
    {
        // Compares the raw value, so every step numbered 340 or higher counts as done.
        return (int)step >= 340;
    }
    public static bool IsAllDone()
    {
        return step == TutorialStep.TutorialFinished;
    }

    public static void TutorialEventCompleted(TutorialEvent tutorialEvent)
    {
        if (!completedEvents.Contains(tutorialEvent))
            completedEvents.Add(tutorialEvent);
        // Contains keeps duplicates out, so the tutorial finishes only once every enum name's
        // event has been completed.
        if (completedEvents.Count == Enum.GetNames(typeof(TutorialEvent)).Length)
        {
            step = TutorialStep.TutorialFinished;
        }
        Save(false);
    }


    public void DebugSetStep(TutorialStep _step)
    {
        step = _step;
        // Save defaults to false, so only the prefs container fields change and PlayerData.Save is
        // not called.
        Save();
    }

    string GetTag()
    {
        return "[TutorialManager] ";
    }
}
