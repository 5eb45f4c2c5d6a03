/*
 * Drives one bounty card inside a scrolling roller. It shows progress toward the bounty's
 * quantity, enables the claim button once that quantity is reached, and runs the claim sequence.
 * Claiming chains several steps: the roller scrolls to the card, tweens open the front block,
 * BountyItemShine grants the reward, FlashHole starts the flash and the shake, and PostAnim waits
 * for these animations before asking the controller to remove the card. While enabled, the card is
 * registered as a flow item for focus navigation and as a language-change listener.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BountyItemElement : AbstractButton, IClickable, ILangUpdatable, IFlowItem
{

    public const int BOUNTY_CLAIMED = -634337;
    public const int BOUNTY_UNLOCK_REPORTED = -16735;

	public BountyItemsController bountyItemsController;

	public Roller roller;

    public int order;

	public string key;

	public bool isLocked;

	public StringLabel itemNameText;

	public StringLabel description;

	public StringLabel progress;

	public StringIconLabel rewardQuant;

	public BarMask barMask;

	public GameObject bottomFrontBlock;

	public GameObject bottomFrontClaimedBlock;

	public GameObject chamfer;

	public Renderer blend;

	public Renderer blendClaimed;

	public Renderer HoleLight;

	public Renderer HoleLightMultiplied;

	public Renderer shineRenderer;

	public SpriteRenderer medalImage;

	public SpriteRenderer medalContentImage;

	/// <summary>
	/// Set in Shake or in Start; it blocks a second ClaimAnimation and makes IsInteractable false.
	/// </summary>
	bool claimed = false;

	public BasicButton claimBtn;

	public ParticleSystem leafParticles;

	public AnimationCurve lightCurve;

	public float animationTime;

    /// <summary>
    /// Boost added by Accept and cleared by GetFlowPriority.
    /// </summary>
    int extraPriority;

    /// <summary>
    /// Time.time of the last touch-down; OnRelease uses it to tell a tap from a drag.
    /// </summary>
    private float time;

    private Color fullBlendColor = new Color(0f, 0f, 0f, .7f);
    private Color transparentBlendColor = new Color (0f, 0f, 0f, 0f);

    private Vector3 blockEndPos = new Vector3 (0.006f, -0.482f, 0.501f);

	public float shake_decay = 0.01f;
	public float shake_intensity = 0.1f;

    public Collider2D col;

    /// <summary>
    /// A quantity of 0 is read as 1, so the progress divisions never divide by zero; such a bounty
    /// shows 0/1 until progress arrives.
    /// </summary>
    int bountyUnlockQuantity
    {
        get {
                return GameDataHolder.bounties[key].quantity == 0 ? 1 : GameDataHolder.bounties[key].quantity;
        }
    }

    int itemNameID
    {
        get {
	        return GameDataHolder.bounties[key].nameID;
        }
    }

    string itemDescriptionID
    {
        get {
	        return GameDataHolder.bounties[key].descriptionID;
        }
    }

    int rewardID
    {
        get {
	        return GameDataHolder.bounties[key].rewardID;
        }
    }

    int rewardQuantity
    {
        get {
	        return GameDataHolder.bounties[key].rewardQuantity;
        }
    }

    int medalID
    {
        get {
	        return GameDataHolder.bounties[key].medalSpriteID;
        }
    }

    //Pieces of flow abstraction
    [RXDivider("FlowItem")]
    public int priority;
    public int unlockPriority;
    public int areaNo;
    public Vector3 selectionOffset;

    public bool canDeselect = true;

	public int GetFlowArea() {
		return areaNo;
	}

    public void Init(Sprite medalSprite)
	{
		bountyItemsController = MainMenuController.instance.bountyItemsController;

        RefreshText();
        medalContentImage.sprite = medalSprite;
	}


    /// <summary>
    /// Refreshes an unclaimed card and returns true only when it can be claimed. Example, quantity
    /// 10: progress 3 shows 3/10 with the bar at 0.3 and a gray, disabled button, and returns
    /// false. Progress 12 shows 10/10 with the bar clamped to 1 and a colored, pulsing button, and
    /// returns true. A claimed bounty returns false after only clearing the blend.
    /// </summary>
    public bool UpdateData()
    {
        int progr = PlayerData.GetBountyProgress(key);

        blend.material.color = transparentBlendColor;

        if (PlayerData.GetBountyState(key) == BOUNTY_CLAIMED)
        {
            return false;
        }

        if (progr < bountyUnlockQuantity) 
		{

			((Renderer)medalImage).material.SetFloat("_GrayscaleFactor", 1);

            
			
			((Renderer)claimBtn.button).material.SetFloat("_GrayscaleFactor", 1);
			((Renderer)medalContentImage).material.SetFloat("_GrayscaleFactor", 1);

            
            claimBtn.btnEnabled = false;
			progress.UpdateText(progr.ToString() + "/" + bountyUnlockQuantity.ToString());
			barMask.QuickScale((float)progr / (float)bountyUnlockQuantity);

           

			bottomFrontClaimedBlock.SetActive(false);

            return false;

		} 
    
		if(progr >= bountyUnlockQuantity)
		{
			((Renderer)medalImage).material.SetFloat("_GrayscaleFactor", 1);


			((Renderer)medalContentImage).material.SetFloat("_GrayscaleFactor", 1);

 
			((Renderer)claimBtn.button).material.SetFloat("_GrayscaleFactor", 0);
            ((Behaviour)claimBtn.pulse).enabled = true;
			claimBtn.btnEnabled = true;
			progress.UpdateText(bountyUnlockQuantity.ToString() + "/" + bountyUnlockQuantity.ToString());
			barMask.QuickScale(Mathf.Clamp((float)progr / (float)bountyUnlockQuantity, 0, 1));

            HoleLight.material.color = new Color(1f, 1f, 1f,0f);
            HoleLightMultiplied.material.color = new Color(0f, 0f, 0f, 1f);

            return true;
		}

        return false;

	}

    void TurnOffColiders()
    {
        col.enabled = false;
    }

    void TurnOnColiders()
    {
        col.enabled = true;
    }

    /// <summary>
    /// Start of the claim sequence. Global.animationCounter rises here and is lowered in PostAnim.
    /// Roller colliders go off here and come back on in PostAnim only when the controller keeps the
    /// card. ContinueClaim runs only after the scroll to -order finishes.
    /// </summary>
    void ClaimAnimation()
	{
		if(claimed)
			return;

        claimAnimActive = true;

        ((Behaviour)claimBtn.pulse).enabled = false;

        if (TutorialManager.bountyStep == BountyTutStep.ClaimBounty)
        {
            SwrveEventsController.SendEventOnce("tutorial.triggered.bounties.bounty_claimed");
            TutorialManager.bountyStep = BountyTutStep.BountyTutorialCompleted;
            TutorialManager.TutorialEventCompleted(TutorialEvent.CompletedFirstBounty);

            var highlight = TutorialElementsHolder.Instance.GetCurrentElement();
            if (highlight != null)
            {
                highlight.ResetParent();
            }
        }
		
		Global.animationCounter++;

        roller.TurnOffColiders();

        roller.RollToPosition(-order, false, ContinueClaim);
	}

	/// <summary>
	/// Starts parallel tweens once the roller has scrolled. iTween calls setAlphaClaimed, setAlpha,
	/// FlashHole and HideFrontBlock by their string names, so renaming any of them breaks the
	/// chain. FlashHole fires when the claimed-blend fade ends, 0.74 s from here (0.2 s delay plus
	/// 0.54 s).
	/// </summary>
	void ContinueClaim() {
		roller.MoveBack (1f);

        col.enabled = false;

		bottomFrontClaimedBlock.SetActive(true);

		blend.material.color = transparentBlendColor;
        blendClaimed.material.color = fullBlendColor;

		iTween.MoveTo(bottomFrontBlock, iTween.Hash("position", blockEndPos, "time", 0.5f, "delay", 0.2f, "islocal",true, "easetype", iTween.EaseType.easeInQuad));
		iTween.RotateTo(bottomFrontBlock, iTween.Hash("rotation", new Vector3(90, 0, 0), "delay",0.2f, "time", 0.5f,"easetype",iTween.EaseType.easeInQuad));

		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.7f, "to", 0f, "delay", .2f ,"time", 0.54f, "easetype", iTween.EaseType.easeInQuart, "onupdate", "setAlphaClaimed", "oncomplete", "FlashHole"));
		iTween.ValueTo(this.gameObject, iTween.Hash("delay", .2f, "from", 0f, "to", 0.7f, "time", .6f,"easetype",iTween.EaseType.easeInQuad, "onupdate", "setAlpha", "oncomplete", "HideFrontBlock"));

        StartCoroutine(BountyItemShine());


       
    }
    

	/// <summary>
	/// Grants the reward 0.4 s into the sequence, before Shake writes the claimed state. t rises by
	/// deltaTime/0.15, so reaching 2 takes 0.3 s. Over that time grayscale goes from 1 to 0 and
	/// _Progress sweeps from 1.8 to about -0.2; the final values are then set exactly, because the
	/// loop stops part-way through a step.
	/// </summary>
	IEnumerator BountyItemShine()  {
		yield return new WaitForSeconds(0.1f);

		chamfer.SetActive(false);
        yield return new WaitForSeconds(.3f);

        PersistentSingleton<SoundManager>.Instance.PlayAchievementClaim();
        AddBountyReward();

        float t = 0;
        shineRenderer.gameObject.SetActive(true);
        shineRenderer.material.SetFloat("_Progress", 1.8f);
        shineRenderer.material.SetFloat("_Alpha", 0.5f);

        while(t < 2f)
        {
            medalImage.material.SetFloat("_GrayscaleFactor", 1 - t/2f);
            medalContentImage.material.SetFloat("_GrayscaleFactor", 1 - t/2f);

            shineRenderer.material.SetFloat("_Progress", 1.8f - t);
            t += Time.deltaTime / (0.15f);
            yield return null;
        }

        medalImage.material.SetFloat("_GrayscaleFactor", 0);
        medalContentImage.material.SetFloat("_GrayscaleFactor", 0);
        shineRenderer.gameObject.SetActive(false);
    }

	void setAlpha(float newAlpha) {
        blend.material.color = new Color(blend.material.color.r, blend.material.color.g, blend.material.color.b, newAlpha);
	}

	void setAlphaClaimed(float newAlpha) {
        blendClaimed.material.color = new Color(blendClaimed.material.color.r, blendClaimed.material.color.g, blendClaimed.material.color.b, newAlpha);
	}

	/// <summary>
	/// Moves the claimed block under the front block's parent so it no longer follows the front
	/// block's transform; Start reuses this to restore claimed cards.
	/// </summary>
	void HideFrontBlock() {
		bottomFrontClaimedBlock.transform.parent = bottomFrontBlock.transform.parent;
	}

	/// <summary>
	/// Runs the hole flash, the shake, the particles and PostAnim at the same time.
	/// </summary>
	void FlashHole() {
		StartCoroutine(HoleFlash());
        StartCoroutine(Shake());
		leafParticles.Play();
        StartCoroutine(PostAnim());
    }

	Vector3 originPosition;

	/// <summary>
	/// Writes the claimed state first, then shakes. Each pass lerps to a random point within radius
	/// shakeI of the starting position and ends within 0.001 of it, and the radius then shrinks by
	/// shake_decay. The defaults of 0.1 and 0.01 give about ten passes.
	/// </summary>
	IEnumerator Shake()
	{

		float t = 0;
		Vector3 lastPos = originPosition = transform.position;

		float shakeI = shake_intensity;
		float shakeD = shake_decay;

		claimed = true;
        PlayerData.SetBountyState(key, BOUNTY_CLAIMED);
		

		while (shakeI > 0)
		{
			Vector3 nextPos = originPosition + UnityEngine.Random.insideUnitSphere * shakeI;
			t = 0;
			while(Vector3.Distance(transform.position,nextPos) > 0.001f)
			{
				transform.position = Vector3.Lerp(lastPos, nextPos, t);
				t+= Time.deltaTime * animationTime * 20;
				yield return null;
			}
			lastPos = transform.position;
			shakeI -= shakeD;
		}
	}

	/// <summary>
	/// Samples lightCurve as t goes from 0 to 1 over animationTime seconds, then clears
	/// claimAnimActive, which releases PostAnim.
	/// </summary>
	IEnumerator HoleFlash()
	{
		
		float t = 0;
		float f = 0;
		while(t < 1f)
		{
            f = lightCurve.Evaluate(t);
            HoleLight.material.color = new Color(1f, 1f, 1f, f);
			HoleLightMultiplied.material.color = new Color(f, f, f, 1f);
            t += Time.deltaTime / animationTime;
			yield return null;
		}
        claimAnimActive = false;
	}

    /// <summary>
    /// itemAnimActive is set by item rewards and cleared after two item-bar callbacks.
    /// claimAnimActive lasts from ClaimAnimation to the end of HoleFlash. PostAnim waits while
    /// either one is true.
    /// </summary>
    private int itemAnimCnt = 0;
    private bool itemAnimActive = false;
    private bool claimAnimActive = false;

    /// <summary>
    /// Lowers the animation counter at once, then waits for both flags. If RemoveBountyAndRoll
    /// returns false, the roller moves back and its colliders, turned off in ClaimAnimation, are
    /// enabled again.
    /// </summary>
    IEnumerator PostAnim()
    {
        Global.DecreaseAnimationCounter("Hole Flash");

        while(itemAnimActive || claimAnimActive)
            yield return null;

        if (!bountyItemsController.RemoveBountyAndRoll(order))
        {
            roller.MoveBack(0);
            roller.TurnOnColiders();
        }
    }

	/// <summary>
	/// Reward ID 1 changes the diamond balance and ID 3 the gold balance. IDs 4, 5 and 6 add to
	/// items 0, 1 and 2 through the item bar and hold PostAnim until ItemAnimEnded has run twice.
	/// Any other ID grants nothing.
	/// </summary>
	void AddBountyReward()
	{
		switch(rewardID)
		{
		case 1:

			ShopController.ChangeDiamondBalance(rewardQuantity, true, true);

			break;

		case 3: //GOLD

			ShopController.ChangeGoldBalance(rewardQuantity, 1, true, true);
			
			break;

		case 4:
			itemAnimActive = true;
			itemAnimCnt = 0;
			ItemBar.instance.itemBarAnimationHelper.onAnimEnded = this.ItemAnimEnded;
			PlayerData.AddToItemWithBar(rewardID - 4, rewardQuantity);
			break;
		case 5:
			itemAnimActive = true;
			itemAnimCnt = 0;
			ItemBar.instance.itemBarAnimationHelper.onAnimEnded = this.ItemAnimEnded;
			PlayerData.AddToItemWithBar(rewardID - 4, rewardQuantity);
			break;
		case 6:
			itemAnimActive = true;
			itemAnimCnt = 0;
			ItemBar.instance.itemBarAnimationHelper.onAnimEnded = this.ItemAnimEnded;
			PlayerData.AddToItemWithBar(rewardID - 4, rewardQuantity);
			break;

		}
	}

	void ItemAnimEnded()
	{
		itemAnimCnt++;

		if (itemAnimCnt == 2)
		{
			itemAnimActive = false;
			itemAnimCnt = 0;
		}

	}

    /// <summary>
    /// Claimed bounties keep their current text. Example, quantity 10: progress 15 shows 10/10 and
    /// progress 4 shows 4/10.
    /// </summary>
    void SetProgress()
    {
        int progr = PlayerData.GetBountyProgress(key);
        if (progr >= bountyUnlockQuantity)
        {
            if ((claimed) || (PlayerData.GetBountyState(key) == BOUNTY_CLAIMED))
            {
                
                return;
            }
            progress.UpdateText(string.Format("{0}/{0}", bountyUnlockQuantity));
        }
        else
        {
            progress.UpdateText(string.Format("{0}/{1}", progr, bountyUnlockQuantity));
        }
    }

    /// <summary>
    /// With a roller present, the touch goes to it and the time is recorded; without a roller, a
    /// touch-down does nothing.
    /// </summary>
    public override void OnClick(Vector2 touchPos)
    {

        if (!Global.inputEnabled)
            return;
		
        if (roller != null)
        {
            roller.OnClick(touchPos);
            time = Time.time;
            return;
        }
    }

    public override void OnTouchDrag(Vector2 pos)
    {

        if (!Global.inputEnabled)
            return;

        if (roller != null)
        {
            roller.OnTouchDrag(pos);
            return;
        }
    }

    /// <summary>
    /// A release less than 0.2 s after touch-down counts as a tap and is passed to an active claim
    /// button; longer presses act only as roller drags. Without a roller, every release goes to the
    /// claim button.
    /// </summary>
    public override void OnRelease(Vector2 touchPos)
    {

        if (!Global.inputEnabled)
            return;

        if (roller != null)
        {
            roller.OnRelease(touchPos);
            if (Time.time - time < 0.2f)
            {
                if (claimBtn != null && claimBtn.isActiveAndEnabled)
                {
                    claimBtn.OnClick(touchPos);
                }
            }
        }
        else
        {
            if (claimBtn != null)
            {
                claimBtn.OnClick(touchPos);
            }
        }
    }

	/// <summary>
	/// Builds localized text keys from the bounty data, passing the unlock quantity into the
	/// description and the reward quantity into the icon label, then refreshes the progress text.
	/// </summary>
	public void RefreshText()
	{
		itemNameText.RefreshWithId("achiev_" + itemNameID);
        description.UpdateTextAndSize(StringManager.GetData("achievDesc_" + itemDescriptionID,new string[]{ bountyUnlockQuantity.ToString()}));
        rewardQuant.RefreshWithIcon("shopDescriptionText_3_" + TextIconManager.GetDescriptionIconTag(rewardID), new string[] { ""+rewardQuantity });
        SetProgress();
	}

	public void OnEnable()
	{
		LangChangeHandler.Register(this);

        FlowManager.RegisterItem(this);
    }

    /// <summary>
    /// Puts an already claimed card straight into its end pose without animation: colored medal,
    /// disabled button, claimed block shown and detached, and the front block, claimed blend and
    /// hole light hidden.
    /// </summary>
    void Start() {

		if (PlayerData.GetBountyState(key) == BOUNTY_CLAIMED)
		{
			claimed = true;
			
			((Renderer)medalImage).material.SetFloat("_GrayscaleFactor", 0);

			((Renderer)medalContentImage).material.SetFloat("_GrayscaleFactor", 0);

			claimBtn.btnEnabled = false;

            bottomFrontClaimedBlock.SetActive(true);
			
			bottomFrontClaimedBlock.transform.localRotation = Quaternion.Euler (0 , 0, 0);
			bottomFrontClaimedBlock.transform.localPosition = new Vector3 (0, 0.038f, 0);
			
			bottomFrontBlock.SetActive(false);
			HideFrontBlock();
			blendClaimed.gameObject.SetActive(false);
			HoleLight.gameObject.SetActive(false);
		}
	}

    public void OnDisable()
	{
		LangChangeHandler.Unregister (this);
        FlowManager.DeregisterItem(this);
    }

    /// <summary>
    /// Acts only once the roller is initialized: it rolls to this card and selects the claim button
    /// if that button is enabled.
    /// </summary>
    public void Select()
    {
        if (roller != null)
        {
            if (roller.initialized)
            {
                roller.RollToPosition(-order, true);
                if (claimBtn.btnEnabled) claimBtn.Select();
            }
            return;
        }
    }

    public void Deselect()
    {
    }

    protected virtual void Pressed()
    {
            claimBtn.OnClick(Vector2.zero);
    }

    void DragEfect(bool dragEnabled)
    {
        
    }

    /// <summary>
    /// A successful accept presses the claim button and raises extraPriority to 20; it returns true
    /// only when canDeselect is also set.
    /// </summary>
    public virtual bool Accept()
    {

        if (IsInteractable())
        {
            Pressed();
            extraPriority = 20;
            if(canDeselect) return true;
        }

        return false;
    }

    public virtual bool IsInteractable()
    {
        return Global.inputEnabled && !claimed;
    }

    public Vector2 GetFlowPos()
    {
        return (Vector2)(claimBtn.transform.position + selectionOffset);
    }

    /// <summary>
    /// The boost from Accept is returned once and then cleared, unless a popup is active, in which
    /// case it stays. Example: priority 5, an enabled claim button and a boost of 20 give 35.
    /// </summary>
    public int GetFlowPriority()
    {

        int ret = extraPriority;
        if(extraPriority > 0 && !PersistentSingleton<PopupHelper>.Instance.activePopup)
        {
            extraPriority = 0;
        }

        return priority + (claimBtn.btnEnabled ? 10 : 0) + ret;
    }

    public virtual void Drag(Vector3 dir)
    {

    }

    public bool CanDeselect()
    {
        return canDeselect;
    }

    public override string ToString()
    {
        return "[BOUNTY ITEM ELEMENT] " + transform.GetFullPath();
    }
}
