/*
 * Lays out one roller item per entry in GameDataHolder.bounties, then finds which items report
 * themselves unlocked and scrolls the roller to the first. Init must run first, because the other
 * methods index roller.itemElements in the order the bounties dictionary enumerates. On enable
 * while the bounties page is active, the unlocked list is refreshed; during the bounty tutorial
 * step a tutorial cloud is pinned to that item and handed back on the next page change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;

public class BountyItemsController : MonoBehaviour
{
    public System.Collections.Generic.List<int> unlockedBountiesList = new System.Collections.Generic.List<int>();
    public Sprite[] medalContentSprites;
    public GameObject BountyItemPrefab;
    public Roller roller;
    /// <summary>
    /// Once set true it is never reset here, so every later Init on this instance also rebuilds all
    /// items.
    /// </summary>
    bool spawnAllBounties = false;

    public void Init()
    {
        Transform rollerTransform = roller.transform;

        // Check if number of bounties have been changed
        if (roller.itemElements.Length != GameDataHolder.bounties.Count)
        {
            spawnAllBounties = true;
        }

        // Rebuild path: destroys the old items and creates a fresh array sized to the bounty
        // count.
        if (spawnAllBounties)
        {
            for (int i = 0; i < roller.itemElements.Length; i++)
            {
                GameObject.Destroy(roller.itemElements[i].gameObject);
            }
            // Create item for each bounty
            roller.itemElements = new MonoBehaviour[GameDataHolder.bounties.Count];
            Int32 item_number = 0;
            GameObject go = null;
            foreach (var obj in GameDataHolder.bounties)
            {
                // The first item comes from the prefab, and each later one is cloned from the
                // previous item, inheriting its state before the fields below overwrite it.
                if (go == null)
                {
                    go = GameObject.Instantiate(BountyItemPrefab, new Vector3(0f + 0f, 0f, -0.1f), Quaternion.identity) as GameObject;
                    go.transform.parent = rollerTransform;
                    // Items sit one unit apart starting at x = 1, so item_number 2 lands at local
                    // x 3.
                    go.transform.localPosition = new Vector3(1f + 1f * item_number, 0, -0.1f);
                    go.SetActive(true);
                }
                else
                {
                    go = GameObject.Instantiate(go, rollerTransform) as GameObject;
                    go.transform.localPosition = new Vector3(1f + 1f * item_number, 0, -0.1f);
                }

                BountyItemElement bounty = go.GetComponent<BountyItemElement>();
                bounty.roller = roller;
                bounty.key = obj.Key;
                bounty.order = item_number;
                bounty.name = "Bounty" + item_number;
                // medalSpriteID must be a valid index into medalContentSprites, or GetMedalSprite
                // throws IndexOutOfRangeException.
                bounty.Init(GetMedalSprite(GameDataHolder.bounties[obj.Key].medalSpriteID));
                bounty.UpdateData();
                roller.itemElements[item_number] = bounty;
                item_number++;
            }
        }
        else
        {
            Int32 item_number = 0;
            GameObject go = null;
            foreach (var obj in GameDataHolder.bounties)
            {
                // Reuse path relies on the length check above, so every bounty has an existing
                // item at the same index. Items keep their old names here.
                go = roller.itemElements[item_number].gameObject;
                go.transform.localPosition = new Vector3(1f + 1f * item_number, 0, -0.1f);

                BountyItemElement bounty = roller.itemElements[item_number] as BountyItemElement;
                bounty.roller = roller;
                bounty.key = obj.Key;
                bounty.order = item_number;
                bounty.Init(GetMedalSprite(GameDataHolder.bounties[obj.Key].medalSpriteID));
                bounty.UpdateData();
                item_number++;
            }
        }

        // The roller is initialised only after all items are placed and filled.
        roller.Init();
    }

    Sprite GetMedalSprite(int no)
    {
        return this.medalContentSprites[no];
    }

    public List<int> GetUnlockedBounties()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < roller.itemElements.Length; i++)
        {
            // UpdateData's return value serves as the unlocked flag, and the stored value is the
            // item's index, which is also its roller position.
            if (roller.itemElements[i] is BountyItemElement && (roller.itemElements[i] as BountyItemElement).UpdateData())
            {
                list.Add(i);
            }
        }
        return list;
    }

    public void UpdateUnlockedBounties()
    {
        unlockedBountiesList = GetUnlockedBounties();
    }

    /// <summary>
    /// Updates the state of all bounties and, if there are bounties available for consumption, scrolls / rolls to an "active" bounty
    /// </summary>
    void CheckBountiesStatus()
    {
        UpdateUnlockedBounties();
        RollToUnlockedBounty();
    }

    /// <summary>
    /// Removes the bounty with index from the Unlocked Bounties list and scrolls to the holder
    /// </summary>
    public bool RemoveBountyAndRoll(int i)
    {
        // Removes the value i, not the entry at position i, and does nothing if i is absent.
        // Returns true only if an unlocked bounty remains to roll to.
        unlockedBountiesList.Remove(i);
        return RollToUnlockedBounty();
    }

    private void OnDisable()
    {
        Global.onMenuPageChanged -= PageChanged;
    }

    private void PageChanged()
    {
        // Unsubscribes itself, so it runs for one page change only.
        Global.onMenuPageChanged -= PageChanged;
        TutorialElement tr = TutorialElementsHolder.Instance.GetCurrentElement();

        if (tr != null)
            tr.ResetParent();
    }

    IEnumerator ShowTutorialCloud(int id)
    {
        yield return new WaitForSeconds(0.2f);

        // Removing before adding keeps repeated calls from stacking duplicate handlers.
        Global.onMenuPageChanged -= PageChanged;
        Global.onMenuPageChanged += PageChanged;

        // Reparents tutorial element 2 onto the target item so it moves with the roller.
        TutorialElementsHolder.Instance.element[2].transform.parent = roller.itemElements[id].transform;

        var arrow = new ArrowAnimator.ArrowSetup(ArrowAnimator.Direction.Left, 1f, 0.08f, true, 0.2f);
        arrow.targetTR = TutorialElementsHolder.Instance.GetElement(2).arrowMaxLeft;

        TutorialElementsHolder.Instance.SetElement(11, "tutorial_8", false,
            UIFloatingElement.UIFloatSide.Left, UIFloatingElement.UIFloatType.Relative, 2, Global.MenuPages.None, null, null, arrow);

    }

    public bool RollToUnlockedBounty()
    {
        if (this.unlockedBountiesList.Count > 0)
        {
            // The tutorial fires only while bountyStep is above Hidden and at most EnterBounties.
            // It sends the analytics event, moves the step to ClaimBounty and saves it.
            if(TutorialManager.bountyStep <= BountyTutStep.EnterBounties
                && TutorialManager.bountyStep > BountyTutStep.Hidden)
            {
                var bountiesDictionary = new System.Collections.Generic.Dictionary<string, string>();

                bountiesDictionary.Add("actionsCounterSinceBountiesTriggered", SwrveEventsController.actionsCounterSinceBountiesTriggered.ToString());
                PageChangedHelper.Deregister("actionsCounterSinceBountiesTriggered");

                SwrveEventsController.SendEventOnce("tutorial.triggered.bounties.bounties_entered", bountiesDictionary);

                TutorialManager.bountyStep = BountyTutStep.ClaimBounty;
                TutorialManager.Save(false);
                StartCoroutine(ShowTutorialCloud(this.unlockedBountiesList[0]));
            }

            // Rolls to the negated index of the first unlocked item, e.g. index 3 gives position
            // -3.
            roller.RollToPosition(-this.unlockedBountiesList[0]);
            return true;
        }

        return false;
    }

    void OnEnable()
    {
        // Status is checked only when the bounties page is the active menu page.
        if (Global.ActivePage != Global.MenuPages.Bounties)
            return;

        CheckBountiesStatus();
    }
}
