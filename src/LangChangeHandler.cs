/*
 * Static registry of ILangUpdatable objects. RefreshUI calls RefreshText on each one in
 * registration order. Registering the same item twice lists it twice, and Remove takes out only
 * the first occurrence.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class LangChangeHandler
{
    private static List<ILangUpdatable> uiObjects = new List<ILangUpdatable>();

    public static void Register(ILangUpdatable item)
    {
        uiObjects.Add(item);
    }

    public static void Unregister(ILangUpdatable item)
    {
        uiObjects.Remove(item);
    }

    public static void RefreshUI()
    {
        for (int i = 0; i < uiObjects.Count; i++)
        {
            uiObjects[i].RefreshText();
        }
    }
}
