/*
 * Runs the game's modal pop-ups from one persistent singleton: it builds and caches pop-up
 * prefabs, shows them over a blurred background and closes them again. Callers use the CreatePopup
 * overloads (PopupType → data id → Hashtable unpacking → full setup) or a specialised Show method.
 * Each of these stores the shown controller in activeAnimationHelper/activePopupController and
 * calls FadeInBG. Closing goes through ClosePopup, TryClosePopup or QuickClosePopup, which run the
 * queued popupOnClose callbacks and unload the pop-up data asset. The static popupAnimationCount
 * is raised while slide or fade animations run, and most show and close calls refuse to act while
 * it is above zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MIVEFEN.ProjectModificators;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PopupHelper : PersistentSingleton<PopupHelper>
{
    /// <summary>
    /// Parameterless, voidless callback signature; it declares only a type and holds no state.
    /// </summary>
    public delegate void VoidAction();

    /// <summary>
    /// Three named choices; nothing in this class reads or switches on them.
    /// </summary>
    public enum PopupFreeOptions
    {
        MovieOption,
        SocialOption,
        None
    }

    /// <summary>
    /// NONE, PopUp1 and PopUp2 mark the two generic pop-up slots (see currentActivePopup); the
    /// others are pop-up kinds that CreatePopup(PopupType, ...) maps to a popupDataSO.popupData entry.
    /// </summary>
    public enum PopupType
    {
        NONE,
        PopUp1,
        PopUp2,
        BuyItem,
        AdAndIap,
        GunGoldPopup,
        GunPremiumPopup,
        GunImportPopup,
        GunGoldErrorPopupWithIAP,
        GunGoldErrorPopupWithIAPAndLock,
        GunImportErrorPopUpWithIAP,
        GunPremiumErrorPopUpWithIAP
    }

    /// <summary>
    /// Backing store for popupAnimationCount; always change it through that property so the
    /// four-second reset coroutine is restarted.
    /// </summary>
    private static int _popupAnimationCount;

    public const string noneAction = "NONE";

    //PREFABS
    public GameObject DEBUGPOPUP;
    public GameObject DEBUGPOPUPOneBtn;
    public GameObject levelUpPopup;
    public GameObject exitPopup;
    public GameObject raterPopup;
    public GameObject infoPopup;
    public GameObject conflictPopup;
    public GameObject optionsPopup;
    public GameObject optionsPopupGamepad;

    /// <summary>
    /// True when a new pop-up will open right after the current one closes. ClosePopup then skips
    /// both the instant hide and the background fade-out, so the blur stays up for the next pop-up.
    /// Clear resets it to false.
    /// </summary>
    public static bool isPopupAfterClose;
    /// <summary>
    /// One-shot callbacks for the next close: PopupClosed runs them in order and then empties the
    /// list.
    /// </summary>
    public static List<Action> popupOnClose = new List<Action>();

    /// <summary>
    /// Holds a PopupType value as an int: NONE before any generic pop-up, otherwise PopUp1 or
    /// PopUp2 for the generic slot used last.
    /// </summary>
    public static int currentActivePopup;
    /// <summary>
    /// Makes fadeAnimEnabled report true even in game. The animated branch of ClosePopup sets it
    /// back to false.
    /// </summary>
    public static bool forceFadeAnim;

    //SCENE GAMEOBJECTS
    public Renderer BlendBG;

    /// <summary>
    /// Holder object of the pop-up now shown; QuickFadeOut sets it to null and PopupIsActive tests
    /// it.
    /// </summary>
    [HideInInspector] public GameObject activePopup;

    private BasicPopupController _activePopupController;

    [HideInInspector] public AnimationHelper activeAnimationHelper;
    /// <summary>
    /// Set while the blurred background is up; FadeInBG returns at once while it is true, and
    /// QuickFadeOut clears it.
    /// </summary>
    public bool blendActive;

    /// <summary>
    /// Cache of pop-up instances by key (for example "GenericPopup1", "ExitPopup",
    /// "SpecialOfferPopup" plus an id), so each prefab is instantiated once and reused.
    /// </summary>
    public Dictionary<string, AnimationHelper> popups = new Dictionary<string, AnimationHelper>();

    /// <summary>
    /// Set by CreatePopupSpecial; the next ClosePopup that gets past its early returns clears it
    /// and plays the out animation of the cached special pop-up.
    /// </summary>
    [HideInInspector] public bool specialPopupActive;
    /// <summary>
    /// True between FadeInSpecialOffer and the end of the special-offer fade-out; it sends FadeOut
    /// down the special-offer path.
    /// </summary>
    private bool specialOfferPopupActive;
    public MenuBlur blurCam;
    public Renderer blurBGRenderer;

    /// <summary>
    /// Loaded on demand by popupDataSO and unloaded by Clear on every close, so the next access
    /// loads it again.
    /// </summary>
    private PopupDataSO _popupDataSO;

    /// <summary>
    /// Raised once FadeInBG has finished and released its animation count; onFadeDeactivated is the
    /// matching hook at the end of FadeOutBG.
    /// </summary>
    public static Action onFadeActivated;
    public static Action onFadeDeactivated;

    /// <summary>
    /// Local Z of BlendBG: FadeInSpecialOffer moves it to specialPopupZ and FadeInBGSpecialOffer
    /// moves it back to normalZ afterwards.
    /// </summary>
    private float normalZ = 0.9f;
    private float specialPopupZ = -0.4f;

    protected PopupHelper()
    {
    }

    /// <summary>
    /// Reads the stored count, passing the modificator value "ItemHelperPopupCnt" to the getter,
    /// presumably as its default; each write saves PlayerData at once.
    /// </summary>
    public static int itemHelperPopupCnt
    {
        get
        {
            return PlayerPrefsController.prefsContainer.GetItemHelperPopupCnt(
                ModificatorsManager.Instance.GetInt("ItemHelperPopupCnt"));
        }
        set
        {
            PlayerPrefsController.prefsContainer.itemHelperPopupCnt = value;
            PlayerData.Save();
        }
    }

    /// <summary>
    /// Whenever a non-null controller is assigned, selection focus moves to that pop-up's main
    /// button; assigning null leaves the focus where it is.
    /// </summary>
    public BasicPopupController activePopupController
    {
        get { return _activePopupController; }
        set
        {
            _activePopupController = value;
            if (_activePopupController != null)
            {
                FlowManager.ShiftSelectionTo(activePopupController.SelectMainBtn());
            }
        }
    }

    /// <summary>
    /// Runs every queued close callback and then Clear. The loop reads Count again on each pass, so
    /// a callback added during the loop also runs before the list is emptied.
    /// </summary>
    private static void PopupClosed()
    {
        for (var i = 0; i < popupOnClose.Count; i++)
        {
            popupOnClose[i].Invoke();
        }
        Clear();
    }

    /// <summary>
    /// The flag only goes from false to true here; passing false never clears a true value set by
    /// an earlier caller. Only Clear resets it.
    /// </summary>
    public static void SetOnClose(Action item, bool _isPopupAfterClose = false)
    {
        popupOnClose.Add(item);
        if (!isPopupAfterClose && _isPopupAfterClose)
        {
            isPopupAfterClose = true;
        }
    }

    /// <summary>
    /// Removes one occurrence of the callback; a callback that was never added is ignored.
    /// </summary>
    public static void Remove(Action item)
    {
        if (popupOnClose.Contains(item))
        {
            popupOnClose.Remove(item);
        }
    }

    /// <summary>
    /// Called after each close: it unloads the pop-up data asset, drops all pending callbacks and
    /// resets isPopupAfterClose.
    /// </summary>
    public static void Clear()
    {
        Resources.UnloadAsset(Instance._popupDataSO);
        Instance._popupDataSO = null;
        popupOnClose.Clear();
        isPopupAfterClose = false;
    }

    /// <summary>
    /// Lazily loads the "PopupDataSO" asset from Resources and keeps it until the next Clear.
    /// </summary>
    public PopupDataSO popupDataSO
    {
        get
        {
            if (_popupDataSO == null)
            {
                _popupDataSO = Resources.Load<PopupDataSO>("PopupDataSO");
            }

            return _popupDataSO;
        }
    }

    /// <summary>
    /// Each assignment stops the pending ResetAnimationCounter and starts it again while the new
    /// value is positive. Example: 0→1 at t, then 1→2 at t+1 restarts the timer, so with no further
    /// change the count is forced to 0 at t+5. Decreasing to 0 leaves no timer running.
    /// </summary>
    public static int popupAnimationCount
    {
        get { return _popupAnimationCount; }
        set
        {
            Instance.StopCoroutine("ResetAnimationCounter");
            _popupAnimationCount = value;

            if (_popupAnimationCount > 0 && Instance != null)
            {
                Instance.StartCoroutine("ResetAnimationCounter");
            }
        }
    }

    /// <summary>
    /// Fading and slide animations are used outside the Ingame state, or in game when forceFadeAnim
    /// is set.
    /// </summary>
    public static bool fadeAnimEnabled
    {
        get
        {
            return GameStatusHolder.gameStatus != GameStatus.Ingame || forceFadeAnim;
        }
    }

    /// <summary>
    /// True when no pop-up or fade animation is counted as running.
    /// </summary>
    public static bool CheckAnimCnt()
    {
        return popupAnimationCount <= 0;
    }

    /// <summary>
    /// A pop-up counts as shown while an AnimationHelper is registered as active, whether or not it
    /// is still animating.
    /// </summary>
    public bool anyPopupActive
    {
        get { return activeAnimationHelper != null; }
    }

    /// <summary>
    /// After a scene load, prunes cache entries whose AnimationHelper was destroyed with the old
    /// scene. It iterates over a ToArray snapshot so that removing keys does not change the
    /// dictionary being enumerated.
    /// </summary>
    private void OnLevelWasLoaded(int no)
    {
        var activePopups = popups.ToArray();
        foreach (var popup in activePopups)
        {
            if (popup.Value == null)
            {
                popups.Remove(popup.Key);
            }
        }
    }

    /// <summary>
    /// Same pruning as after a level load, done when this component is enabled.
    /// </summary>
    private void OnEnable()
    {
        var activePopups = popups.ToArray();
        foreach (var popup in activePopups)
        {
            if (popup.Value == null)
            {
                popups.Remove(popup.Key);
            }
        }
    }

    /// <summary>
    /// Registers this component as the singleton instance through Set.
    /// </summary>
    private void Awake()
    {
        Set(this);
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Started by the popupAnimationCount setter. If the count is still positive four seconds after
    /// its last change, it is forced to 0, so a missing decrement cannot block pop-ups for good.
    /// </summary>
    public IEnumerator ResetAnimationCounter()
    {
        yield return new WaitForSeconds(4f);
        if (popupAnimationCount > 0)
        {
            popupAnimationCount = 0;
        }
    }

    /// <summary>
    /// Lowers the count by one but never below zero; the name argument is ignored here.
    /// </summary>
    public static void DecreaseAnimationCounter(string name = "")
    {
        popupAnimationCount--;
        if (popupAnimationCount < 0)
        {
            popupAnimationCount = 0;
        }
    }

    /// <summary>
    /// Calls are compiled in only when the DEBUGBUILD symbol is defined.
    /// </summary>
    [Conditional("DEBUGBUILD")]
    public static void CreateDEBUGPopup(string title, string leftBtnText, string rightBtnText, Vector3 pos,
        Action noAction = null, Action okAction = null)
    {
    }

    /// <summary>
    /// Shows an already existing daily-reward pop-up instead of a cached one. It registers that
    /// pop-up as active, slides it and both paginator arrows in, and fades in the background. It
    /// also adds 2 to Global.animationCounter on top of this class's own counter.
    /// </summary>
    public static void ShowDailyPopup(AnimationHelper animHelper)
    {
        SwrveEventsController.SendEvent("navigation.daily_rewards");
        Instance.activeAnimationHelper = animHelper;
        animHelper.isActive = true;
        popupAnimationCount++;
        Instance.activePopup = animHelper.gameObject;
        // Global.animationCounter is a separate counter from popupAnimationCount, and nothing in
        // this class lowers it.
        Global.animationCounter += 2;
        CoroutineManager.LaunchCoroutine(animHelper.PlayAnimationDelayed("SlideInTopPopup", 0f));
        CoroutineManager.LaunchCoroutine(AnimationManager.instance.dailyRewardPrev.PlayAnimationDelayed("PaginatorLeftSlideIn", 0f));
        CoroutineManager.LaunchCoroutine(AnimationManager.instance.dailyRewardNext.PlayAnimationDelayed("PaginatorRightSlideIn", 0f));
        Instance.StartCoroutine(FadeInBG());
        SoundManager.Instance.PlayVerticalMove();
    }

    /// <summary>
    /// Builds a new PopupData from popupDataSO.popupData[id] and applies Override only when
    /// overrideParameters is given. It then unpacks the Hashtable by fixed keys ("BtnAction",
    /// "PopupText", "ButtonText", "ButtonType", "SignText", "PopupIcon", "SignIcon",
    /// "ButtonActive", the "Iap…" keys, "CloseAction", "CreatedAction") into the full overload.
    /// </summary>
    public static void CreatePopup(int id, Hashtable parameters, bool playSound, Hashtable overrideParameters = null)
    {
        PopupData data;
        if (overrideParameters != null)
        {
            data = new PopupData(Instance.popupDataSO.popupData[id]);
            data.Override(overrideParameters);
        }
        else
        {
            data = new PopupData(Instance.popupDataSO.popupData[id]);
        }
        CreatePopup(data, parameters.GetArrayFromHash<BasicPopupController.PopupButtonAction>("BtnAction"),
            parameters.GetArrayFromHash<StringData>("PopupText"), parameters.GetArrayFromHash<StringData>("ButtonText"),
            parameters.GetArrayFromHash<Button.ButtonType>("ButtonType"), parameters.GetArrayFromHash<StringData>("SignText"),
            parameters.GetArrayFromHash<Sprite>("PopupIcon"), parameters.GetArrayFromHash<Sprite>("SignIcon"),
            parameters.GetArrayFromHash<bool>("ButtonActive"), parameters.GetFromHash<Sprite>("IapItemSprite"),
            parameters.GetFromHash<Sprite>("IapAmountSprite"), parameters.GetFromHash<StringData>("IapAmountText"),
            parameters.GetFromHash<StringData>("IapPriceText"),
            parameters.GetFromHash<BasicPopupController.PopupButtonAction>("IapBtnAction"),
            parameters.GetFromHash<bool>("IapActive"), parameters.GetFromHash<Action>("CloseAction"), parameters.GetFromHash<Action<GameObject>>("CreatedAction"));

        if (playSound)
        {
            SoundManager.Instance.PlayVerticalMove();
        }
    }

    /// <summary>
    /// Shows the popupDataSO.popupData entry laid out like the kind: 3 the one-button buy or shop
    /// confirm with an IAP panel, 1 the three-line one-button confirm, 9 the shortage pop-up with
    /// video and shop buttons, a sign and an IAP panel.
    /// </summary>
    public static void CreatePopup(PopupType type, Hashtable parameters, bool playSound = true, Hashtable overrideParameters = null)
    {
        int id;
        switch (type)
        {
            case PopupType.GunImportPopup:
                id = 1;
                break;
            case PopupType.AdAndIap:
            case PopupType.GunGoldErrorPopupWithIAPAndLock:
            case PopupType.GunImportErrorPopUpWithIAP:
            case PopupType.GunPremiumErrorPopUpWithIAP:
                id = 9;
                break;
            default: // BuyItem, GunGoldPopup, GunPremiumPopup, GunGoldErrorPopupWithIAP
                id = 3;
                break;
        }
        CreatePopup(id, parameters, playSound, overrideParameters);
    }

    /// <summary>
    /// Shows a generic pop-up. An active pop-up is first closed through its custom close action,
    /// with forceFadeAnim and isPopupAfterClose set so the background stays. Then one of two cached
    /// generic instances is chosen, set up, registered as active and slid in, and the background
    /// blur is faded in.
    /// </summary>
    public static void CreatePopup(PopupData popupData, BasicPopupController.PopupButtonAction[] buttonActions,
        StringData[] popupsTexts, StringData[] buttonTexts, Button.ButtonType[] buttonsType,
        StringData[] signTexts, Sprite[] popupIcons, Sprite[] signIcons, bool[] buttonsActive,
        Sprite additionalWindowsItemSprite = null, Sprite additionalWindowsAmountSprite = null, StringData additionalWindowItemAmount = null,
        StringData additionalWindowPriceText = null, BasicPopupController.PopupButtonAction additionalWindowsAction = null,
        bool additionalWindowButtonActive = true, Action _closeAction = null, Action<GameObject> onCreated = null)
    {
        PopupGenericController popupController;
        GameObject newPopUp = null;

        var popupWasClosed = false;

        // Setting isPopupAfterClose before the close action runs tells ClosePopup to keep the
        // blur. forceFadeAnim makes the outgoing pop-up animate even in game.
        if (Instance.activeAnimationHelper != null)
        {
            popupWasClosed = true;
            forceFadeAnim = true;
            isPopupAfterClose = true;
            Instance.activePopupController.RunCustomCloseAction();
        }

        // The two slots alternate: NONE or PopUp2 leads to PopUp1, and PopUp1 leads to PopUp2.
        // Three calls in a row therefore use GenericPopup1, GenericPopup2 and then GenericPopup1,
        // so consecutive generic pop-ups never share one instance.
        if (currentActivePopup == (int)PopupType.NONE || currentActivePopup == (int)PopupType.PopUp2)
        {
            currentActivePopup = (int)PopupType.PopUp1;
            if (!Instance.popups.ContainsKey("GenericPopup1"))
            {
                newPopUp = Instantiate(Resources.Load<GameObject>("GenericPopup"));
                popupController = newPopUp.GetComponent<PopupGenericController>();
                Instance.popups.Add("GenericPopup1", popupController.animationHelper);
            }
            else
            {
                popupController = Instance.popups["GenericPopup1"].GetComponent<PopupGenericController>();
            }

            popupController.popupID = "GenericPopup1";
        }
        else
        {
            currentActivePopup = (int)PopupType.PopUp2;
            if (!Instance.popups.ContainsKey("GenericPopup2"))
            {
                newPopUp = Instantiate(Resources.Load<GameObject>("GenericPopup"));
                popupController = newPopUp.GetComponent<PopupGenericController>();
                Instance.popups.Add("GenericPopup2", popupController.animationHelper);
            }
            else
            {
                popupController = Instance.popups["GenericPopup2"].GetComponent<PopupGenericController>();
            }

            popupController.popupID = "GenericPopup2";
        }

        // Unlike the special and offer pop-ups, this callback runs on every call, including when a
        // cached instance is reused.
        if (onCreated != null && popupController != null)
        {
            onCreated(popupController.gameObject);
        }

        // The slot name is derived again from currentActivePopup; it always equals the popupID
        // assigned above.
        popupController.SetupWithSize(popupData, currentActivePopup == (int)PopupType.PopUp1 ? "GenericPopup1" : "GenericPopup2",
            buttonActions, popupsTexts, buttonTexts, buttonsType, signTexts, popupIcons, signIcons, buttonsActive,
            additionalWindowsItemSprite, additionalWindowsAmountSprite, additionalWindowItemAmount, additionalWindowPriceText,
            additionalWindowsAction, additionalWindowButtonActive, _closeAction);

        Instance.activeAnimationHelper = popupController.animationHelper;
        popupController.animationHelper.isActive = true;

        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.activePopupController = popupController;

        popupController.gameObject.SetActive(true);
        
        // In game and post-game, the pop-up is placed 0.3 units in front of the GUI root along Z.
        if (GameStatusHolder.gameStatus == GameStatus.Ingame || GameStatusHolder.gameStatus == GameStatus.Postgame)
        {
            popupController.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.3f);
        }

        // Shown in game without a pop-up just closed, it appears in place with no slide. Otherwise
        // the slide-in runs and is counted in popupAnimationCount.
        if (GameStatusHolder.gameStatus == GameStatus.Ingame && !popupWasClosed)
        {
            Instance.activeAnimationHelper.holder.SetActive(true);
            Instance.activeAnimationHelper.holder.transform.localPosition = Vector3.zero;
        }
        else
        {
            popupAnimationCount++;
            CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("SlideInTopPopup"));
        }

        // FadeInBG does nothing if the blur is already up, for example when this pop-up replaced
        // another.
        Instance.StartCoroutine(FadeInBG());
    }

    /// <summary>
    /// Same id-to-PopupData and Hashtable unpacking as CreatePopup(int, ...), plus the in and out
    /// animation names, and without the sound option.
    /// </summary>
    public static void CreatePopupSpecial(int id, Hashtable parameters, Hashtable overrideParameters = null,
        string animInName = "SlideInBottomBarPopup", string animOutName = "SlideOutBottomBarPopup")
    {
        PopupData data;
        if (overrideParameters != null)
        {
            data = new PopupData(Instance.popupDataSO.popupData[id]);
            data.Override(overrideParameters);
        }
        else
        {
            data = new PopupData(Instance.popupDataSO.popupData[id]);
        }

        CreatePopupSpecial(data, parameters.GetArrayFromHash<BasicPopupController.PopupButtonAction>("BtnAction"),
            parameters.GetArrayFromHash<StringData>("PopupText"), parameters.GetArrayFromHash<StringData>("ButtonText"),
            parameters.GetArrayFromHash<Button.ButtonType>("ButtonType"), parameters.GetArrayFromHash<StringData>("SignText"),
            parameters.GetArrayFromHash<Sprite>("PopupIcon"), parameters.GetArrayFromHash<Sprite>("SignIcon"),
            parameters.GetArrayFromHash<bool>("ButtonActive"), parameters.GetFromHash<Sprite>("IapItemSprite"),
            parameters.GetFromHash<Sprite>("IapAmountSprite"), parameters.GetFromHash<StringData>("IapAmountText"),
            parameters.GetFromHash<StringData>("IapPriceText"),
            parameters.GetFromHash<BasicPopupController.PopupButtonAction>("IapBtnAction"),
            parameters.GetFromHash<bool>("IapActive"), parameters.GetFromHash<Action>("CloseAction"), parameters.GetFromHash<Action<GameObject>>("CreatedAction"),
            animInName, animOutName);
    }

    /// <summary>
    /// Shows the bottom-bar style special pop-up next to any regular pop-up. It does not become
    /// activeAnimationHelper and does not fade the background; it only sets specialPopupActive and
    /// plays its own in animation.
    /// </summary>
    public static void CreatePopupSpecial(PopupData popupData, BasicPopupController.PopupButtonAction[] buttonActions,
        StringData[] popupsTexts, StringData[] buttonTexts, Button.ButtonType[] buttonsType,
        StringData[] signTexts, Sprite[] popupIcons, Sprite[] signIcons, bool[] buttonsActive,
        Sprite additionalWindowsItemSprite = null, Sprite additionalWindowsAmountSprite = null, StringData additionalWindowItemAmount = null,
        StringData additionalWindowPrice = null, BasicPopupController.PopupButtonAction additionalWindowsAction = null,
        bool additionalWindowButtonActive = true, Action _closeAction = null, Action<GameObject> onCreated = null, string animInName = "SlideInBottomBarPopup",
        string animOutName = "SlideOutBottomBarPopup")
    {
        Instance.specialPopupActive = true;
        
        PopupGenericController popupController;
        // onCreated only runs when the instance is first created, not when the cached one is
        // reused.
        if (!Instance.popups.ContainsKey("SpecialPopup"))
        {
            var newPopUp = Instantiate(Resources.Load<GameObject>("GenericPopupSpecial"));
            popupController = newPopUp.GetComponent<PopupGenericController>();
            Instance.popups.Add("SpecialPopup", popupController.animationHelper);
            if (onCreated != null && newPopUp != null)
            {
                onCreated(newPopUp);
            }
        }
        else
        {
            popupController = Instance.popups["SpecialPopup"].GetComponent<PopupGenericController>();
        }

        popupController.SetupWithSize(popupData, "SpecialPopup", buttonActions,
            popupsTexts, buttonTexts, buttonsType, signTexts, popupIcons, signIcons, buttonsActive,
            additionalWindowsItemSprite, additionalWindowsAmountSprite, additionalWindowItemAmount, additionalWindowPrice,
            additionalWindowsAction, additionalWindowButtonActive, _closeAction);
        

        // This increment has no matching decrement in this class; the four-second reset clears it
        // if nothing else does.
        popupAnimationCount++;

        // The in and out animation names are stored on the helper, so the later PlayOutAnim in
        // ClosePopup uses the animOutName given here.
        AnimationHelper newAnim = popupController.GetComponent<AnimationHelper>();
        newAnim.SetAnims(animInName, animOutName);

        // The special pop-up goes 0.6 units in front of the GUI root, in front of regular pop-ups
        // placed at 0.3.
        if (GameStatusHolder.gameStatus == GameStatus.Ingame || GameStatusHolder.gameStatus == GameStatus.Postgame)
        {
            popupController.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.6f);
        }

        CoroutineManager.LaunchCoroutine(newAnim.PlayInAnim());
    }

    /// <summary>
    /// Shows the special-offer pop-up for the offer's template. The layout comes from
    /// popupDataSO.specialOfferPopupData[offerTemplateID], and the instance is cached per template.
    /// Its buttons switch to the Popup mechanic, and the background fades in at the special-offer
    /// depth.
    /// </summary>
    public static void ShowSpecialOfferPopup(SpecialOffer offer, BasicPopupController.PopupButtonAction[] buttonActions,
        StringData[] popupsTexts, StringData[] buttonTexts,
        Sprite[] popupIcons, bool[] buttonActive, int previewGun, Action _closeAction = null, Action<GameObject> onCreated = null)
    {
        PopupSpecialOfferController popupController;
        SpecialOfferPopupData data = Instance.popupDataSO.specialOfferPopupData[offer.offerTemplateID];

        GameObject newPopUp = null;

        if (Instance.activeAnimationHelper != null)
        {
            Instance.activePopupController.RunCustomCloseAction();
        }

        // One cache entry per template: template 3 gives the key "SpecialOfferPopup3".
        string offerName = "SpecialOfferPopup" + offer.offerTemplateID;

        if (!Instance.popups.ContainsKey(offerName))
        {
            newPopUp = Instantiate(Resources.Load<GameObject>("SpecialOffer"));
            popupController = newPopUp.GetComponent<PopupSpecialOfferController>();
            Instance.popups.Add(offerName, popupController.animationHelper);
        }
        else
        {
            popupController = Instance.popups[offerName].GetComponent<PopupSpecialOfferController>();
        }

        // newPopUp is only non-null on first instantiation, so onCreated runs once per template.
        if (onCreated != null && newPopUp != null)
        {
            onCreated(newPopUp);
        }

        popupController.SetupWithSize(data, offerName, false, buttonActions, popupsTexts, buttonTexts, popupIcons, buttonActive,
            previewGun,
            _closeAction);

        Instance.activeAnimationHelper = popupController.animationHelper;
        popupController.animationHelper.isActive = true;

        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.activePopupController = popupController;

        popupController.gameObject.SetActive(true);

        popupAnimationCount++;
        CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("SlideInTopOfferPopup"));
        // All offer buttons of this pop-up are switched to the pop-up behaviour each time it is
        // shown.
        for (var i = 0; i < popupController.specialOfferButtons.Length; i++)
        {
            popupController.specialOfferButtons[i].SetButtonMechanic(SpecialOfferButton.ButtonMechanic.Popup);
        }

        // Moves the blend to specialPopupZ and sets specialOfferPopupActive, so a later FadeOut
        // restores normalZ.
        FadeInSpecialOffer();
        SoundManager.Instance.PlaySpecialOfferPopup();
    }

    /// <summary>
    /// Opens the in-game pause pop-up (the cached "ExitPopup"), offering to end the hunt or resume.
    /// </summary>
    public static void InGamePause()
    {
        // Refuses while animations are counted, while any pop-up is active, during a forced QTE,
        // outside Ingame, or while the mission waits for the level end.
        if (popupAnimationCount > 0 || Instance.activeAnimationHelper != null ||
            GameStatusHolder.qteForcing || GameStatusHolder.gameStatus != GameStatus.Ingame ||
            MissionProgressController.instance.waitingForLevelEnd)
        {
            return;
        }

        // The in-game GUI is hidden while paused; FadeOutBG turns it back on when the state is
        // still Ingame.
        GUIController.instance.gameGUI.SetActive(false);
        var popupWasClosed = false;

        if (Instance.activeAnimationHelper != null)
        {
            popupWasClosed = true;
            forceFadeAnim = true;
            ClosePopup(false, "SlideOutBottomPopup", true);
        }

        PopupController popupController;

        if (!Instance.popups.ContainsKey("ExitPopup"))
        {
            var newPopUp = Instantiate(Instance.exitPopup);
            newPopUp.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.3f);
            popupController = newPopUp.GetComponent<PopupController>();
            Instance.popups.Add("ExitPopup", popupController.animationHelper);
            popupController.popupID = "ExitPopup";
        }
        else
        {
            popupController = Instance.popups["ExitPopup"].GetComponent<PopupController>();
        }

        // Player control is disabled here and turned back on by FadeOutBG or QuickClosePopup.
        GameController.inGameControlActive = false;

        // Description text comes from the current mission's in-game level description. Button 0
        // marks the loss as a user cancel and goes to post-game; button 1 only closes.
        popupController.Setup(new[]
            {
                MissionInitializer.instance.thisMission.GetLevelDescriptionData(GameMissionData.DescriptionOccurence.Ingame)
            },
            new[] { StringManager.GetData("popup_ingame_end_hunt"), StringManager.GetData("popup_ingame_resume_game") },
            new Action[]
            {
                () =>
                {
                    GameController.canShowSprayPopup = false;
                    GameStatusHolder.loseReason = GameStatusHolder.LoseReason.UserCancel;
                    ClosePopup(true, "SlideOutTopPopup");
                    GameController.instance.GoToPostGame();
                },
                () =>
                {
                    ClosePopup(true, "SlideOutTopPopup");
                }
            });

        popupController.gameObject.SetActive(true);

        Instance.activeAnimationHelper = popupController.animationHelper;
        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.activePopupController = popupController;

        // Without a preceding close, the pause pop-up is placed in front of the GUI and enabled
        // through its IngamePause component instead of sliding in.
        if (GameStatusHolder.gameStatus == GameStatus.Ingame && !popupWasClosed)
        {
            popupController.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.3f);
            popupController.GetComponent<IngamePause>().Enable();
        }
        else
        {
            popupAnimationCount++;
            CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("PauseSlideIn"));
        }

        Instance.StartCoroutine(FadeInBG());
    }

    /// <summary>
    /// Shows the level-up reward pop-up for PlayerData.rank. It does nothing while animations are
    /// counted or another pop-up is active, and it always plays LevelUpAnim rather than checking
    /// the game state.
    /// </summary>
    public static void LevelUpPopup()
    {
        if (popupAnimationCount > 0 || Instance.activeAnimationHelper != null)
        {
            return;
        }

        if (Instance.activeAnimationHelper != null)
        {
            ClosePopup(false, "SlideOutTopPopup", true);
        }

        PopupController popupController;
        GameObject newPopUp;

        if (!Instance.popups.ContainsKey("LevelUp"))
        {
            newPopUp = Instantiate(Instance.levelUpPopup);
            newPopUp.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.3f);
            popupController = newPopUp.GetComponent<PopupController>();
            Instance.popups.Add("LevelUp", popupController.animationHelper);
            popupController.popupID = "LevelUp";
        }
        else
        {
            popupController = Instance.popups["LevelUp"].GetComponent<PopupController>();
            popupController.transform.position = GUIController.instance.transform.position + new Vector3(0f, 0f, -0.3f);
        }

        // Claiming the reward is passed as the pop-up's ok/close action; the two buttons are the
        // share actions.
        Action okAction = popupController.GetComponent<LevelUpPopupController>().ClaimReward;

        // PlayerData.rank is used directly as the index into playerRanks, and the two reward
        // amounts are shown as "+ " texts.
        PlayerRank rank = GameDataHolder.playerRanks[PlayerData.rank];

        popupController.Setup(new[]
            {
                StringManager.GetData("other_level_x_reached", PlayerData.rank.ToString()),
                new StringData("+ " + rank.rewardQuant1), new StringData("+ " + rank.rewardQuant2)
            },
            new[] { PopupSocial.GetReward(), PopupSocial.GetReward() },
            new Action[]
            {
                popupController.GetComponent<LevelUpPopupController>().FacebookShareAddGold,
                popupController.GetComponent<LevelUpPopupController>().TwitterAddGold
            }, okAction);

        // The second share button is enabled only when PopupSocial.twitterIsAvailable() returns
        // true.
        popupController.SetButtonStatus(new[] { true, PopupSocial.twitterIsAvailable() });

        popupAnimationCount++;
        Instance.activeAnimationHelper = popupController.animationHelper;

        popupController.gameObject.SetActive(true);
        Instance.activeAnimationHelper.holder.SetActive(true);

        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.activePopupController = popupController;

        CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("LevelUpAnim"));
        Instance.StartCoroutine(FadeInBG());
    }

    private void RunFadeOut()
    {
        FadeOut();
    }

    /// <summary>
    /// Safe-to-call close: with no active controller it only fades out the background when the blur
    /// is still up. Otherwise it forwards to ClosePopup.
    /// </summary>
    public static void TryClosePopup(bool fadeOut = true, string animationName = "SlideOutTopPopup", bool forceClose = false)
    {
        if (Instance.activePopupController == null)
        {
            if (Instance.blendActive)
            {
                FadeOut();
            }
            return;
        }
        ClosePopup(fadeOut, animationName, forceClose);
    }

    /// <summary>
    /// Closes with a background fade, the default out animation and no forcing, so it does nothing
    /// while animations are counted.
    /// </summary>
    public static void ClosePopup()
    {
        ClosePopup(true, forceClose:false);
    }

    /// <summary>
    /// Main close path. It plays the out animation, or hides the pop-up at once in game, fades the
    /// background unless another pop-up follows, clears the active references and runs the close
    /// callbacks.
    /// </summary>
    public static void ClosePopup(bool fadeOut, string animationName = "SlideOutTopPopup", bool forceClose = false)
    {
        // forceClose is the only way to close while an animation is counted.
        if (popupAnimationCount > 0 && !forceClose)
        {
            return;
        }

        // With no active pop-up, it only removes a background blur that is still visible.
        if (Instance.activeAnimationHelper == null)
        {
            if (Instance.BlendBG.gameObject.activeInHierarchy)
            {
                Instance.RunFadeOut();
            }
            return;
        }

        // A null or empty name falls back to "SlideOutTopPopup".
        string finalAnimationName = string.IsNullOrEmpty(animationName)? "SlideOutTopPopup" : animationName;

        //special popup
        if (Instance.specialPopupActive)
        {
            // Raising the count here holds off further pop-ups while the special pop-up animates
            // out. Because of the null check above, this branch only runs when a regular pop-up is
            // also active.
            Instance.specialPopupActive = false;
            popupAnimationCount++;

            if (Instance.popups.ContainsKey("SpecialPopup"))
            {
                CoroutineManager.LaunchCoroutine(Instance.popups["SpecialPopup"].PlayOutAnim());
            }
            else if (Instance.popups.ContainsKey("SpecialPopupInGame"))
            {
                CoroutineManager.LaunchCoroutine(Instance.popups["SpecialPopupInGame"].PlayOutAnim());
            }
        }

        // Pending purchase and energy-timer callbacks are dropped on every close.
        ShopController.PurchaseCompleted = null;
        EnergyManager.onTimeChange = null;

        // In game with no follow-up pop-up, the pop-up is hidden at once along with the top bar.
        // In every other case it animates out, and forceFadeAnim is used up.
        if (!fadeAnimEnabled && !isPopupAfterClose)
        {
            GameGUI.instance.HideTopBar();
            Instance.activePopupController.gameObject.SetActive(false);
        }
        else
        {
            popupAnimationCount++;
            forceFadeAnim = false;
            CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed(finalAnimationName));
        }

        // When another pop-up follows (isPopupAfterClose), the blur is kept for it even if fadeOut
        // is true.
        if (fadeOut && !isPopupAfterClose)
        {
            Instance.RunFadeOut();
        }

        // The active references are cleared before PopupClosed, so callbacks that open a new
        // pop-up start from an empty state.
        Instance.activeAnimationHelper = null;
        Instance.activePopupController = null;

        PopupClosed();
    }

    /// <summary>
    /// Immediate close with no animation and no counter checks. It lets time unfreeze, gives
    /// control back, hides the pop-up and drops the blur at once.
    /// </summary>
    public static void QuickClosePopup()
    {
        TimeManager.Instance.canUnfreeze = true;
        GameController.inGameControlActive = true;
        if (Instance.activePopupController != null)
        {
            Instance.activePopupController.gameObject.SetActive(false);
        }
        QuickFadeOut();
        Instance.activeAnimationHelper = null;
        Instance.activePopupController = null;

        PopupClosed();
    }

    /// <summary>
    /// Creates an options pop-up instance without registering it in the cache or showing it.
    /// </summary>
    public static void LoadOptionsPopup()
    {
        var newPopUp = Instantiate(Instance.optionsPopup);
        var popupController = newPopUp.GetComponent<PopupController>();
    }

    /// <summary>
    /// Opens the options pop-up, replacing any active pop-up while keeping the blur.
    /// </summary>
    public static void ShowOptionsPopup()
    {
        if (popupAnimationCount > 0)
        {
            return;
        }

        // isPopupAfterClose keeps the blur during this close. Because the count was checked to be
        // zero above, the unforced ClosePopup call still goes ahead.
        if (Instance.activeAnimationHelper != null)
        {
            //cancel close anims after we set prefs
            forceFadeAnim = false;
            isPopupAfterClose = true;

            //close all other popups
            ClosePopup(false, "SlideOutBottomPopup");
        }

        SwrveEventsController.SendEvent("navigation.options");

        // Counted before the slide-in; a decrement is then expected from the animation side or
        // from the four-second reset.
        popupAnimationCount++;
        PopupController popupController;
        if (!Instance.popups.ContainsKey("OptionsPopup"))
        {
            var newPopUp = Instantiate(Instance.optionsPopup);
            popupController = newPopUp.GetComponent<PopupController>();
            Instance.popups.Add("OptionsPopup", popupController.animationHelper);
            popupController.popupID = "OptionsPopup";
        }
        else
        {
            popupController = Instance.popups["OptionsPopup"].GetComponent<PopupController>();
        }

        // The holder is activated before the controller, so the slide-in starts from a visible
        // holder.
        Instance.activeAnimationHelper = popupController.animationHelper;
        Instance.activeAnimationHelper.holder.SetActive(true);
        Instance.activePopupController = popupController;

        popupController.gameObject.SetActive(true);

        CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("SlideInTopPopup"));
        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.StartCoroutine(FadeInBG());

        SoundManager.Instance.PlayVerticalMove();
    }

    /// <summary>
    /// Preloads the gamepad options pop-up hidden. Dictionary.Add throws if "OptionsPopupGamepad"
    /// is already cached, so this can run at most once per cached instance.
    /// </summary>
    public static void LoadOptionsPopupGamepad()
    {
        var newPopUp = Instantiate(Instance.optionsPopupGamepad);
        var popupController = newPopUp.GetComponent<PopupController>();
        Instance.popups.Add("OptionsPopupGamepad", popupController.animationHelper);
        popupController.animationHelper.holder.SetActive(false);
    }

    /// <summary>
    /// Gamepad options during play: hides any active pop-up at once and shows the gamepad help in
    /// place, without a slide. Its button and close both return to the pause pop-up.
    /// </summary>
    public static void ShowOptionsPopupGamepadIngame()
    {
        if (popupAnimationCount > 0)
        {
            return;
        }

        //we close others (if any)
        if (Instance.activePopupController != null)
        {
            //close all other popups
            Instance.activePopupController.gameObject.SetActive(false);
        }

        //before popup show
        SwrveEventsController.SendEvent("navigation.options");

        PopupController popupController;
        if (!Instance.popups.ContainsKey("OptionsPopupGamepad"))
        {
            var newPopUp = Instantiate(Instance.optionsPopupGamepad);
            popupController = newPopUp.GetComponent<PopupController>();
            Instance.popups.Add("OptionsPopupGamepad", popupController.animationHelper);
            popupController.popupID = "OptionsPopupGamepad";
        }
        else
        {
            popupController = Instance.popups["OptionsPopupGamepad"].GetComponent<PopupController>();
        }

        // No description texts; the single OK button and the close action both call
        // CloseGamepadWindow.
        popupController.Setup(null, new[] { StringManager.GetData("button_ok") },
            new Action[] { CloseGamepadWindow }, CloseGamepadWindow);

        Instance.activeAnimationHelper = popupController.animationHelper;
        Instance.activePopupController = popupController;
        popupController.gameObject.SetActive(true);

        Instance.activeAnimationHelper.holder.SetActive(true);
        Instance.activeAnimationHelper.holder.transform.localPosition = Vector3.zero;
        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.StartCoroutine(FadeInBG());
    }

    /// <summary>
    /// Hides the gamepad pop-up at once, clears the active state, runs the close callbacks and then
    /// reopens the pause pop-up. InGamePause applies its own guards, so it only reopens when those
    /// pass.
    /// </summary>
    private static void CloseGamepadWindow()
    {
        if (Instance.activePopupController != null)
        {
            Instance.activePopupController.gameObject.SetActive(false);
            Instance.activeAnimationHelper = null;
            Instance.activePopupController = null;

            //reset close animation flag
            isPopupAfterClose = false;

            PopupClosed();
        }
        // Runs even when nothing was active, so this also opens the pause pop-up from a bare
        // state.
        InGamePause();
    }

    /// <summary>
    /// Menu version of the gamepad help. It closes the active pop-up through its custom close
    /// action while keeping the blur, and its OK and close both lead to ShowOptionsPopup.
    /// </summary>
    public static void ShowOptionsPopupGamepad()
    {
        if (popupAnimationCount > 0)
        {
            return;
        }

        //we close others (if any)
        var popupWasClosed = false;
        // Same replacement pattern as the generic CreatePopup: forceFadeAnim and isPopupAfterClose
        // make the outgoing pop-up animate out while the blur stays.
        if (Instance.activePopupController != null)
        {
            popupWasClosed = true;
            forceFadeAnim = true;
            //cancel close anims after we set prefs
            isPopupAfterClose = true;

            //close all other popups
            Instance.activePopupController.RunCustomCloseAction();
        }

        //before popup show
        SwrveEventsController.SendEvent("navigation.options");

        PopupController popupController;
        if (!Instance.popups.ContainsKey("OptionsPopupGamepad"))
        {
            var newPopUp = Instantiate(Instance.optionsPopupGamepad);
            popupController = newPopUp.GetComponent<PopupController>();
            Instance.popups.Add("OptionsPopupGamepad", popupController.animationHelper);
            popupController.popupID = "OptionsPopupGamepad";
        }
        else
        {
            popupController = Instance.popups["OptionsPopupGamepad"].GetComponent<PopupController>();
        }

        popupController.Setup(null, new[] { StringManager.GetData("button_ok") },
            new Action[] { ShowOptionsPopup }, ShowOptionsPopup);

        Instance.activeAnimationHelper = popupController.animationHelper;
        Instance.activeAnimationHelper.holder.SetActive(true);
        Instance.activePopupController = popupController;
        popupController.gameObject.SetActive(true);

        // The pop-up appears in place only in game when nothing was replaced; in every other case
        // it slides in.
        if (GameStatusHolder.gameStatus == GameStatus.Ingame && !popupWasClosed)
        {
            Instance.activeAnimationHelper.holder.SetActive(true);
            Instance.activeAnimationHelper.holder.transform.localPosition = Vector3.zero;
        }
        else
        {
            popupAnimationCount++;
            CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("SlideInTopPopup"));
        }

        Instance.activePopup = Instance.activeAnimationHelper.holder;
        Instance.StartCoroutine(FadeInBG());
        SoundManager.Instance.PlayVerticalMove();
    }

    /// <summary>
    /// Share button 0 of the level-up share pop-up: grants the share reward, then animates that
    /// button out so it cannot be used again. TweetAction does the same with button 1.
    /// </summary>
    private void ShareAction()
    {
        PopupSocial.FacebookShareAddGold();
        Instance.activePopupController.popupButtons[0].DeactivateWithAnim();
    }

    private void TweetAction()
    {
        PopupSocial.TwitterAddGold();
        Instance.activePopupController.popupButtons[1].DeactivateWithAnim();
    }

    /// <summary>
    /// Builds the boss-beaten share pop-up as data id 16 with two share buttons. The second button
    /// is enabled only when twitterIsAvailable() is true. Closing tries to show the daily item map.
    /// </summary>
    public void ShowMissionBeatPopup()
    {
        Hashtable param = new Hashtable();
        param.Add("BtnAction",
            new[]
            {
                new BasicPopupController.PopupButtonAction(PopupSocial.FacebookShareBoosWin),
                new BasicPopupController.PopupButtonAction(PopupSocial.TwitterShareBoosWin)
            }
        );

        param.Add("PopupText", new[] { StringManager.GetData("popup_share_boss_beaten"), StringManager.GetData("share_let_your_friends_know") });
        param.Add("ButtonText", new[] { StringManager.GetData("button_share"), StringManager.GetData("button_tweet") });
        // Both sign texts show the same reward, read from the modificator "ShareReward_Tier" plus
        // the last unlocked map, e.g. map 2 reads "ShareReward_Tier2".
        param.Add("SignText", new[] { StringManager.GetData("shopDescriptionText_3_1", ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap).ToString()),
            StringManager.GetData("shopDescriptionText_3_1",
                ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap).ToString())
        });
        param.Add("ButtonActive", new[] { true, PopupSocial.twitterIsAvailable() });
        var gold = SpriteManager.Instance.GetGoldSprite();
        param.Add("PopupIcon", new[] { gold });
        param.Add("SignIcon", new[] { gold, gold });
        param.Add("CloseAction", (Action)MainMenuController.instance.TryShowDailyItemMap);

        // id 16 is passed straight to CreatePopup(int, ...), not through a PopupType.
        CreatePopup(16, param, true);
    }


    /// <summary>
    /// Same share layout (id 16) for reaching a level. The reward text comes from the reachedlevelX
    /// shop item, and onClose becomes the pop-up's close action.
    /// </summary>
    public static void ShowLevelUpSharePopup(Action onClose)
    {
        ShopItemData shopItem = GameDataHolder.shopItems[(int)ShopItemData.ItemName.reachedlevelX];
        Hashtable param = new Hashtable();
        param.Add("BtnAction",
            new[]
            {
                new BasicPopupController.PopupButtonAction(PopupHelper.Instance.ShareAction),
                new BasicPopupController.PopupButtonAction(PopupHelper.Instance.TweetAction)
            }
        );
        param.Add("ButtonActive", new[] { true, PopupSocial.twitterIsAvailable() });
        param.Add("PopupText", new[]
        {
            StringManager.GetData("share_let_your_friends_awesome"),
            StringManager.GetData("other_share_reached_level_x", PlayerData.rank.ToString())
        });
        param.Add("ButtonText", new[] { StringManager.GetData("button_share"), StringManager.GetData("button_tweet") });
        // Both signs use the first purchase amount of that shop item, formatted as currency.
        param.Add("SignText",
            new[]
            {
                StringManager.GetData("shopDescriptionText_" + shopItem.shopItemDescrID,
                    shopItem.shopItemPurchaseItemAmount[0].ToStringCurrency()),
                StringManager.GetData("shopDescriptionText_" + shopItem.shopItemDescrID,
                    shopItem.shopItemPurchaseItemAmount[0].ToStringCurrency())
            });

        param.Add("CloseAction", onClose);

        PopupHelper.CreatePopup(16, param, true);
    }

    /// <summary>
    /// Opens the rater prefab only when no pop-up is active and nothing is animating. The instance
    /// is not cached or registered as active.
    /// </summary>
    public void ShowAppRater()
    {
        if (popupAnimationCount > 0)
        {
            return;
        }

        if (Instance.activeAnimationHelper != null)
        {
            return;
        }

        Instantiate(raterPopup);
    }

    /// <summary>
    /// One-button pop-up on data id 18. The button closes first and then runs okAction; the pos
    /// argument is not used.
    /// </summary>
    public static void CreatePopupOneBtn(string title, string buttonTextID, Vector3 pos, Action okAction = null)
    {
        Hashtable param = new Hashtable();
        param.Add("BtnAction",
            new[]
            {
                new BasicPopupController.PopupButtonAction(() =>
                {
                    ClosePopup();
                    if (okAction != null)
                    {
                        okAction();
                    }
                })
            }
        );

        param.Add("PopupText", new[] { new StringData(title) });
        param.Add("ButtonText", new[] { StringManager.GetData(buttonTextID) });
        param.Add("ButtonActive", new[] { true });

        // CreatePopup plays the vertical-move sound because playSound is true.
        CreatePopup(18, param, true);
    }

    /// <summary>
    /// Save-conflict chooser between local and cloud progress. Each call creates a new instance
    /// that is never cached. Dates are shown as day.month.year, and the two buttons call
    /// localAction and driveAction when given.
    /// </summary>
    public static void CreateConflictPopup(int expLocal, int latestBossLocal, int latestMissionLocal, DateTime dateLocal,
        int expDrive, int latestBossDrive, int latestMissionDrive, DateTime dateDrive, Action localAction = null,
        Action driveAction = null)
    {
        if (Instance.activeAnimationHelper != null)
        {
            GUIController.ClosePopup(false, "SlideOutBottomPopup");
        }

        ConflictPopup conflictPopup;
        // The previous pop-up is closed through GUIController before this new instance is created.
        var newPopUp = Instantiate(Instance.conflictPopup);

        conflictPopup = newPopUp.GetComponent<ConflictPopup>();

        conflictPopup.Setup(
            new BasicPopupController.PopupButtonAction[]
            {
                () =>
                {
                    if (localAction != null)
                    {
                        localAction();
                    }
                },
                () =>
                {
                    if (driveAction != null)
                    {
                        driveAction();
                    }
                }
            },
            new[]
            {
                expLocal.ToString(), latestBossLocal.ToString(), latestMissionLocal.ToString(),
                string.Format("{0:dd.MM.yyy}", dateLocal),
                expDrive.ToString(), latestBossDrive.ToString(), latestMissionDrive.ToString(),
                string.Format("{0:dd.MM.yyy}", dateDrive)
            },
            new[] { StringManager.Get("button_save_use_local"), StringManager.Get("button_save_use_cloud") }
        );


        // Registered as the active pop-up so ClosePopup can later close it, but no background fade
        // is started here.
        Instance.activeAnimationHelper = conflictPopup.animationHelper;
        conflictPopup.gameObject.SetActive(true);
        conflictPopup.animationHelper.isActive = true;

        Instance.activePopup = Instance.activeAnimationHelper.holder;

        Instance.activePopupController = conflictPopup;

        // The slide-in is counted like the other animated shows.
        popupAnimationCount++;
        CoroutineManager.LaunchCoroutine(Instance.activeAnimationHelper.PlayAnimationDelayed("SlideInTopPopup"));
    }

    /// <summary>
    /// Both error pop-ups pass an empty title ID with a fixed description and the "button_ok"
    /// label.
    /// </summary>
    public static void ShowConnectionErrorPopup()
    {
        CreateInfoPopup(string.Empty, "popup_connection_error", "button_ok");
    }

    public static void ShowNoInternetErrorPopup()
    {
        CreateInfoPopup(string.Empty, "popup_check_network", "button_ok");
    }

    /// <summary>
    /// One-button info pop-up on data id 18, built from string IDs. The button plays a sound,
    /// closes through ClosePopup (fading and animating), then runs okAction; onClose is also set as
    /// the close action.
    /// </summary>
    public static void CreateInfoPopup(string titleID, string descriptionID, string buttonTextID, Action onClose = null,
        Action okAction = null)
    {
        Hashtable param = new Hashtable();
        param.Add("BtnAction",
            new[]
            {
                new BasicPopupController.PopupButtonAction(() =>
                {
                    SoundManager.Instance.PlayVerticalMove();
                    ClosePopup();
                    if (okAction != null)
                    {
                        okAction();
                    }
                })
            }
        );

        param.Add("PopupText", new[] { StringManager.GetData(titleID), StringManager.GetData(descriptionID) });
        param.Add("ButtonText", new[] { StringManager.GetData(buttonTextID) });
        param.Add("CloseAction", onClose);
        param.Add("ButtonActive", new[] { true });

        CreatePopup(18, param, true);
    }

    /// <summary>
    /// Same as CreateInfoPopup, but the button closes through QuickClosePopup, so the pop-up
    /// vanishes at once and control returns without waiting for animations.
    /// </summary>
    public static void CreateInfoPopupInGame(string titleID, string descriptionID, string buttonTextID, Action onClose = null,
        Action okAction = null)
    {
        Hashtable param = new Hashtable();
        param.Add("BtnAction",
            new[]
            {
                new BasicPopupController.PopupButtonAction(() =>
                {
                    QuickClosePopup();
                    if (okAction != null)
                    {
                        okAction();
                    }
                })
            }
        );

        param.Add("PopupText", new[] { StringManager.GetData(titleID), StringManager.GetData(descriptionID) });
        param.Add("ButtonText", new[] { StringManager.GetData(buttonTextID) });
        param.Add("ButtonActive", new[] { true });
        param.Add("CloseAction", onClose);

        CreatePopup(18, param, true);
    }

    /// <summary>
    /// Starts the blur fade-in without showing any pop-up.
    /// </summary>
    public static void FadeIn()
    {
        Instance.StartCoroutine(FadeInBG());
    }

    /// <summary>
    /// Removes the blur. While a special offer is shown it goes through the special-offer path,
    /// which also restores the normal blend depth. Otherwise the blend first moves to local Z 0.2.
    /// </summary>
    public static void FadeOut()
    {
        if (Instance.specialOfferPopupActive)
        {
            FadeOutSpecialOffer();
        }
        else
        {
            Instance.BlendBG.transform.SetZLocal(0.2f);
            Instance.StartCoroutine(FadeOutBG());
        }
    }

    /// <summary>
    /// Call this instead of FadeIn when showing a special offer so FadeOut later restores the blend
    /// depth.
    /// </summary>
    public static void FadeInSpecialOffer()
    {
        Instance.specialOfferPopupActive = true;
        Instance.BlendBG.transform.SetZLocal(Instance.specialPopupZ);
        Instance.StartCoroutine(FadeInBG());
    }

    public static void FadeOutSpecialOffer()
    {
        Instance.StartCoroutine(FadeInBGSpecialOffer());
    }

    /// <summary>
    /// Waits for the full FadeOutBG, then puts the blend back at normalZ and ends special-offer
    /// mode.
    /// </summary>
    private static IEnumerator FadeInBGSpecialOffer()
    {
        yield return Instance.StartCoroutine(FadeOutBG());
        Instance.BlendBG.transform.SetZLocal(Instance.normalZ);
        Instance.specialOfferPopupActive = false;
    }

    /// <summary>
    /// Grayscale is only applied to the blur in the Ingame state.
    /// </summary>
    private static bool IsIngame()
    {
        return GameStatusHolder.gameStatus == GameStatus.Ingame;
    }

    /// <summary>
    /// Blurred-background fade-in. It counts itself as an animation, freezes time, renders the blur
    /// and ramps its alpha from 0 to 1 over about 0.3 s. It then releases its count and raises
    /// onFadeActivated.
    /// </summary>
    public static IEnumerator FadeInBG()
    {
        // Returning here keeps a second fade-in from running over an existing blur or counting
        // itself twice.
        if (Instance.blendActive)
        {
            yield break;
        }

        if (MainMenuController.instance != null)
        {
            TopBarController.instance.UpdateBackBtn(true);
        }

        // This increment is matched by DecreaseAnimationCounter at the end, so the fade itself
        // blocks new pop-ups and unforced closes.
        popupAnimationCount++;

        if (TopBarController.instance != null)
        {
            TopBarController.instance.DisableTopBar();
        }

        var useGrayscale = IsIngame();
        if (!useGrayscale)
        {
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0f);
        }

        // Time stays frozen until FadeOutBG unfreezes it, and only when
        // TimeManager.Instance.canUnfreeze allows it.
        TimeManager.FreezeTime();

        // Blur quad width follows the screen aspect: a raw aspect of 1.78 gives a scale of 3.56 ×
        // 2 × 2.
        Instance.blurBGRenderer.transform.localScale = new Vector3(Device.ScreenAspectRaw * 2f, 2f, 2f);

        Instance.blendActive = true;
        Instance.blurCam.RenderBlurBG();
        Instance.blurBGRenderer.gameObject.SetActive(true);

        // The one-frame wait before the ramp lets the freshly rendered blur be used before it
        // becomes visible.
        if (fadeAnimEnabled)
        {
            yield return null;
            var alpha = Instance.blurBGRenderer.sharedMaterial.GetFloat("_Alpha");
            float time = 0;
            // Blur depth is 0 in the menu and 15 in any other state.
            var blurZ = GameStatusHolder.gameStatus == GameStatus.Menu ? 0f : 15f;
            Instance.blurBGRenderer.transform.localPosition = new Vector3(0f, 0f, blurZ);

            while (time < 1)
            {
                // Each frame adds deltaTime/0.3: at 60 fps that is about 0.056 per frame, so the
                // ramp takes about 18 frames. Grayscale rises alongside it as time/3, reaching
                // 0.33.
                time += Time.deltaTime / 0.3f;
                if (time > 1)
                {
                    time = 1;
                }

                alpha = time;
                Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", alpha);
                if (useGrayscale)
                {
                    Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", time / 3);
                }

                yield return null;
            }

            // Writes the exact final values, since the loop stops at time = 1 but the grayscale
            // factor should end at 0.33.
            alpha = 1;
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", alpha);
            if (useGrayscale)
            {
                Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0.33f);
            }
        }
        else
        {
            // Without fade animation, alpha and grayscale jump to their final values after one
            // frame.
            yield return null;
            if (useGrayscale)
            {
                Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0.33f);
            }
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", 1);
        }

        // The extra frame runs before the count is released, so callers gated on
        // popupAnimationCount see the finished blur.
        yield return null;

        DecreaseAnimationCounter("FadeInBG");
        if (onFadeActivated != null)
        {
            onFadeActivated();
        }
    }

    /// <summary>
    /// Blurred-background fade-out. In the main menu it restores the back button to the exit
    /// pop-up. It ramps alpha from its current value down to 0, then drops the blur, unfreezes time
    /// if allowed, shows the game GUI again in game, releases its count and raises
    /// onFadeDeactivated.
    /// </summary>
    public static IEnumerator FadeOutBG()
    {
        if (MainMenuController.instance != null)
        {
            if (Global.ActivePage == Global.MenuPages.Main)
            {
                MainMenuController.instance.backButtonAction = null;
                MainMenuController.instance.backButtonAction +=
                    MainMenuController.instance.ShowExitPopup;

                AnimationManager.instance.backBtn.ChangeState(true);
            }

            TopBarController.instance.UpdateBackBtn(false);
            TopBarController.instance.EnableTopBar();
        }

        // Counted like FadeInBG and released at the end, so closing stays blocked while the blur
        // fades.
        popupAnimationCount++;

        ShopController.PurchaseCompleted = null;

        // In game the grayscale factor is left as set by the fade-in; outside the game it is reset
        // to 0 and, during the ramp, follows time/3.
        var useGrayscale = IsIngame();
        if (!useGrayscale)
        {
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0f);
        }

        if (fadeAnimEnabled)
        {
            // The fade starts 0.2 s late and re-enables the orthographic camera first.
            yield return new WaitForSeconds(0.2f);
            OrthoCam.cam.enabled = true;
            var alpha = Instance.blurBGRenderer.sharedMaterial.GetFloat("_Alpha");
            // Starting from the current alpha shortens the fade when a fade-in was cut short, e.g.
            // alpha 0.5 fades out in about 0.15 s.
            var time = alpha;

            while (time > 0)
            {
                time -= Time.deltaTime / 0.3f;
                if (time < 0)
                {
                    time = 0;
                }

                alpha = time;
                Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", alpha);
                if (!useGrayscale)
                {
                    Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", time / 3);
                }

                yield return null;
            }

            alpha = time;
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", alpha);
            if (!useGrayscale)
            {
                Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0);
            }
        }

        // QuickFadeOut then hides the blur objects and clears activePopup and blendActive, whether
        // the fade was animated or not.
        QuickFadeOut();

        yield return null;

        // Control and time only come back when TimeManager permits unfreezing.
        if (TimeManager.Instance.canUnfreeze)
        {
            GameController.inGameControlActive = true;
            TimeManager.UnFreezeTime();
        }

        if (GameStatusHolder.gameStatus == GameStatus.Ingame)
        {
            GUIController.instance.gameGUI.SetActive(true);
        }
        // Released last, after the GUI is back, so a pop-up opened from onFadeDeactivated passes
        // the animation-count checks.
        DecreaseAnimationCounter("FadeOutBG");
        if (onFadeDeactivated != null)
        {
            onFadeDeactivated();
        }
    }

    /// <summary>
    /// Drops the blur at once: alpha 0, the blur camera and renderer hidden, activePopup cleared
    /// and blendActive reset so the next FadeInBG runs in full.
    /// </summary>
    public static void QuickFadeOut()
    {
        var useGrayscale = IsIngame();
        Instance.blurBGRenderer.sharedMaterial.SetFloat("_Alpha", 0f);
        if (!useGrayscale)
        {
            Instance.blurBGRenderer.sharedMaterial.SetFloat("_GrayscaleFactor", 0f);
        }

        Instance.blurCam.HideBlurBG();
        Instance.blurBGRenderer.gameObject.SetActive(false);

        // Clearing blendActive here is what lets a later FadeInBG past its early return.
        Instance.activePopup = null;
        Instance.blendActive = false;
    }

    /// <summary>
    /// Uses UnityEngine.Object's bool conversion, so a destroyed holder also counts as no active
    /// pop-up.
    /// </summary>
    public static bool PopupIsActive()
    {
        return Instance.activePopup;
    }

    /// <summary>
    /// Fixed prefix for this class's log messages.
    /// </summary>
    private static string GetTag()
    {
        return "[PopupHelper] ";
    }
}
