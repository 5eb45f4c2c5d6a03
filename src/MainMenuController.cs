/*
 * Runs the main menu scene. It loads game data itself when the scene starts without it, sets up
 * the menu's sub-controllers, and then moves between the main, gun, map, items, bounties, daily
 * missions and shop pages as buttons and the back key are pressed. Each page change reads
 * Global.ActivePage to pick the outgoing animation, starts slides and fades through
 * CoroutineManager, raises Global.animationCounter, rebuilds backButtonAction, and writes the new
 * page into Global.ActivePage. Every method that changes Global.ActivePage first returns if
 * Global.animationCounter is above zero, so a new change cannot start while earlier animations are
 * still counted. The back key is read in Update and handled by GetBack, which deals with drag mode
 * and open popups before it runs backButtonAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this, so other code can reach the current menu controller without a reference.
    /// </summary>
    public static MainMenuController instance;
    public GameObject shopPage;
    public GameObject gunPage;
    public GameObject dailyRewardPage;
    public GameObject backButton;
    public GameObject bountiesPage;
    public GameObject itemsPage;
    public GameObject mainButtons;
    public GameObject shopSelection;
    public GameObject shopGold;
    public GameObject shopEnergy;
    public GameObject gunRenderCamera;
    public GameObject mapSelectionPage;
    public GameObject dailyNext;
    public GameObject dailyPrev;
    public GameObject profilePage;
    public GameObject dailyMissionsPage;
    public GameObject topBar;
    /// <summary>
    /// GetBack runs this delegate when no popup is open. Each page change sets it to null before
    /// any handler is added, so at most one navigation target is left. Without that reset, handlers
    /// would pile up and one back press would run several page changes in a row.
    /// </summary>
    public Action backButtonAction;
    /// <summary>
    /// backBarMain and backBarGunHolder take turns: the gun-page transitions switch the main bar
    /// off and the gun holder on.
    /// </summary>
    public GameObject backBarMain;
    public GameObject backBarGunHolder;
    public TopBarController topBarController;
    public AnimationManager animationManager;
    public BountyItemsController bountyItemsController;
    public MissionSelectionController missionSelectionController;
    public DailyItemController dailyItemController;
    public GunSelectionController gunSelectionController;
    public GunLockTimer gunLockTimer;
    public ProfileManager profile;
    public GameObject profileManagerGO;
    public SpecialOfferCam specialOfferCam;
    public TutorialPositionersHolder tutorialPositionHolder;
    /// <summary>
    /// One button label, switched between the "other_free" and "button_weapons" string ids. Shop
    /// pages show the weapons id and every other page shows the free id. This matches where
    /// FreeGoldAndWeaponAction sends the player from each page.
    /// </summary>
    public StringLabel freeGoldAndWeaponText;
    /// <summary>
    /// Set at the end of Init. Together with Global.dataLoaded it stops Init from running a second
    /// time on this instance.
    /// </summary>
    public bool initialized;
    public Camera popupCamera;
    /// <summary>
    /// Main backdrop renderer. It is switched off through a delayed Invoke of HideMainBG when the
    /// gun or map page takes over, and switched back on by ShowMainBG.
    /// </summary>
    public MeshRenderer mainBG;
    public Animator weaponBGAnimator;
    /// <summary>
    /// Name of a method on this component. OpenInitialPage runs it through Unity's Invoke when the
    /// menu started with MainLoader.debugStart set.
    /// </summary>
    public String defaultAction;

    /// <summary>
    /// Left at Vector3.zero, and the back bars are placed relative to it. For example,
    /// centerPosition - (0, 2, 0) puts the gun back bar at local (0, -2, 0).
    /// </summary>
    private Vector3 centerPosition = Vector3.zero;

    /// <summary>
    /// Delay given to PlayAnimationDelayed for windows that come in, 0.3 by default, so they follow
    /// the window going out. It is also passed to LaunchCoroutine for the map paginator when
    /// returning from a game.
    /// </summary>
    public float windowSlideInDelay = 0.3f;
    /// <summary>
    /// Delay before the main bottom bar slides back in when MainMenuAnimationIn returns from a shop
    /// page.
    /// </summary>
    public float barSlideInDelay = 0.2f;


    /// <summary>
    /// Gets the menu ready for use, once per controller. It returns at once if game data are not
    /// loaded yet or if this instance has already run. Sub-controllers are set up before the top
    /// bar and menu items are refreshed. Global.firstTime is cleared last, so the first-visit
    /// branch runs only in an Init that finds it still set.
    /// </summary>
    public void Init()
    {
        if (!Global.dataLoaded || initialized)
            return;

        // Awake also unlocks the cursor, so it is free even when Init returns early.
        Cursor.lockState = CursorLockMode.None;

        SetFreeGoldText();

        missionSelectionController.Init();

        tutorialPositionHolder.Init();

        // The menu tutorial is started, and returned to its stored step, only while some tutorial
        // step is still open.
        if (!TutorialManager.IsAllDone())
        {
            MenuTutorialController.Instance.Init();
            TutorialManager.ChangeStep(TutorialManager.step);
        }

        bountyItemsController.Init();

        gunSelectionController.Init();

        gunLockTimer.Init();

        // A debug start skips both branches. A first visit shows the daily item, with Main passed
        // as the page for after the claim. Later visits allow instant video and the special offer
        // slider straight away.
        if (!MainLoader.debugStart)
        {
            if (Global.firstTime)
            {
                TryShowDailyItem(Global.MenuPages.Main);
            }
            else
            {
                InstantVideo.SetReady(true);
                SpecialOfferSlider.SetCanShow(true);
            }
        }

        topBarController.Init();

        UpdateMenuItems();

        InstantVideo.Instance.SetCanShow(true);

        // The initial page opens only once the ClaimReward tutorial step is done. Until then,
        // neither the main page setup nor the post-game map entrance runs from Init.
        if (TutorialManager.StepIsDone(TutorialStep.ClaimReward))
        {
            OpenInitialPage();
        }

        GameStatusHolder.gameStatus = GameStatus.Menu;

        initialized = true;
        
        Global.firstTime = false;
    }

    /// <summary>
    /// Gives the daily item controller the page to show after the claim, then runs its ShowDailyC
    /// coroutine through CoroutineManager.
    /// </summary>
    public void TryShowDailyItem(Global.MenuPages postClaimPage)
    {
        dailyItemController.Init(postClaimPage);
        CoroutineManager.LaunchCoroutine(dailyItemController.ShowDailyC());
    }

    /// <summary>
    /// Map-page version: closes any open popup (passing false) before showing the daily item, with
    /// Map as the page for after the claim.
    /// </summary>
    public void TryShowDailyItemMap()
    {
        PopupHelper.TryClosePopup(false);
        dailyItemController.Init(Global.MenuPages.Map);
        CoroutineManager.LaunchCoroutine(dailyItemController.ShowDailyC());
    }

    /// <summary>
    /// Picks the first page after Init. In a debug start it first sets gun data and runs
    /// defaultAction. After that, Main gets its background and the exit popup as its back action,
    /// and PostGame hands over to OpenMapPage for the post-game map entrance. Any other ActivePage
    /// is left unchanged.
    /// </summary>
    void OpenInitialPage()
    {
        if (MainLoader.debugStart)
        {
            // Debug-only gun state. It is set before defaultAction runs, so the invoked method
            // sees this equipped gun, an owned gun in the equipped group and a cleared import
            // list.
            PlayerData.equippedGunID = 31;
            PlayerData.SetOwnedGun(PlayerData.equippedGunGroup, 1);
            PlayerData.ClearGunImportList();

            Invoke(defaultAction, 0);
        }
        
        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                ShowMainBG();
                // Cleared before ShowExitPopup is added, so the exit popup is the only back action
                // on the main page.
                backButtonAction = null;
                backButtonAction += ShowExitPopup;
                SwrveEventsController.SendEvent("navigation.main");
                FlowManager.WaitForAnimEnd();
                break;
            case Global.MenuPages.PostGame:
                // OpenMapPage does nothing if animations are still counted or the page is already
                // Map.
                OpenMapPage();
                break;
        }
    }

    /// <summary>
    /// Awake runs before Start. When the scene loads without Global filled in (Global.dataLoaded is
    /// false), it does the whole bootstrap here. It loads prefs, sets up the globals, shop, input,
    /// flow and tutorial managers, then forces the tutorial, QTE and boost events and a starting
    /// gun into fixed states. Last it marks data as loaded, so Init can get past its guard.
    /// </summary>
    private void Awake()
    {
        if (!Global.dataLoaded)
        {
            // Creates the InstantVideo prefab from Resources; the reference is kept only in this
            // local.
            GameObject ivg = (GameObject) Instantiate(Resources.Load("InstantVideo"));

            PlayerPrefsController.Instance.Init();
            // Local prefs are loaded before Global.Init and the managers are created, so those
            // steps run after the stored values are in place.
            PlayerPrefsController.Instance.LoadPrefsLocal(true);

            // A debug start makes Init skip the daily item branch and makes OpenInitialPage take
            // the defaultAction path.
            MainLoader.debugStart = true;

            Global.Init();

            ShopController.Init();

            MultiPadController.Instance.Init();

            FlowManager.Create();

            TutorialManager.Create();

            // Fixed tutorial progress for a menu opened directly: the step, QTE step and two
            // tutorial events are marked done and then saved with false.
            TutorialManager.ChangeStep(TutorialStep.CompletedDailyHunt);
            PlayerData.SetOwnedGunDEBUG(1, 1);
            PlayerData.SetGunStatus(1, GunStatus.Owned);
            PlayerData.selectedGunID = 16;
            PlayerData.equippedGunID = 16;
            TutorialManager.ChangeQTEStep(QTETutStep.QTETutorialComplete);
            TutorialManager.TutorialEventCompleted(TutorialEvent.QTETut);
            TutorialManager.TutorialEventCompleted(TutorialEvent.InfraTutorialComplete);
            TutorialManager.Save(false);

            // GameDataHolder and Global.LateInit run after the tutorial and gun state above has
            // been set.
            GameDataHolder.Init();
            Global.LateInit();

            SpecialOfferManager.LoadActiveOffer();
            SpecialOfferManager.TryActivateOffer();

            GameStatusHolder.gameStatus = GameStatus.Menu;

            // Set only after every bootstrap step has finished, so Init treats the data as ready
            // only once the whole chain has run.
            Global.dataLoaded = true;
        }

        SoundManager.Instance.PlayMenuMusic();

        Cursor.lockState = CursorLockMode.None;

        // Assigned after the bootstrap, so the static reference exists before Start calls Init.
        instance = this;
    }

    /// <summary>
    /// In Unity, Start follows the Awake of scene objects, so Init sees the bootstrap result. Daily
    /// missions are set up after the menu, even when Init returned early.
    /// </summary>
    private void Start()
    {
        Init();

        DailyMissionManager.Init();
    }

    /// <summary>
    /// Opens the options popup only; ActivePage and the animation counter are not touched.
    /// </summary>
    public void OpenOptionsPage()
    {
        PopupHelper.ShowOptionsPopup();
    }


    /// <summary>
    /// Only refreshes the top bar values.
    /// </summary>
    public void UpdateMenuItems()
    {
        topBarController.QuickUpdateTopBar();
    }

    /// <summary>
    /// Polls input every frame while Global.inputEnabled is true. The back key wins: on a frame
    /// where it is pressed, Global.anyKeyAction does not run, even if Moga_Input reports a key
    /// down.
    /// </summary>
    private void Update()
    {
        // With input disabled, neither the back key nor the any-key action is checked.
        if (!Global.inputEnabled)
            return;

        if (FlowManager.GetKeyDown(Options.GetKeys(GameInputKey.Back)))
        {
            GetBack(true);
        }
        else if (Moga_Input.anyKeyDown && Global.anyKeyAction != null)
        {
            Global.anyKeyAction();
        }
    }


    /// <summary>
    /// Cancelling a pending HideWeaponBG stops an earlier delayed hide from switching the weapon
    /// background off right after this call. HideWeaponBG does the reverse.
    /// </summary>
    private void ShowWeaponBG()
    {
        CancelInvoke("HideWeaponBG");
        weaponBGAnimator.SetBool("Visible", true);
    }

    private void HideWeaponBG()
    {
        CancelInvoke("ShowWeaponBG");
        weaponBGAnimator.SetBool("Visible", false);
    }

    /// <summary>
    /// Handles the button that carries freeGoldAndWeaponText. From the main page, the map and the
    /// non-shop pages it goes to the free-resources shop page. From the shop selection or any shop
    /// sub-page it goes to the gun page. Cases that do not call an Open method set ActivePage, the
    /// label and the back action themselves.
    /// </summary>
    public void FreeGoldAndWeaponAction()
    {
        // Ignored while any counted animation is still running.
        if (Global.animationCounter > 0)
            return;

        // Cleared first. Each case then adds its own back target, or calls an Open method that
        // clears it again.
        backButtonAction = null;
        switch (Global.ActivePage)
        {
            // OpenShopFreeResourcesPage sets ActivePage, the label and the back action
            // (OpenMainMenuPage). The video and offer flags are cleared here as well.
            case Global.MenuPages.Main:
                OpenShopFreeResourcesPage();
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                break;
            // Shop selection to gun page, done here rather than through OpenGunPage. The selection
            // slides out upward, the gun window, both bars and the camera come in, and the main
            // background is hidden after 0.35.
            case Global.MenuPages.Shop:
                SetFreeGoldText();

                // Reserves five counted animations, so no other page change can start until the
                // counter is back to zero.
                Global.animationCounter += 5;

                backBarMain.SetActive(false);

                // The gun back bar is placed 2 units below centre, at local (0, -2, 0), before it
                // is switched on.
                backBarGunHolder.transform.localPosition = centerPosition - new Vector3(0, 2, 0);
                backBarGunHolder.SetActive(true);

                CoroutineManager.LaunchCoroutine(animationManager.shopSelection.PlayAnimationDelayed("SlideOutTop"));
                animationManager.gunPrevBtn.TryPlayAnim("PaginatorLeftSlideIn");
                animationManager.gunNextBtn.TryPlayAnim("PaginatorRightSlideIn");

                CoroutineManager.LaunchCoroutine(animationManager.gunWindow.PlayAnimationDelayed("SlideInBottom"));
                ShowWeaponBG();

                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideInBarBottom", 0.1f));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarGun.PlayAnimationDelayed("SlideInBarBottom", 0.1f));
                CoroutineManager.LaunchCoroutine(animationManager.gunCamera.PlayAnimationDelayed("GunCameraSlideIn", 0.2f));

                Invoke("HideMainBG", 0.35f);

                SwrveEventsController.SendEventOnce("tutorial.menu.step14_main_play_tap");
                // The weapon-menu tutorial step starts here without the IsMainDone check that
                // OpenGunPage makes first. The 0.35 is passed to LaunchCoroutine.
                CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.GoToWeaponMenu, TutorialStep.BuyFirstGun, true), 0.35f);

                // From this gun page, back returns to the main menu.
                backButtonAction += OpenMainMenuPage;

                SwrveEventsController.SendEvent("navigation.weapons");
                Global.ActivePage = Global.MenuPages.Gun;
                break;
            case Global.MenuPages.ShopGold:
            case Global.MenuPages.ShopEnergy:
            case Global.MenuPages.ShopFreeResources:
            case Global.MenuPages.ShopDiamonds:
                // OpenGunPage handles every shop sub-page; its back action is the main menu.
                OpenGunPage();
                break;
            // Gun page to free resources: GunAnimationOut slides the shop page in with
            // "SlideInTop" and registers OpenGunPage as the back action. ActivePage is then set
            // here.
            case Global.MenuPages.Gun:
                ShowMainBG();

                SetWeaponsText();
                GunAnimationOut(animationManager.shopFreeResources);
                Global.ActivePage = Global.MenuPages.ShopFreeResources;
                SwrveEventsController.SendEvent("navigation.shop_free");
                SoundManager.Instance.PlayVerticalMove();
                break;
            case Global.MenuPages.Items:
                SetWeaponsText();
                // The free-resources page slides in while the items page slides out, and back
                // returns to items through OpenItemsPage. Daily missions and bounties below work
                // the same way.
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.itemsPage, OpenItemsPage);
                Global.ActivePage = Global.MenuPages.ShopFreeResources;
                SwrveEventsController.SendEvent("navigation.shop_free");
                SoundManager.Instance.PlayVerticalMove();
                break;
            case Global.MenuPages.DailyMissions:
                SetWeaponsText();
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.dailyMissionsPage,
                    OpenDailyMissionsPage);
                Global.ActivePage = Global.MenuPages.ShopFreeResources;
                SwrveEventsController.SendEvent("navigation.shop_free");
                SoundManager.Instance.PlayVerticalMove();
                break;
            case Global.MenuPages.Bounties:
                SetWeaponsText();
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.bountiesPage,
                    OpenBountiesPage);
                Global.ActivePage = Global.MenuPages.ShopFreeResources;
                SwrveEventsController.SendEvent("navigation.shop_free");
                SoundManager.Instance.PlayVerticalMove();
                break;
            // OpenShopFreeResourcesPage runs the map exit and sets ActivePage. Its back action is
            // OpenMapPage, from MapAnimationOut.
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                SetWeaponsText();
                OpenShopFreeResourcesPage();
                SoundManager.Instance.PlayVerticalMove();
                break;
        }
    }

    /// <summary>
    /// Opens the bounties page. From the gun page, GunAnimationOut brings it in and sets
    /// OpenGunPage as back. From the shop selection or a shop sub-page, PageChangeSimpleAnimationIn
    /// swaps the windows and also passes OpenGunPage as back. For any other previous page, only
    /// ActivePage changes.
    /// </summary>
    public void OpenBountiesPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Bounties)
            return;

        SwrveEventsController.SendEvent("navigation.bounties");

        backButtonAction = null;
        SetFreeGoldText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.bountiesPage);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.bountiesPage, animationManager.shopFreeResources, OpenGunPage);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.bountiesPage, animationManager.shopEnergy, OpenGunPage);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.bountiesPage, animationManager.shopGold, OpenGunPage);
                break;
            case Global.MenuPages.ShopDiamonds:
                PageChangeSimpleAnimationIn(animationManager.bountiesPage, animationManager.shopDiamonds, OpenGunPage);
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.bountiesPage, animationManager.shopSelection, OpenGunPage);
                break;
        }

        // Written after the switch, because the switch needs the previous page to choose the
        // animation.
        Global.ActivePage = Global.MenuPages.Bounties;
    }

    /// <summary>
    /// Opens the daily missions page in the same way as the bounties page: gun page through
    /// GunAnimationOut, shop pages through PageChangeSimpleAnimationIn. In every handled case, back
    /// leads to OpenGunPage.
    /// </summary>
    public void OpenDailyMissionsPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.DailyMissions)
            return;

        SwrveEventsController.SendEvent("navigation.daily_missions");

        backButtonAction = null;
        SetFreeGoldText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.dailyMissionsPage);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.dailyMissionsPage, animationManager.shopFreeResources, OpenGunPage);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.dailyMissionsPage, animationManager.shopEnergy, OpenGunPage);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.dailyMissionsPage, animationManager.shopGold, OpenGunPage);
                break;
            case Global.MenuPages.ShopDiamonds:
                PageChangeSimpleAnimationIn(animationManager.dailyMissionsPage, animationManager.shopDiamonds, OpenGunPage);
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.dailyMissionsPage, animationManager.shopSelection, OpenGunPage);
                break;
        }

        // Set after the switch, which read the old value.
        Global.ActivePage = Global.MenuPages.DailyMissions;
    }

    public void OpenDailyRewardPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Daily)
            return;
    }

    /// <summary>
    /// Opens the gun page. Back always returns to the main menu: it is set before the switch, and
    /// GunAnimationIn adds no handler. From the main page it hides the profile and slides the gun
    /// window, bar and camera in. From the map it slides the map parts out and fades the map, then
    /// calls GunAnimationIn with an extra delay of 0.2. From the other pages GunAnimationIn does
    /// all the work.
    /// </summary>
    public void OpenGunPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Gun)
            return;

        SoundManager.Instance.PlayChangePage();

        SwrveEventsController.SendEvent("navigation.weapons");

        backButtonAction = null;
        backButtonAction += OpenMainMenuPage;

        SetFreeGoldText();

        // The weapon-menu tutorial step is queued only while the main tutorial is unfinished, with
        // 0.35 passed to LaunchCoroutine.
        if (!TutorialManager.IsMainDone())
        {
            SwrveEventsController.SendEventOnce("tutorial.menu.step14_main_play_tap");
            CoroutineManager.LaunchCoroutine(MenuTutorialController.DoStep(TutorialStep.GoToWeaponMenu, TutorialStep.BuyFirstGun, true), 0.35f);
        }

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                // Instant video and the special offer slider are held back while on the gun page;
                // OpenMainMenuPage and OpenMapPage turn them back on.
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);

                Global.animationCounter += 3;

                // The holder is switched on only if it is hidden, then placed at the centre.
                // GunAnimationIn places it at (0, -2, 0) instead.
                if (!backBarGunHolder.activeSelf)
                    backBarGunHolder.SetActive(true);

                backBarGunHolder.transform.localPosition = centerPosition;

                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                animationManager.gunPrevBtn.TryPlayAnim("PaginatorLeftSlideIn");
                animationManager.gunNextBtn.TryPlayAnim("PaginatorRightSlideIn");
                animationManager.GunNameSlideIn();

                ShowWeaponBG();

                CoroutineManager.LaunchCoroutine(animationManager.gunWindow.PlayAnimationDelayed("SlideInBottom"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("GunBarAnimationIn"));
                CoroutineManager.LaunchCoroutine(animationManager.gunCamera.PlayAnimationDelayed("GunCameraSlideIn"));

                // Hides the main background 0.35 after the slides start, unless ShowMainBG cancels
                // the pending call first.
                Invoke("HideMainBG", 0.35f);
                break;
            // Map to gun page: the counter rises by 3 here and by 5 in GunAnimationIn, 8 in total.
            // With extraDelay 0.2, the paginator buttons and the gun window get 0.2 through
            // LaunchCoroutine, the camera 0.2 + 0.2 = 0.4, and both bottom bars 0.1 + 2 × 0.2 =
            // 0.5.
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                Global.animationCounter += 3;
                CoroutineManager.LaunchCoroutine(animationManager.mapMainWindow.PlayAnimationDelayed("SlideOutBottom", 0.2f));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorLeft.PlayAnimationDelayed("PaginatorLeftSlideOut", 0.1f));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorRight.PlayAnimationDelayed("PaginatorRightSlideOut", 0.1f));
                CoroutineManager.LaunchCoroutine(animationManager.mapBGManager.FadeOutCurrentMap(0.3f));
                GunAnimationIn(animationManager.mapPaginator, "SlideOutBottom", 0.2f);
                break;
            case Global.MenuPages.Items:
                GunAnimationIn(animationManager.itemsPage);
                break;
            case Global.MenuPages.Bounties:
                GunAnimationIn(animationManager.bountiesPage);
                break;
            case Global.MenuPages.Shop:
                GunAnimationIn(animationManager.shopSelection);
                break;
            case Global.MenuPages.ShopGold:
                GunAnimationIn(animationManager.shopGold);
                break;
            case Global.MenuPages.ShopFreeResources:
                GunAnimationIn(animationManager.shopFreeResources);
                break;
            case Global.MenuPages.ShopEnergy:
                GunAnimationIn(animationManager.shopEnergy);
                break;
            case Global.MenuPages.ShopDiamonds:
                GunAnimationIn(animationManager.shopDiamonds);
                break;
            case Global.MenuPages.DailyMissions:
                GunAnimationIn(animationManager.dailyMissionsPage);
                break;
        }

        // Set after the switch, which chose the animation from the previous page.
        Global.ActivePage = Global.MenuPages.Gun;
    }

    /// <summary>
    /// Ends the boosts tutorial when the items page is entered. If no tutorial element is current,
    /// it does nothing. Otherwise it sends a one-time event carrying
    /// actionsCounterSinceMissionWinOrFail, deregisters that counter from PageChangedHelper,
    /// deactivates and hides the element, and records the boost tutorial as complete.
    /// </summary>
    private void EndBoostsTutorial()
    {
        TutorialElement currentElement = TutorialElementsHolder.Instance.GetCurrentElement();

        if (currentElement != null)
        {
            Dictionary<string, string> eventPars = new Dictionary<string, string>();
            // The counter is read into the event parameters before it is deregistered below.
            eventPars.Add("actionsCounterSinceMissionWinOrFail", SwrveEventsController.actionsCounterSinceMissionWinOrFail.ToString());
            SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.items_page_enter", eventPars);
            PageChangedHelper.Deregister("actionsCounterSinceMissionWinOrFail");
            currentElement.active = false;
            TutorialElementsHolder.Instance.HideCurrentElement();
            TutorialManager.boostStep = BoostTutStep.BoostTutorialComplete;
            TutorialManager.TutorialEventCompleted(TutorialEvent.BoostTut);
        }
    }

    /// <summary>
    /// Opens the items page. When boostStep is ItemsPageTutSetted, the boosts tutorial is ended
    /// first. From the map, MapAnimationOut sets OpenMapPage as back. From the gun page,
    /// GunAnimationOut sets OpenGunPage. From shop pages, PageChangeSimpleAnimationIn passes
    /// OpenGunPage as well.
    /// </summary>
    public void OpenItemsPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Items)
            return;

        SwrveEventsController.SendEvent("navigation.items");

        backButtonAction = null;
        SetFreeGoldText();
        SoundManager.Instance.PlayVerticalMove();
        if (TutorialManager.boostStep == BoostTutStep.ItemsPageTutSetted)
            EndBoostsTutorial();
        switch (Global.ActivePage)
        {
            case Global.MenuPages.Map:
                // Leaving the map turns instant video and the special offer slider off again; the
                // map page enables them.
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.itemsPage);
                break;
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.itemsPage);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.itemsPage, animationManager.shopEnergy, OpenGunPage);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.itemsPage, animationManager.shopFreeResources, OpenGunPage);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.itemsPage, animationManager.shopGold, OpenGunPage);
                break;
            case Global.MenuPages.ShopDiamonds:
                PageChangeSimpleAnimationIn(animationManager.itemsPage, animationManager.shopDiamonds, OpenGunPage);
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.itemsPage, animationManager.shopSelection, OpenGunPage);
                break;
        }

        Global.ActivePage = Global.MenuPages.Items;
    }

    /// <summary>
    /// Opens the mission map. It is the only page change besides OpenMainMenuPage that turns
    /// instant video and the special offer slider back on. It does so after the switch, for every
    /// previous page. The post-game path switches the profile and bottom bar holders off, starts
    /// the map entrance, and queues a popup for after the game.
    /// </summary>
    public void OpenMapPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Map)
            return;

        backButtonAction = null;
        SetFreeGoldText();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.PostGame:
                Global.animationCounter += 4;

                // These holders are switched off at once, with no slide-out animation.
                animationManager.profileWindow.holder.SetActive(false);

                animationManager.bottomBarMain.holder.SetActive(false);

                // The paginator gets windowSlideInDelay through LaunchCoroutine and 0 inside
                // PlayAnimationDelayed. The side paginators use 0.15, and the map fades in with
                // 0.35.
                CoroutineManager.LaunchCoroutine(
                    animationManager.mapPaginator.PlayAnimationDelayed("SlideInBottom", 0), windowSlideInDelay);
                CoroutineManager.LaunchCoroutine(animationManager.mapMainWindow.PlayAnimationDelayed("SlideInBottom"));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorLeft.PlayAnimationDelayed("PaginatorLeftSlideIn", 0.15f));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorRight.PlayAnimationDelayed("PaginatorRightSlideIn", 0.15f));

                CoroutineManager.LaunchCoroutine(animationManager.mapBGManager.FadeInCurrentMap(0.35f));

                // After a boss mission the mission-beat popup is queued. After any other result,
                // or none, the not-enough-energy check runs instead. Both go to LaunchSafe
                // together with Global.CheckAnimCnt.
                if (Global.lastCompletedLevel == MissionModes.Boss)
                {
                    CoroutineManager.LaunchSafe(Global.CheckAnimCnt,
                        PopupHelper.Instance.ShowMissionBeatPopup);
                }
                else
                {
                    CoroutineManager.LaunchSafe(Global.CheckAnimCnt,
                        missionSelectionController.TryShowingNotEnoughEnergyPopup);
                }

                // Cleared so a later visit to the map does not queue the boss popup again.
                Global.lastCompletedLevel = null;

                // Back from a post-game map goes to the gun page.
                backButtonAction += OpenGunPage;

                break;
            // Gun page to map: GunAnimationOut slides the map paginator in with "SlideInBottom"
            // and delays HideWeaponBG by 0.6, with OpenGunPage as back. GunAnimationOut switches
            // the main background on, and the HideMainBG call right after switches it off again.
            // The counter rises by 5 + 3 = 8.
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.mapPaginator, "SlideInBottom", null, 0.6f);
                HideMainBG();
                Global.animationCounter += 3;
                CoroutineManager.LaunchCoroutine(animationManager.mapMainWindow.PlayAnimationDelayed("SlideInBottom", 0.25f));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorLeft.PlayAnimationDelayed("PaginatorLeftSlideIn", 0.40f));
                CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorRight.PlayAnimationDelayed("PaginatorRightSlideIn", 0.40f));
                CoroutineManager.LaunchCoroutine(animationManager.mapBGManager.FadeInCurrentMap(0.4f));
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.Shop:
                // From shop and items pages, MapAnimationIn slides the page out and the map in,
                // with OpenGunPage as back.
                MapAnimationIn(animationManager.shopSelection);
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.ShopFreeResources:
                MapAnimationIn(animationManager.shopFreeResources);
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.Items:
                MapAnimationIn(animationManager.itemsPage);
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.ShopDiamonds:
                MapAnimationIn(animationManager.shopDiamonds);
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.ShopGold:
                MapAnimationIn(animationManager.shopGold);
                SoundManager.Instance.PlayChangePage();
                break;
            case Global.MenuPages.ShopEnergy:
                MapAnimationIn(animationManager.shopEnergy);
                SoundManager.Instance.PlayChangePage();
                break;
        }

        // Set after the switch, which read the previous page.
        Global.ActivePage = Global.MenuPages.Map;
        InstantVideo.SetReady(true);
        SpecialOfferSlider.SetCanShow(true);
    }


    /// <summary>
    /// Builds the quit confirmation popup, unless animations are still counted. An event carrying
    /// the current energy amount is sent first. The first button action saves PlayerPrefs and quits
    /// the application; the second only closes the popup.
    /// </summary>
    public void ShowExitPopup()
    {
        if (Global.animationCounter > 0)
            return;

        Dictionary<string, string> eventPar = new Dictionary<string, string>();
        eventPar.Add("energyAmount", PlayerData.energy.ToString());
        SwrveEventsController.SendEvent("navigation.exit", eventPar);

        Hashtable data = new Hashtable();
        data.Add("BtnAction",
            new BasicPopupController.PopupButtonAction[]
            {
                () =>
                {
                    PopupHelper.ClosePopup();
                    // Pending prefs are written before Application.Quit, which has no effect in
                    // the Unity editor.
                    PlayerPrefs.Save();
                    Application.Quit();
                },
                () => { PopupHelper.ClosePopup(); }
            });
        // Two text entries, the first empty and the second the quit question. The two button
        // labels are listed in the same order as the two actions above.
        data.Add("PopupText", new StringData[] {new StringData(String.Empty), StringManager.GetData("popup_quit")});
        data.Add("ButtonText", new StringData[] {StringManager.GetData("button_quit"), StringManager.GetData("button_no")});
        data.Add("ButtonActive", new[] {true, true});
        data.Add("IapActive", false);

        Hashtable positions = new Hashtable();
        positions.Add("PopupTextPos.1", new Vector3(0, 0.1f, -0.01f));

        PopupHelper.CreatePopup(14, data, true, positions);
    }


    /// <summary>
    /// Returns to the main page, with the exit popup as back action. From the gun page it plays the
    /// gun page's main entrance in reverse. From the shop selection it shows the main back bar at
    /// the centre again. Shop sub-pages use MainMenuAnimationIn, and from the daily item page it
    /// claims the item and adds 3 to the counter. Other previous pages only change ActivePage.
    /// </summary>
    public void OpenMainMenuPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Main)
            return;

        SwrveEventsController.SendEvent("navigation.main");

        backButtonAction = null;
        backButtonAction += ShowExitPopup;
        SetFreeGoldText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Gun:
                animationManager.GunNameSlideOut();
                // Cancels any HideMainBG still pending from a short gun-page visit, so the main
                // background is visible again.
                ShowMainBG();
                Global.animationCounter += 3;
                animationManager.gunPrevBtn.TryPlayAnim("PaginatorLeftSlideOut");
                animationManager.gunNextBtn.TryPlayAnim("PaginatorRightSlideOut");

                // Switches the weapon background off now and cancels a pending ShowWeaponBG.
                HideWeaponBG();

                CoroutineManager.LaunchCoroutine(animationManager.gunWindow.PlayAnimationDelayed("SlideOutBottom"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("GunBarAnimationOut"));
                CoroutineManager.LaunchCoroutine(animationManager.gunCamera.PlayAnimationDelayed("GunCameraSlideOut"));

                break;
            case Global.MenuPages.Shop:
                // The main back bar is shown again at the centre before the shop selection slides
                // out.
                backBarMain.SetActive(true);
                backBarMain.transform.localPosition = centerPosition;
                MainMenuAnimationIn(animationManager.shopSelection);
                break;
            case Global.MenuPages.ShopFreeResources:
                MainMenuAnimationIn(animationManager.shopFreeResources);
                break;
            case Global.MenuPages.ShopEnergy:
                MainMenuAnimationIn(animationManager.shopEnergy);
                break;
            case Global.MenuPages.ShopGold:
                MainMenuAnimationIn(animationManager.shopGold);
                break;
            case Global.MenuPages.ShopDiamonds:
                MainMenuAnimationIn(animationManager.shopDiamonds);
                break;
            case Global.MenuPages.Daily:
                Global.animationCounter += 3;
                // Claiming the daily item replaces the slide animations for this page; the counter
                // still rises by 3.
                dailyItemController.Claim();
                break;
        }

        Global.ActivePage = Global.MenuPages.Main;
        // Back on the main page, instant video and the special offer slider are allowed again.
        InstantVideo.SetReady(true);
        SpecialOfferSlider.SetCanShow(true);
    }

    /// <summary>
    /// Opens the shop selection. From the main page, the selection slides in from the top, the
    /// bottom bar slides out, and back goes to the main menu. From shop sub-pages
    /// ShopSelectionAnimationIn is used, also with main as back. From the map, MapAnimationOut is
    /// used with back to the map. FacebookEvent.totalShopEntries is called once for every entry
    /// that passes the guard, including from pages with no case.
    /// </summary>
    public void OpenShopPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.Shop)
            return;

        SwrveEventsController.SendEvent("navigation.shop");

        backButtonAction = null;

        // Shop pages show the weapons label on the shared button.
        SetWeaponsText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            // The profile window is hidden if it is open, since the shop selection takes the
            // screen; the counter rises by 2.
            case Global.MenuPages.Main:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                Global.animationCounter += 2;

                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                CoroutineManager.LaunchCoroutine(animationManager.shopSelection.PlayAnimationDelayed("SlideInTop"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideOutBarBottom"));

                backButtonAction += OpenMainMenuPage;
                break;
            case Global.MenuPages.ShopEnergy:
                ShopSelectionAnimationIn(animationManager.shopEnergy);
                break;
            case Global.MenuPages.ShopGold:
                ShopSelectionAnimationIn(animationManager.shopGold);
                break;
            case Global.MenuPages.ShopDiamonds:
                ShopSelectionAnimationIn(animationManager.shopDiamonds);
                break;
            case Global.MenuPages.ShopFreeResources:
                ShopSelectionAnimationIn(animationManager.shopFreeResources);
                break;
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.shopSelection);
                break;
        }

        Global.ActivePage = Global.MenuPages.Shop;
        FacebookEvent.totalShopEntries();
    }

    /// <summary>
    /// Opens the energy shop page. Moving between shop pages uses PageChangeSimpleAnimationIn
    /// without a back action, so back falls to OpenShopPage. From items, bounties or daily
    /// missions, the previous page's Open method is passed as back. For example, items to energy:
    /// items slides out at the bottom, energy slides in at the top after windowSlideInDelay (0.3),
    /// the counter rises by 2, and back is OpenItemsPage.
    /// </summary>
    public void OpenShopEnergyPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.ShopEnergy)
            return;

        SwrveEventsController.SendEvent("navigation.shop_energy");

        backButtonAction = null;

        SetWeaponsText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);

                Global.animationCounter += 2;


                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                CoroutineManager.LaunchCoroutine(animationManager.shopEnergy.PlayAnimationDelayed("SlideInTop"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideOutBarBottom"));

                backButtonAction += OpenMainMenuPage;
                break;
            // From the gun page, GunAnimationOut slides the energy page in, with OpenGunPage as
            // back.
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.shopEnergy);
                break;
            case Global.MenuPages.Items:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.itemsPage, OpenItemsPage);
                break;
            case Global.MenuPages.Bounties:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.bountiesPage, OpenBountiesPage);
                break;
            case Global.MenuPages.DailyMissions:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.dailyMissionsPage,
                    OpenDailyMissionsPage);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.shopGold);
                break;
            case Global.MenuPages.ShopDiamonds:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.shopDiamonds);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.shopFreeResources);
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.shopEnergy, animationManager.shopSelection);
                break;
            // From the map, MapAnimationOut brings the page in with OpenMapPage as back, and video
            // and offers are switched off.
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.shopEnergy);
                break;
        }

        Global.ActivePage = Global.MenuPages.ShopEnergy;
    }

    /// <summary>
    /// Opens the free-resources shop page, with the same routing as the energy page. The main page
    /// gets a direct slide-in with main as back, shop pages swap with back to the shop selection,
    /// and other pages keep their own Open method as back.
    /// </summary>
    public void OpenShopFreeResourcesPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.ShopFreeResources)
            return;

        SwrveEventsController.SendEvent("navigation.shop_free");

        backButtonAction = null;

        SetWeaponsText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);

                Global.animationCounter += 2;


                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                CoroutineManager.LaunchCoroutine(animationManager.shopFreeResources.PlayAnimationDelayed("SlideInTop"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideOutBarBottom"));

                backButtonAction += OpenMainMenuPage;
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.shopSelection);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.shopGold);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.shopEnergy);
                break;
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.shopFreeResources);
                break;
            case Global.MenuPages.Items:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.itemsPage, OpenItemsPage);
                break;
            case Global.MenuPages.Bounties:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.bountiesPage,
                    OpenBountiesPage);
                break;
            case Global.MenuPages.DailyMissions:
                PageChangeSimpleAnimationIn(animationManager.shopFreeResources, animationManager.dailyMissionsPage,
                    OpenDailyMissionsPage);
                break;
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.shopFreeResources);
                break;
        }

        Global.ActivePage = Global.MenuPages.ShopFreeResources;
    }

    /// <summary>
    /// Opens the diamonds shop page. The routing matches the energy and free-resources pages,
    /// including OpenMapPage as back when coming from the map.
    /// </summary>
    public void OpenShopDiamondPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.ShopDiamonds)
            return;

        SwrveEventsController.SendEvent("navigation.shop_diamonds");

        backButtonAction = null;

        SetWeaponsText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);

                Global.animationCounter += 2;

                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                CoroutineManager.LaunchCoroutine(animationManager.shopDiamonds.PlayAnimationDelayed("SlideInTop"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideOutBarBottom"));

                backButtonAction += OpenMainMenuPage;
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.shopSelection);
                break;
            case Global.MenuPages.ShopGold:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.shopGold);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.shopEnergy);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.shopFreeResources);
                break;
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.shopDiamonds);
                break;
            case Global.MenuPages.Items:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.itemsPage, OpenItemsPage);

                break;
            case Global.MenuPages.Bounties:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.bountiesPage,
                    OpenBountiesPage);
                break;
            case Global.MenuPages.DailyMissions:
                PageChangeSimpleAnimationIn(animationManager.shopDiamonds, animationManager.dailyMissionsPage,
                    OpenDailyMissionsPage);
                break;
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.shopDiamonds);
                break;
        }

        Global.ActivePage = Global.MenuPages.ShopDiamonds;
    }

    /// <summary>
    /// Opens the gold shop page. The routing matches the other shop sub-pages, and back from a
    /// sub-page swap is the shop selection.
    /// </summary>
    public void OpenShopGoldPage()
    {
        if (Global.animationCounter > 0 || Global.ActivePage == Global.MenuPages.ShopGold)
            return;

        SwrveEventsController.SendEvent("navigation.shop_gold");

        backButtonAction = null;
        SetWeaponsText();
        SoundManager.Instance.PlayVerticalMove();

        switch (Global.ActivePage)
        {
            case Global.MenuPages.Main:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);

                Global.animationCounter += 2;


                if (IsProfileVisible())
                {
                    profile.HideProfile();
                }

                CoroutineManager.LaunchCoroutine(animationManager.shopGold.PlayAnimationDelayed("SlideInTop"));
                CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideOutBarBottom"));

                backButtonAction += OpenMainMenuPage;
                break;
            case Global.MenuPages.Shop:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.shopSelection);
                break;
            case Global.MenuPages.ShopDiamonds:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.shopDiamonds);
                break;
            case Global.MenuPages.ShopEnergy:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.shopEnergy);
                break;
            case Global.MenuPages.ShopFreeResources:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.shopFreeResources);
                break;
            case Global.MenuPages.Gun:
                GunAnimationOut(animationManager.shopGold);
                break;
            case Global.MenuPages.Items:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.itemsPage, OpenItemsPage);
                break;
            case Global.MenuPages.Bounties:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.bountiesPage, OpenBountiesPage);
                break;
            case Global.MenuPages.DailyMissions:
                PageChangeSimpleAnimationIn(animationManager.shopGold, animationManager.dailyMissionsPage,
                    OpenDailyMissionsPage);
                break;
            case Global.MenuPages.Map:
                InstantVideo.SetReady(false);
                SpecialOfferSlider.SetCanShow(false);
                MapAnimationOut(animationManager.shopGold);
                break;
        }

        Global.ActivePage = Global.MenuPages.ShopGold;
    }

    /// <summary>
    /// Brings the shop selection back from a sub-page. The selection slides in after
    /// windowSlideInDelay, the sub-page slides out at the top, and the counter rises by 2. Every
    /// caller passes no backAction, so back ends up as OpenMainMenuPage.
    /// </summary>
    private void ShopSelectionAnimationIn(AnimationHelper animatedObject, Action backAction = null)
    {
        Global.animationCounter += 2;
        CoroutineManager.LaunchCoroutine(animationManager.shopSelection.PlayAnimationDelayed("SlideInBottomWindow", windowSlideInDelay));
        CoroutineManager.LaunchCoroutine(animatedObject.PlayAnimationDelayed("SlideOutTop"));

        if (backAction == null) backButtonAction += OpenMainMenuPage;
        else backButtonAction += backAction;
    }

    /// <summary>
    /// Swaps two windows; note that the incoming one is the first argument. outObject slides out at
    /// the bottom with PlayAnimationDelayed's default delay, and inObject slides in at the top
    /// after windowSlideInDelay. The counter rises by 2, and back falls to OpenShopPage when no
    /// backAction is given.
    /// </summary>
    private void PageChangeSimpleAnimationIn(AnimationHelper inObject, AnimationHelper outObject,
        Action backAction = null)
    {
        Global.animationCounter += 2;
        CoroutineManager.LaunchCoroutine(outObject.PlayAnimationDelayed("SlideOutBottomWindow"));
        CoroutineManager.LaunchCoroutine(inObject.PlayAnimationDelayed("SlideInTop", windowSlideInDelay));

        if (backAction == null) backButtonAction += OpenShopPage;
        else backButtonAction += backAction;
    }

    /// <summary>
    /// A shop page slides out at the top, and the main bottom bar returns after barSlideInDelay
    /// (0.2). No back action is added, because OpenMainMenuPage has already set the exit popup.
    /// </summary>
    private void MainMenuAnimationIn(AnimationHelper animatedObject)
    {
        Global.animationCounter += 2;
        CoroutineManager.LaunchCoroutine(animatedObject.PlayAnimationDelayed("SlideOutTop"));
        CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideInBarBottom", barSlideInDelay));
    }

    /// <summary>
    /// Uses "SlideOutTop" for the page going out.
    /// </summary>
    void GunAnimationIn(AnimationHelper animatedObject, float extraDelay = 0)
    {
        GunAnimationIn(animatedObject, "SlideOutTop", extraDelay);
    }

    /// <summary>
    /// Moves to the gun page from another window. It adds 5 to the counter, hides the main back
    /// bar, and places the gun holder at (0, -2, 0) before switching it on. The page going out
    /// plays animName while the gun parts come in, each shifted by extraDelay, and the main
    /// background is hidden after 0.35. It adds no back action, so callers must set one.
    /// </summary>
    void GunAnimationIn(AnimationHelper animatedObject, string animName, float extraDelay = 0)
    {
        animationManager.GunNameSlideIn();

        Global.animationCounter += 5;

        backBarMain.SetActive(false);

        backBarGunHolder.transform.localPosition = centerPosition - new Vector3(0, 2, 0);
        backBarGunHolder.SetActive(true);


        CoroutineManager.LaunchCoroutine(
            animationManager.gunPrevBtn.PlayAnimationDelayed("PaginatorLeftSlideIn", 0), extraDelay);
        CoroutineManager.LaunchCoroutine(
            animationManager.gunNextBtn.PlayAnimationDelayed("PaginatorRightSlideIn", 0), extraDelay);
        CoroutineManager.LaunchCoroutine(
            animatedObject.PlayAnimationDelayed(animName, 0 + extraDelay));

        ShowWeaponBG();

        CoroutineManager.LaunchCoroutine(
            animationManager.gunWindow.PlayAnimationDelayed("SlideInBottom", 0), extraDelay);
        // The bottom bars get 0.1 plus twice extraDelay; for example, 0.2 gives 0.5.
        CoroutineManager.LaunchCoroutine(animationManager.bottomBarMain.PlayAnimationDelayed("SlideInBarBottom",
            0.1f + extraDelay*2));
        CoroutineManager.LaunchCoroutine(animationManager.bottomBarGun.PlayAnimationDelayed("SlideInBarBottom",
            0.1f + extraDelay*2));
        CoroutineManager.LaunchCoroutine(
            animationManager.gunCamera.PlayAnimationDelayed("GunCameraSlideIn", 0.2f + extraDelay));

        Invoke("HideMainBG", 0.35f);
    }

    /// <summary>
    /// Uses "SlideInTop" for the page coming in.
    /// </summary>
    void GunAnimationOut(AnimationHelper animatedObject, Action backAction = null, float gunBGDelay = 0)
    {
        GunAnimationOut(animatedObject, "SlideInTop", backAction, gunBGDelay);
    }

    /// <summary>
    /// Leaves the gun page. The main background comes back on, which cancels a pending hide, and
    /// the gun name slides out. The counter rises by 5, and the incoming page plays animName after
    /// windowSlideInDelay. The gun parts play their out animations at once through TryPlayAnim.
    /// Back falls to OpenGunPage when no backAction is given.
    /// </summary>
    void GunAnimationOut(AnimationHelper animatedObject, string animName, Action backAction = null, float gunBGDelay = 0)
    {
        ShowMainBG();
        animationManager.GunNameSlideOut();
        Global.animationCounter += 5;
        CoroutineManager.LaunchCoroutine(animatedObject.PlayAnimationDelayed(animName, windowSlideInDelay));
        animationManager.gunPrevBtn.TryPlayAnim("PaginatorLeftSlideOut");
        animationManager.gunNextBtn.TryPlayAnim("PaginatorRightSlideOut");

        // Done through Invoke so the gunBGDelay can apply; it is 0 by default and 0.6 for the map.
        // If ShowWeaponBG runs before then, the call is cancelled.
        Invoke("HideWeaponBG", gunBGDelay);

        animationManager.gunWindow.TryPlayAnim("SlideOutBottom");
        animationManager.bottomBarMain.TryPlayAnim("SlideOutBarBottom");
        animationManager.bottomBarGun.TryPlayAnim("SlideOutBarBottom");
        animationManager.gunCamera.TryPlayAnim("GunCameraSlideOut");

        if (backAction == null) backButtonAction += OpenGunPage;
        else backButtonAction += backAction;
    }

    /// <summary>
    /// Invoke target used by the gun and map transitions. A later ShowMainBG cancels it while it is
    /// still pending.
    /// </summary>
    private void HideMainBG()
    {
        mainBG.enabled = false;
    }

    /// <summary>
    /// Cancels any pending HideMainBG first, so a quick page change back does not leave the
    /// background hidden.
    /// </summary>
    private void ShowMainBG()
    {
        CancelInvoke("HideMainBG");
        mainBG.enabled = true;
    }

    /// <summary>
    /// Map entrance from a shop or items page. The page slides out at the top, the four map parts
    /// slide in with 0.2, and the map fades in with 0.55. The main background is hidden after 1.05.
    /// Back falls to OpenGunPage.
    /// </summary>
    void MapAnimationIn(AnimationHelper animatedObject, Action backAction = null)
    {
        Global.animationCounter += 5;
        CoroutineManager.LaunchCoroutine(animatedObject.PlayAnimationDelayed("SlideOutTop"));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginator.PlayAnimationDelayed("SlideInBottom", 0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapMainWindow.PlayAnimationDelayed("SlideInBottom", 0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorLeft.PlayAnimationDelayed("PaginatorLeftSlideIn",
            0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorRight.PlayAnimationDelayed(
            "PaginatorRightSlideIn", 0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapBGManager.FadeInCurrentMap(0.55f));
        if (backAction == null) backButtonAction += OpenGunPage;
        else backButtonAction += backAction;
        Invoke("HideMainBG", 1.05f);
    }

    /// <summary>
    /// Map exit toward a shop or items page. The main background is shown first, the page slides in
    /// at the top after 0.25, and the map windows (0.2) and side paginators (0.1) slide out while
    /// the map fades. Back falls to OpenMapPage.
    /// </summary>
    void MapAnimationOut(AnimationHelper animatedObject, Action backAction = null)
    {
        ShowMainBG();
        Global.animationCounter += 5;
        CoroutineManager.LaunchCoroutine(animatedObject.PlayAnimationDelayed("SlideInTop", 0.25f));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginator.PlayAnimationDelayed("SlideOutBottom", 0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapMainWindow.PlayAnimationDelayed("SlideOutBottom", 0.2f));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorLeft.PlayAnimationDelayed("PaginatorLeftSlideOut",
            0.1f));
        CoroutineManager.LaunchCoroutine(animationManager.mapPaginatorRight.PlayAnimationDelayed(
            "PaginatorRightSlideOut", 0.1f));
        CoroutineManager.LaunchCoroutine(animationManager.mapBGManager.FadeOutCurrentMap());

        if (backAction == null) backButtonAction += OpenMapPage;
        else backButtonAction += backAction;
    }

    /// <summary>
    /// Opens the leaderboards without changing page state.
    /// </summary>
    void OpenLeaderBoards()
    {
        Leaderboards.ShowLeaderboards();
    }

    /// <summary>
    /// Toggles the profile window based on profile.isVisible, then plays the vertical-move sound
    /// either way.
    /// </summary>
    private void SwitchProfileWindow()
    {
        if (IsProfileVisible())
        {
            profile.HideProfile();
        }
        else
        {
            profile.ShowProfile();
        }

        SoundManager.Instance.PlayVerticalMove();
    }

    public bool IsProfileVisible()
    {
        return profile.isVisible;
    }

    /// <summary>
    /// Back handling without focus. On the main page with no active popup, it toggles the profile
    /// window rather than running the back action, which there would be the exit popup. In every
    /// other case it calls GetBack(false). The sound plays first in all cases.
    /// </summary>
    void GetBack()
    {
        SoundManager.Instance.PlayVerticalMove();
        if (Global.ActivePage == Global.MenuPages.Main)
        {
            if (PopupHelper.Instance.activePopup)
            {
                GetBack(false);
            }
            else
            {
                SwitchProfileWindow();
            }
        }
        else
        {
            GetBack(false);
        }
    }


    /// <summary>
    /// Handles back in priority order. Drag mode is switched and ends the call. An open popup comes
    /// next: an active daily item is claimed, otherwise the popup controller's custom close action
    /// runs, or the popup is simply closed. Only with no popup does backButtonAction run. With
    /// focus, as from Update, FlowManager waits for the animation to end after a close or a page
    /// change, but not after a daily claim.
    /// </summary>
    public void GetBack(bool focus)
    {
        if (FlowManager.IsDragEnabled())
        {
            FlowManager.DragSwitch();
            return;
        }

        if (PopupHelper.Instance.activePopup != null)
        {
            // The daily item is claimed rather than closed, so pressing back on it goes through
            // Claim.
            if (dailyItemController.isActive)
                dailyItemController.Claim();
            else
            {
                if (PopupHelper.Instance.activePopupController != null &&
                    PopupHelper.Instance.activePopupController.customCloseAction != null)
                    PopupHelper.Instance.activePopupController.RunCustomCloseAction();
                else
                    PopupHelper.ClosePopup();

                if (focus)
                    FlowManager.WaitForAnimEnd();
            }
        }
        else if (backButtonAction != null)
        {
            // Runs whatever the last page change registered, for example OpenGunPage after
            // GunAnimationOut.
            backButtonAction();
            if (focus)
                FlowManager.WaitForAnimEnd();
        }
    }

    public void ShowUpgradeGunStatsWindow()
    {
    }

    /// <summary>
    /// Shows the gun page panes again. The paginator buttons slide in, the gun holder is placed at
    /// the centre and switched on if hidden, the main back bar is hidden, and the bottom bars and
    /// top bar slide in; the counter rises by 3.
    /// </summary>
    public void GunUpgradeShowPanes()
    {
        animationManager.gunPrevBtn.TryPlayAnim("PaginatorLeftSlideIn");
        animationManager.gunNextBtn.TryPlayAnim("PaginatorRightSlideIn");
        Global.animationCounter += 3;
        if (!backBarGunHolder.activeSelf)
            backBarGunHolder.SetActive(true);

        backBarGunHolder.transform.localPosition = centerPosition;


        backBarMain.SetActive(false);

        animationManager.bottomBarMain.TryPlayAnim("SlideInBarBottom");
        animationManager.bottomBarGun.TryPlayAnim("SlideInBarBottom");
        animationManager.topBar.TryPlayAnim("SlideInBarTop");
    }

    public void HideGunForImportSkipUpgrade()
    {
    }

    /// <summary>
    /// Hides the bottom bars and top bar and adds 3 to the counter. The paginator buttons and back
    /// bars are left as they are.
    /// </summary>
    public void GunUpgradeHidePanes()
    {
        Global.animationCounter += 3;
        animationManager.bottomBarMain.TryPlayAnim("SlideOutBarBottom");
        animationManager.bottomBarGun.TryPlayAnim("SlideOutBarBottom");
        animationManager.topBar.TryPlayAnim("SlideOutBarTop");
    }

    /// <summary>
    /// Label used on shop pages, where the button leads to the gun page.
    /// </summary>
    private void SetWeaponsText()
    {
        freeGoldAndWeaponText.RefreshWithId("button_weapons");
    }

    /// <summary>
    /// Label used outside the shop pages, where the button leads to the free-resources shop page.
    /// </summary>
    private void SetFreeGoldText()
    {
        freeGoldAndWeaponText.RefreshWithId("other_free");
    }
}
