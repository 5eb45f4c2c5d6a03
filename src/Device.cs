/*
 * Works out the screen's aspect ratio, a UI range value and a ScreenRatio bucket on the first read
 * of any of the three properties, then caches them for later reads. Also wraps a few device
 * capability checks.
 */
using UnityEngine;

public static class Device
{
    private static ScreenRatio screenAspect = ScreenRatio.RatioUnset;

    private static float screenAspectRaw;

    private static float uiRange;

    public static ScreenRatio ScreenAspect
    {
        get
        {
            if (screenAspect == ScreenRatio.RatioUnset)
            {
                RefreshAspectRatio();
            }
            return screenAspect;
        }
    }

    public static float ScreenAspectRaw
    {
        get
        {
            if (screenAspect == ScreenRatio.RatioUnset)
            {
                RefreshAspectRatio();
            }
            return screenAspectRaw;
        }
    }

    public static float UIRange
    {
        get
        {
            if (screenAspect == ScreenRatio.RatioUnset)
            {
                RefreshAspectRatio();
            }
            return uiRange;
        }
    }

    private static void RefreshAspectRatio()
    {
        // The long side is divided by the short side, so the value is at least 1, and a square
        // screen gives exactly 1.
        screenAspectRaw = ((Screen.width > Screen.height) ? ((float)Screen.width / (float)Screen.height) : ((float)Screen.height / (float)Screen.width));
        // Landscape keeps the ratio and portrait uses its inverse. For example, 1080x1920 gives
        // 1.778 raw and 0.5625 here.
        uiRange = ((Screen.width > Screen.height) ? screenAspectRaw : (1f / screenAspectRaw));
        screenAspect = ScreenRatio.RatioUnset;
        if (screenAspectRaw >= 1f && screenAspectRaw <= 1.32f)
        {
            screenAspect = ScreenRatio.Ratio11;
        }

        // Examples: 1024x768 gives 1.333 (Ratio43), 960x640 gives 1.5 (Ratio32), 2560x1600 gives
        // 1.6 (Ratio1610), and 1920x1080 gives 1.778 (Ratio169).
        if (screenAspectRaw > 1.32f && screenAspectRaw <= 1.49f)
        {
            screenAspect = ScreenRatio.Ratio43;
        }
        else if (screenAspectRaw > 1.49f && screenAspectRaw <= 1.59f)
        {
            screenAspect = ScreenRatio.Ratio32;
        }
        else if (screenAspectRaw > 1.59f && screenAspectRaw <= 1.74f)
        {
            screenAspect = ScreenRatio.Ratio1610;
        }
        else if (screenAspectRaw > 1.74f)
        {
            screenAspect = ScreenRatio.Ratio169;
        }
        else
        {
            screenAspect = ScreenRatio.Ratio43;
        }
    }

    public static bool IsConnected()
    {
        return ConnectionChecker.IsInternet();
    }

    public static bool SupportsShadows()
    {
        return SystemInfo.supportsShadows;
    }

    public static bool IsHardwareDecent()
    {
        // This is a substring match on the reported model name, so any model string containing
        // either text counts as not decent.
        return !SystemInfo.deviceModel.Contains("iPhone2") && !SystemInfo.deviceModel.Contains("iPhone3");
    }
}
