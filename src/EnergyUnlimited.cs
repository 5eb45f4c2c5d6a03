/*
 * Shows either the Unlimited or the Limited object according to PlayerData.unlimitedEnergy. It
 * refreshes when enabled and whenever the static UnlimitedEvent is raised.
 */
using FullInspector;
using UnityEngine;

public class EnergyUnlimited : MonoBehaviour
{
    public static EventExtensions.EventDelegate UnlimitedEvent;
    public GameObject Unlimited;
    public GameObject Limited;
    
    void OnEnable()
    {
        Refresh();
        // Unsubscribed in OnDisable, so inactive instances ignore the event.
        UnlimitedEvent += Refresh;
    }

    void OnDisable()
    {
        UnlimitedEvent -= Refresh;
    }

    private void Refresh()
    {
        if (PlayerData.unlimitedEnergy)
        {
            Unlimited.SetActive(true);
            Limited.SetActive(false);
        }
        else
        {
            Unlimited.SetActive(false);
            Limited.SetActive(true);
        }
    }
}
