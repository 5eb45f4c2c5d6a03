/*
 * Static registry of IReset objects. ResetAll calls ResetToDefault on each in registration order.
 * Duplicates are kept, so an item registered twice resets twice.
 */
using System.Collections.Generic;

public sealed class ResetHandler
{
    static List<IReset> resetObject = new List<IReset>();
    public static void Register(IReset item)
    {
        resetObject.Add(item as IReset);
    }
    public static void Unregister(IReset item)
    {
        // Removes only the first matching entry.
        resetObject.Remove(item);
    }
    public static void ResetAll()
    {
        for (int i = 0; i < resetObject.Count; i++)
        {
            resetObject[i].ResetToDefault();
        }
    }
}
