/*
 * Inspector-set TextMesh component holding a localized string reference and an enable flag.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class GetLocalizedString : MonoBehaviour {

    public LocalizedString text;
    public bool initializeOnEnable = false;

}
