using UnityEngine;

/// <summary>
/// Controller to work with currency amount
/// </summary>
public class VirtualCurrencyController : MonoBehaviour
{
    /// <summary>
    /// currency amount for swrve
    /// </summary>
    public static int NormalCurrencyForSwrve = 0;
    /// <summary>
    /// Any currency other than Gold or Diamond reads as 0.
    /// </summary>
    public static int VirtualCurrencyBalance(CurrencyEnum currency)
    {
        switch (currency)
        {
            case CurrencyEnum.Gold:
                return PlayerPrefsController.prefsContainer.gold;               
            case CurrencyEnum.Diamond:
                return PlayerPrefsController.prefsContainer.diamonds;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Overwrites the stored amount. Currencies other than Gold or Diamond leave everything
    /// unchanged.
    /// </summary>
    public static void SetBalance(CurrencyEnum currency, int amount)
    {
        switch (currency)
        {
            case CurrencyEnum.Gold:
                 PlayerPrefsController.prefsContainer.gold = amount;              
                break;                
            case CurrencyEnum.Diamond:
                 PlayerPrefsController.prefsContainer.diamonds = amount;
                break;
        }
    }
    
    /// <summary>
    /// Change player currency amount
    /// </summary>
    /// <param name="currency">CurrencyEnum.Gold or CurrencyEnum.Diamond</param>
    /// <param name="amount">How many currency should be changed</param>
    /// <param name="addToBalance">To increase balance set True</param>
    public static void ChangeBalance(CurrencyEnum currency, int amount, bool addToBalance)
    {

        // The balance is raised only when addToBalance is true. For Gold or Diamond this goes
        // through the container's Add methods.
        if (addToBalance)
        {
            switch (currency)
            {
                case CurrencyEnum.Gold:
                    PlayerPrefsController.prefsContainer.AddGold(amount);
                    break;
                case CurrencyEnum.Diamond:
                    PlayerPrefsController.prefsContainer.AddDiamond(amount);
                    break;
            }
        }
        // The currency event is sent with the amount whichever way addToBalance is set and for any
        // currency value.
        SwrveEventsController.CurrencyGiven(currency.ToString(), amount);        

    }
}
