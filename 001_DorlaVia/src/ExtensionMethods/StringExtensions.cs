/*
 * Adds a string Contains overload that takes a StringComparison, for example to match substrings
 * case-insensitively.
 */
using UnityEngine;


namespace DorlaVia.ExtensionMethods
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string toCheck, System.StringComparison comp)
        {
            // A null source gives false instead of throwing.
            if (source == null)
                return false;
            // An empty toCheck gives true, because IndexOf finds it at index 0.
            return source.IndexOf(toCheck, comp) >= 0;
        }
    }
}
