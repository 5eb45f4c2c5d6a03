/*
 * Static wrappers around the Facebook and Twitter plugin managers that post share messages and
 * grant rewards. Each public share method subscribes its handlers to the plugin events before
 * opening a dialog or sending a tweet. On success the handlers grant diamonds or energy, with the
 * amount read per last unlocked map, and then unsubscribe themselves. Tweets go through SendTwit,
 * which logs in first if needed and holds the text in currTwit until login succeeds. SendTweet
 * saves a cooldown time in PlayerPrefs, and twitterIsAvailable checks it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;
using MIVEFEN.ProjectModificators;

public static class PopupSocial
{
    public static string currTwit;
    public static string API_KEY = "YOUR_TWITTER_API_KEY";
    public static string API_SECRET = "YOUR_TWITTER_API_SECRET";
    private static string url = "http://share.example/bestsniper";
    private static string urlImage = "http://images.example/images/fb_best_sniper.jpg";
    private static string title = "Sniper";
    private static string smartUrl = "http://share.example/bestsniper";
    /// <summary>
    /// Static field initializers run in textual order, so title and smartUrl are already set when
    /// this array is built.
    /// </summary>
    private static string[] StringParm = new string[] { title, smartUrl };
    private static string hashtagGame = "#bestsniper";
    public static void FacebookShareAddGold()
    {
        // Handlers are added before the dialog opens so its result is not missed; each handler
        // removes both members of the pair.
        FacebookManager.shareDialogSucceededEvent += FacebookShareAddGoldSucceeded;
        FacebookManager.shareDialogFailedEvent += FacebookShareAddGoldFailed;
        Dictionary<string, object> shareParams = new Dictionary<string, object>()
		{
			{ "contentURL", url },
            { "title", StringManager.Get("share_slider_text",StringParm)}
		};
        FacebookCombo.showFacebookShareDialog(shareParams);

    }
    private static void FacebookShareAddGoldSucceeded(string postId)
    {
        // The amount is read under a key built from the last unlocked map; map 3 reads
        // ShareReward_Tier3.
        ShopController.ChangeDiamondBalance(ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap), true, true);

        FacebookManager.shareDialogSucceededEvent -= FacebookShareAddGoldSucceeded;
        FacebookManager.shareDialogFailedEvent -= FacebookShareAddGoldFailed;
    }
    public static bool twitterIsAvailable()
    {
        // Rebuilds the time saved by SendTweet. When nothing is saved, the defaults give a moment
        // long past, so the method reports available.
        DateTime time = new DateTime(PlayerPrefs.GetInt("year", 1000), PlayerPrefs.GetInt("month", 1), PlayerPrefs.GetInt("day", 1), PlayerPrefs.GetInt("hours", 0), PlayerPrefs.GetInt("minutes", 0), 0);


        // Unavailable only while the saved time is still in the future.
        if ((time - DateTime.Now).TotalSeconds > 0)
        {
            return false;
        }
        return true;
    }
    private static void FacebookShareAddGoldFailed(P31Error error)
    {
        FacebookManager.shareDialogSucceededEvent -= FacebookShareAddGoldSucceeded;
        FacebookManager.shareDialogFailedEvent -= FacebookShareAddGoldFailed;
    }

    private static void FacebookShareAddEnergySucceeded(string postId)
    {
        PlayerData.AddEnergy(ModificatorsManager.Instance.GetInt("shareOrVideoEnergy_Tier" + PlayerData.LastUnlockedMap));
        TopBarController.instance.UpdateEnergy();
        FacebookManager.shareDialogSucceededEvent -= FacebookShareAddEnergySucceeded;
        FacebookManager.shareDialogFailedEvent -= FacebookShareAddEnergyFailed;
    }
    private static void FacebookShareAddEnergyFailed(P31Error error)
    {
        FacebookManager.shareDialogSucceededEvent -= FacebookShareAddEnergySucceeded;
        FacebookManager.shareDialogFailedEvent -= FacebookShareAddEnergyFailed;
    }

    public static void TwitterAddGold()
    {
        TwitterManager.requestDidFinishEvent += TwitterAddGoldCompletedEvent;

        SendTwit(StringManager.Get("tweet_slider_text", StringParm) + url);
    }



    /// <summary>
    /// A non-null result counts as success; the handler unsubscribes either way, so one finished
    /// request ends this subscription.
    /// </summary>
    private static void TwitterAddGoldCompletedEvent(object val)
    {
        if (val != null)
        {
            ShopController.ChangeDiamondBalance(ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap), true, true);
        }
        TwitterManager.requestDidFinishEvent -= TwitterAddGoldCompletedEvent;

    }

    private static void TwitterAddEnergyCompletedEvent(object val)
    {
        if (val != null)
        {
            PlayerData.AddEnergy(ModificatorsManager.Instance.GetInt("shareOrVideoEnergy_Tier" + PlayerData.LastUnlockedMap));
            TopBarController.instance.UpdateEnergy();
        }
        TwitterManager.requestDidFinishEvent -= TwitterAddEnergyCompletedEvent;

    }


    public static void SendTwit(string twitText)
    {
        // The text is kept before branching because the login path posts it later from
        // SendTweetLoggedIn.
        currTwit = twitText;
        if (TwitterCombo.isLoggedIn())
        {
            SendTweet(twitText);
        }
        else
        {
            // Subscribed only when login is needed; SendTweetLoggedIn removes it on the first
            // successful login.
            TwitterManager.loginSucceededEvent += SendTweetLoggedIn;
            TwitterCombo.showLoginDialog();
        }

    }
    public static void SendTweetLoggedIn(string msg)
    {
        TwitterManager.loginSucceededEvent -= SendTweetLoggedIn;
        SendTweet(currTwit);
    }
    public static void SendTweet(string msg)
    {
        // Saves now plus 8 hours 5 minutes, field by field with seconds dropped, as the time
        // twitterIsAvailable turns true again; a tweet at 10:00 blocks until 18:05.
        DateTime time = DateTime.Now.AddHours(8).AddMinutes(5);

        PlayerPrefs.SetInt("year", time.Year);
        PlayerPrefs.SetInt("month", time.Month);
        PlayerPrefs.SetInt("day", time.Day);
        PlayerPrefs.SetInt("hours", time.Hour);
        PlayerPrefs.SetInt("minutes", time.Minute);

        TwitterCombo.postStatusUpdate(msg);
    }


    internal static StringData GetReward()
    {
        int i = ModificatorsManager.Instance.GetInt("ShareReward_Tier" + PlayerData.LastUnlockedMap);
        // Builds the reward label from a plus sign, the amount and a rich-text quad tag that draws
        // an inline icon; an amount of 5 gives "+5" followed by the tag.
        string text = "+" + i + "<quad material=1 size=0 x=0 y=0.275 width=0.25 height=0.25/>";
        return new StringData(text);
    }

    public static void LevelUPFB()
    {
        FacebookManager.shareDialogSucceededEvent += FacebookShareAddGoldSucceeded;
        FacebookManager.shareDialogFailedEvent += FacebookShareAddGoldFailed;
        // Parameters are passed as rank, title, link and hashtag; the localized text decides where
        // each one appears.
        string[] StringParams = new string[] { PlayerData.rank.ToString(), title, smartUrl, hashtagGame };
        string[] text = { "share_text", "share_v2_text" };
        // With int bounds Random.Range excludes the upper bound, so index is 0 or 1 and picks one
        // of the two text keys.
        int index = UnityEngine.Random.Range(0, 2);
        Dictionary<string, object> shareParams = new Dictionary<string, object>()
		{
			{ "contentURL", url },
            { "title", StringManager.Get(text[index],StringParams)}
		};
        FacebookCombo.showFacebookShareDialog(shareParams);

    }
    public static void LevelUPTwitter()
    {
        string[] StringParams = new string[] { PlayerData.rank.ToString(), title, smartUrl, hashtagGame };
        string[] text = { "tweet_text", "tweet_v2_text" };
        int index = UnityEngine.Random.Range(0, 2);
        // Reuses the gold handler, so a level-up tweet pays the same ShareReward_Tier diamonds.
        TwitterManager.requestDidFinishEvent += TwitterAddGoldCompletedEvent;

        SendTwit(StringManager.Get(text[index], StringParams) + url );
    }

    public static void TwitterAddEnergy()
    {
        TwitterManager.requestDidFinishEvent += TwitterAddEnergyCompletedEvent;

        SendTwit(StringManager.Get("tweet_slider_text", StringParm)+ url);
    }

    public static void FacebookShareAddEnergy()
    {
        FacebookManager.shareDialogSucceededEvent += FacebookShareAddEnergySucceeded;
        FacebookManager.shareDialogFailedEvent += FacebookShareAddEnergyFailed;
        // Unlike the gold shares, this dialog sends the plain title and puts the localized text in
        // description.
        Dictionary<string, object> shareParams = new Dictionary<string, object>()
		{
			{ "contentURL", url },
			{ "title", title },
			{ "description", StringManager.Get("share_slider_text",StringParm)}

		};
        FacebookCombo.showFacebookShareDialog(shareParams);
    }
    public static void FacebookShareBoosWin()
    {
        // The boss share reuses the gold handlers, so success pays the ShareReward_Tier diamonds.
        FacebookManager.shareDialogSucceededEvent += FacebookShareAddGoldSucceeded;
        FacebookManager.shareDialogFailedEvent += FacebookShareAddGoldFailed;
        Enemy enemy = GameDataHolder.enemies[PlayerData.GetLastBossUnlocked()];
        string[] StringParams = new string[] { enemy.GetName(), title,smartUrl, hashtagGame };
        // Disables button 0 of the active popup at once; the Twitter variant disables button 1.
        PersistentSingleton<PopupHelper>.Instance.activePopupController.buttons[0].button.bg.GetComponent<PopupButton>().SetButtonActiveInstant(false);

        Dictionary<string, object> shareParams = new Dictionary<string, object>()
		{
			{ "contentURL", url },
            { "title", StringManager.Get("share_boss_text",StringParams)}
		};
        FacebookCombo.showFacebookShareDialog(shareParams);

    }
    public static void TwitterShareBoosWin()
    {
        Enemy enemy = GameDataHolder.enemies[PlayerData.GetLastBossUnlocked()];
        string[] StringParams = new string[] { enemy.GetName(), title, smartUrl, hashtagGame };
        PersistentSingleton<PopupHelper>.Instance.activePopupController.buttons[1].button.bg.GetComponent<PopupButton>().SetButtonActiveInstant(false);
        // Subscribed before SendTwit because the request may finish only after a login dialog.
        TwitterManager.requestDidFinishEvent += TwitterAddGoldCompletedEvent;

        SendTwit(StringManager.Get("tweet_boss_text", StringParams) + url);
    }
}
