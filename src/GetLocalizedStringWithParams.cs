/*
 * TextMesh component holding a localized string, parameter values and a number. OnEnable reruns
 * Awake when initializeOnEnable is set.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class GetLocalizedStringWithParams : MonoBehaviour
{
    public LocalizedString text;
    public bool initializeOnEnable = false;

    public string[] values;
    public int nr;

    void OnEnable()
    {
        if (initializeOnEnable)
            Awake();
    }

    void Awake()
    {
    }
}
