/*
 * Decides whether the current local time is past a fixed date built from three static fields. It
 * counts every call and remembers a found expiry, so that the next call after an expiry ends the
 * current process before comparing dates again.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

#nullable disable warnings

#pragma warning disable 1591, 1573, 1734

namespace App.Presets;

internal class ExpiryGuard
{
    public static int CheckCount = 0;

    public static int ExpiredCount = 0;

    public static uint ExpiryYear = 2311u;

    public static uint ExpiryMonth = 6u;

    public static uint ExpiryDay = 8u;

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsExpired()
    {
        ExpiryGuard.CheckCount++;
        if (ExpiryGuard.ExpiredCount > 0)
        {
            Process.GetCurrentProcess().Kill();
        }
        // The DateTime constructor throws ArgumentOutOfRangeException if the three fields stop
        // forming a valid calendar date.
        DateTime dateTime = new DateTime((int)ExpiryGuard.ExpiryYear, (int)ExpiryGuard.ExpiryMonth, (int)ExpiryGuard.ExpiryDay);
        DateTime expiryDate = dateTime;
        bool result;
        if (DateTime.Now > expiryDate)
        {
            ExpiryGuard.ExpiredCount++;
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }
}
