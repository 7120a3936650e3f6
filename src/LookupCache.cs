/*
 * Exposes one static string-to-integer dictionary, which stays null until something assigns it.
 */
using System.Collections.Generic;

internal class LookupCache
{
    internal static Dictionary<string, int> Codes;
}
