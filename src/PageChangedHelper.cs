/*
 * Keeps named subscriptions to Global.OnPageChanged, so a handler can later be removed by its name
 * alone.
 */
using System;
using System.Collections.Generic;


public class PageChangedHelper
{
    private static Dictionary<string, Action>
        registered = new Dictionary<string, Action>();

    public static void Register(string name, Action action)
    {
        // A name already registered is ignored, so the new action passed with it is never
        // subscribed.
        if (!registered.ContainsKey(name))
        {
            Global.OnPageChanged += action;
            registered.Add(name, action);
        }
    }

    public static void Deregister(string name)
    {
        if (registered.ContainsKey(name))
        {
            Global.OnPageChanged -= registered[name];
            registered.Remove(name);
        }
    }
}
