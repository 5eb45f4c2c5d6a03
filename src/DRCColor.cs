/*
 * Shared static colors: three base tints, three opaque light variants, and RandomColor, which
 * picks each RGB channel independently in [0, 1].
 */
using System;
using UnityEngine;

public static class DRCColor
{
    public static Color RedColor = new Color(0.84f, 0.45f, 0.41f);
    public static Color BlueColor = new Color(0.2f, 0.54f, 0.66f);
    public static Color GreenColor = new Color(0.41f, 0.645f, 0.39f);

    public static Color Light_Red = new Color(0.86f, 0.29f, 0.14f, 1);
    public static Color Light_Blue = new Color(0f, 0.7f, 0.86f, 1);
    public static Color Light_Green = new Color(0.5f, 0.75f, 0.28f, 1);

    public static Color RandomColor()
    {
        // The type is fully qualified because using System also brings System.Random into scope.
        return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }
}
