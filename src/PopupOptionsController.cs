/*
 * Shows the Android settings block whenever these options open.
 */
using UnityEngine;

public class PopupOptionsController : MonoBehaviour
{
    public GameObject AndroidBlock;
    public GameObject iOSBlock;

    private void OnEnable()
    {
            AndroidBlock.SetActive(true);
    }
}
