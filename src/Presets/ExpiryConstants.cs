/*
 * Holds three mutable static unsigned integer keys under one internal class.
 */
#nullable disable warnings

#pragma warning disable 1591, 1573, 1734

namespace App.Presets;

internal class ExpiryConstants
{
    public static uint ExpiryKeyA = 592116u;

    public static uint ExpiryKeyB = 1048576u;

    public static uint ExpiryKeyC = 7077888u;
}
