/*
 * Slides a special offer banner in and out of the menu. Instance spawns it once, and Init
 * subscribes Refresh to item bar and offer events and locks the slider during popup fades. Refresh
 * checks the scene, page, profile, item bar, popups and canShow, then calls Show or Hide only when
 * the visible state has to change. Show and Hide tween between initPos and initPos plus the
 * offsets. While the slider is visible, the isVisible setter's subscription keeps the offer timer
 * text updated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MIVEFEN.MoPubLib;

public class SpecialOfferSlider : MonoBehaviour
{
    private static SpecialOfferSlider instance;
     
	public float startX;
    public float moveOffset;
    public float yMoveOffset;
    public bool shown = false;
    public bool isMoving;
	private Vector3 initPos;
    bool lockState;
    public bool canShow;

    private bool _isVisible;

    /// <summary>
    /// The setter adds or removes the timer handler on every assignment. Refresh sets it to true
    /// only when it is false, which keeps the handler added just once.
    /// </summary>
    private bool isVisible
    {
        get
        {
            return _isVisible;
        }

        set
        {
            _isVisible = value;
            if (value)
            {
                SpecialOfferManager.updateTimer += UpdateOfferTimer;
            }
            else
            {
                SpecialOfferManager.updateTimer -= UpdateOfferTimer;
            }
        }
    }

    public StringLabel sliderText;
    public StringLabel sliderText2;

    public static SpecialOfferSlider Instance
    {
        get
        {
            if (instance == null)
            {
                SpecialOfferSlider.Create();
            }
            return instance;
        }
    }

    public static void Create()
    {
        // Spawned at (2.3, 0.7, 0). Init runs right away so that initPos is recorded.
        instance = GlobalHelper.Spawn<SpecialOfferSlider>("SpecialOfferSlider", new Vector3(2.3f, 0.7f, 0));
        instance.Init();
    }

    public bool IsMenu
    {
        get
        {
            return SceneManager.GetActiveScene().name == "MenuNEW" && (Global.ActivePage == Global.MenuPages.Main || Global.ActivePage == Global.MenuPages.Map || Global.ActivePage == Global.MenuPages.Daily);
        }
    }
    
    public bool profileVisible
    {
        get
        {
            return MainMenuController.instance.profile.isActive;
        }
    }
    
    void UpdateOfferTimer(float t)
    {
        this.sliderText.UpdateText(GlobalHelper.FormatTime(t));
    }

    private void LockState()
    {
        this.lockState = true;
    }

    private void UnlockState()
    {
        this.lockState = false;

        Refresh();
    }

    private void Init()
    {
        ItemBar.stateChanged += this.Refresh;

        PopupHelper.onFadeActivated += LockState;
        PopupHelper.onFadeDeactivated += UnlockState;

        // initPos is the hidden position, read after local x is set to startX.
        transform.SetXLocal(startX);

        initPos = transform.position;

        SpecialOfferManager.onOfferChanged += OfferChanged;
    }

    void OnDestroy()
    {
        ItemBar.stateChanged -= this.Refresh;

        PopupHelper.onFadeActivated -= LockState;
        PopupHelper.onFadeDeactivated -= UnlockState;

        SpecialOfferManager.onOfferChanged -= OfferChanged;
        SpecialOfferManager.updateTimer -= UpdateOfferTimer;
    }

    void OfferChanged(SpecialOfferManager.SpecialOfferType offerType)
    {
        if (offerType == SpecialOfferManager.SpecialOfferType.None)
        {
            SetCanShow(false);
        }
        else
        {
            SetCanShow(true);
        }
    }

    public void ConnectionAvailableState(bool connectionAvailable)
    {
        // canShow requires both a connection and a ready rewarded video.
        if(connectionAvailable && AdManager.IsRewardedVideoReady())
        {
            this.canShow = true;
        }
        else
        {
            this.canShow = false;
        }

        Refresh();
    }

    public static void SetCanShow(bool canShow)
    {
        Instance.canShow = canShow;

        // Refreshes only while an offer is active. When the offer becomes None, only canShow is
        // stored, and Refresh acts on it the next time it is called.
        if(SpecialOfferManager.activeOffer != SpecialOfferManager.SpecialOfferType.None)
        {
            Instance.Refresh();
        }
    }
    
    public void Refresh()
    {
        // Nothing changes while a popup fade is active; UnlockState calls Refresh again when the
        // fade ends.
        if (lockState)
        {
            return;
        }

        if (!canShow || !IsMenu || profileVisible ||
              ItemBar.barVisible || PersistentSingleton<PopupHelper>.Instance.anyPopupActive ||
              PopupHelper.popupAnimationCount > 0)
        {
            if (this.isVisible)
            {
                // Hides instantly when the item bar is showing and tweens out otherwise.
                Hide(ItemBar.barVisible);
            }
        }
        else if (!isVisible && canShow && IsMenu && SpecialOfferManager.activeOffer != SpecialOfferManager.SpecialOfferType.None && SpecialOfferManager.currentOffer != null)
        {
            Show();
        }
    }
    
	public void Show()
	{
        sliderText2.UpdateTextAndSize(StringManager.GetData("shopText_" + SpecialOfferManager.currentOffer.offerNameID));

        isVisible = true;
        iTween.Stop(gameObject);
        // Moves to initPos offset by (moveOffset, yMoveOffset) over 0.6 s. iTween then calls
        // SetVisibleState(true) by name, so shown turns true only when the tween ends, while
        // isVisible is already true.
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(initPos.x + moveOffset, initPos.y + yMoveOffset, initPos.z), "time", 0.6f, "easetype", iTween.EaseType.easeOutCirc, "oncompletetarget", gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", true));
        isMoving = true;
	}

	public void Hide(bool instant)
	{
        iTween.Stop(gameObject);
        // isVisible drops at once, while shown stays true until the tween back to initPos calls
        // SetVisibleState(false). An instant hide skips the tween and leaves shown and isMoving
        // unchanged.
        this.isVisible = false;
		if( !instant)
		{
            iTween.Stop(gameObject);
            iTween.MoveTo(gameObject, iTween.Hash("position", initPos, "time", 0.6f, "easetype", iTween.EaseType.easeInCirc, "oncompletetarget", gameObject, "oncomplete", "SetVisibleState", "oncompleteparams", false));
            isMoving = true;
        }
		else
		{
			gameObject.transform.position = initPos;
		}
	}

	/// <summary>
	/// Target of the iTween oncomplete message; its name must match the strings passed in Show and
	/// Hide.
	/// </summary>
	void SetVisibleState(bool state)
	{
		shown = state;
        isMoving = false;
	}


    public void ShowSpecialOfferPopup ()
    {
        // Opens the popup only from the menu pages that IsMenu allows.
        if (IsMenu)
        {
            SpecialOfferManager.TryShowMenuPopupResults(true);
        }
    }
}
