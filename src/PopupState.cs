/*
 * Forwards Unity's enable and disable callbacks to the assigned popup's Enable and Disable.
 */
using UnityEngine;

public class PopupState : MonoBehaviour
{
    public BasicPopupController popup;

    void OnEnable()
    {
        popup.Enable();
    }

    void OnDisable()
    {
        popup.Disable();
    }
}
