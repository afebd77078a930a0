/*
 * Split separates a string on ':' and ConcatAll joins an array back with ':'. ConcatAll reads
 * element 0 first, so an empty array throws IndexOutOfRangeException.
 */
using UnityEngine;
using System;

public static class StringSplittedExtensions {
    public static string[] Split(this string stringValue)
    {
        return stringValue.Split(new Char[] { ':' });
    }
    public static string ConcatAll(this string[] stringValues)
    {
        string result = stringValues[0];
        for (int i = 1; i < stringValues.Length; i++)
        {
            result += ":" + stringValues[i];
        }
        return result;
    }
}
