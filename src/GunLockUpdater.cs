/*
 * Shows the import countdown for the gun currently selected in GunSelectionController by listening
 * to GunLockTimer.updateTimer. It also provides static formatters that turn a time into "mm:ss" or
 * "hh:mm:ss" text using one shared StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using MIVEFEN.ProjectModificators;
using UnityEngine;

public class GunLockUpdater : MonoBehaviour
{
    //string builder
    public static StringBuilder builder = new StringBuilder();
    public StringLabel timer;
    public GunSelectionController gunSelectionController;

    void OnEnable()
    {
        // Removing before adding keeps the handler subscribed only once even if OnEnable runs
        // again.
        GunLockTimer.updateTimer -= UpdateTimer;
        GunLockTimer.updateTimer += UpdateTimer;
        timer.Clear();
    }

    void OnDisable()
    {
        GunLockTimer.updateTimer -= UpdateTimer;
    }
    
    //refresh timer label with formatted string
    void UpdateTimer(int gunNo, float time)
    {
        if (gunSelectionController.selectedGunGroup == gunNo)
        {
            timer.RefreshWithParams("gun_import_with_timer", new object[] { ModificatorsManager.Instance.Get("GreenTextColorHash"), FormatTime(time) });
        }
        else if (gunNo == -1)
        {
            timer.Clear();
        }
    }

    public static string FormatTime(float timeToFormat)
    {
        // Negative remaining time is shown as 00:00.
        if (timeToFormat < 0)
            timeToFormat = 0;

        //calculate in hundreds of second
        int time = (int)(timeToFormat * 100);
        // Both formatters share this builder, so it is emptied before each use.
        builder.Remove(0, builder.Length);

        // 360000 hundredths is one hour; for example 125.7 s gives 12570, so mm = 2 and ss = 5,
        // giving "02:05".
        if (time < 360000)
        {
            int mm = time / 6000;
            time %= 6000;
            int ss = time / 100;
            time %= 100;

            if (mm > 9)
                builder.Append(mm);
            else { builder.Append(0).Append(mm); }

            builder.Append(':');

            if (ss > 9)
                builder.Append(ss);
            else { builder.Append(0).Append(ss); }

            return builder.ToString();
        }
        else
        {
            // For example 3725 s gives 372500: hh = 1, then 12500 leaves mm = 2, then 500 leaves
            // ss = 5, giving "01:02:05".
            int hh = time / 360000;
            time %= 360000;
            int mm = time / 6000;
            time %= 6000;
            int ss = time / 100;

            return builder.AppendFormat("{0:00}:{1:00}:{2:00}", hh, mm, ss).ToString();
        }
    }
    
    public static string FormatSeconds(float timeToFormat)
    {
        int time = (int)timeToFormat;
        builder.Remove(0, builder.Length);
        if (time >= 3600)
        {
            int hh = time / 3600;
            time %= 3600;

            if (hh > 9)
                builder.Append(hh);
            else { builder.Append(0).Append(hh); }

            builder.Append(':');
        }
        // After the hour branch time is below 3600, so minutes and seconds are always appended; 65
        // s gives "01:05" and 3725 s gives "01:02:05".
        if (time < 3600)
        {
            int mm = time / 60;
            time %= 60;
            int ss = time;
            if (mm > 9)
                builder.Append(mm);
            else { builder.Append(0).Append(mm); }

            builder.Append(':');

            if (ss > 9)
                builder.Append(ss);
            else { builder.Append(0).Append(ss); }
        }

        return builder.ToString();
    }
}
