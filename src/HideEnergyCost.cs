/*
 * Hides its object on enable whenever the player has unlimited energy.
 */
using UnityEngine;

public class HideEnergyCost : MonoBehaviour
{
    void OnEnable()
    {
        if (PlayerData.unlimitedEnergy)
        {
            gameObject.SetActive(false);
        }
    }
}
