/*
 * Popup shown on rank-up. On enable it loads the two reward sprites of the playerRanks entry at
 * the player's rank. ClaimReward grants those rewards and closes the popup. OnClaimed runs the
 * shared static onClaim callback; when no further level is due, it also ends the post-game
 * animations and fades out. The two share buttons post about the level-up and then disable
 * themselves.
 */
using UnityEngine;

public class LevelUpPopupController : PopupController
{
    PlayerRank rank;
    public static System.Action onClaim;

    public SpriteRenderer rightImage;
    public SpriteRenderer leftImage;

    public override void Enable()
    {
        base.Enable();
        RunAnimation();
    }
    private void RunAnimation()
    {
        // PlayerData.rank must be below playerRanks.Count here; the entry is kept in rank for
        // ClaimReward.
        rank = GameDataHolder.playerRanks[PlayerData.rank];
        rightImage.sprite = SpriteManager.Instance.GetHighResItem(rank.rewardID2);
        leftImage.sprite = SpriteManager.Instance.GetHighResItem( rank.rewardID1);
        
    }
    public void ClaimReward()
    {
        // Detaches from the back action first, so a later back action does not claim again.
        Global.onBackAction -= ClaimReward;
        PlayerData.AddToItemWithBar(rank.rewardID2-4, rank.rewardQuant2);
        // The first reward's quantity is paid as diamonds, while the second reward goes in as an
        // item.
        ShopController.ChangeDiamondBalance(rank.rewardQuant1);
        PopupHelper.ClosePopup();
        
    }
    public void OnClaimed()
    {
        if (ExperienceHelper.CheckNextLevel())
        {
            if (onClaim != null)
            {
               onClaim();
            }
        }
        else
        {
            if (onClaim != null)
            {
                onClaim();
            }
            GameController.instance.PostGameAnimationsCompleted();
            PopupHelper.FadeOut();
        }        
    }
    public void FacebookShareAddGold()
    {
        PopupSocial.LevelUPFB();
        // Disables this share button at once, so it cannot be pressed again in this popup.
        popupButtons[0].script.SetButtonActiveInstant(false);
    }
    public void TwitterAddGold()
    {
        PopupSocial.LevelUPTwitter();
        popupButtons[1].script.SetButtonActiveInstant(false);
    }
}
