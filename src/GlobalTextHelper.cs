/*
 * Stores the most recently awakened instance in a static field, giving static access to its
 * debugText TextMesh.
 */
using UnityEngine;

public class GlobalTextHelper : MonoBehaviour
{
    public static GlobalTextHelper instance;

    public TextMesh debugText;

    void Awake()
    {
        instance = this;
    }
}
