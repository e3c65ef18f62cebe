/*
 * String helpers for containment checks, joining, server-value cleanup and email format
 * validation.
 */
using System.Linq;
using System;
using System.Text.RegularExpressions;

namespace Innovative.MyLibrary.Domain.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or empty on either side returns true; otherwise IndexOf decides.
        /// </summary>
        public static bool CompareContains(this string source, string toCheck, StringComparison comparision)
        {
            if (string.IsNullOrEmpty(toCheck) || string.IsNullOrEmpty(source))
            {
                return true;
            }
            return source.IndexOf(toCheck, comparision) >= 0;
        }

        /// <summary>
        /// Null and blank entries are dropped first: {"a", " ", "b"} gives "a | b", and all-blank
        /// input gives an empty string.
        /// </summary>
        public static string JoinWithSeparator(this string[] args)
        {
            args = args.Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
            return String.Join(" | ", args);
        }

        /// <summary>
        /// Any casing of "null" becomes empty; value must not be null.
        /// </summary>
        public static string CorrectValueFromServer(this string value)
        {
            var valueAfterCorrection = value;
            if (value.ToLowerInvariant() == "null")
            {
                valueAfterCorrection = String.Empty;
            }
            return valueAfterCorrection;
        }

        public static bool IsValidEmail(this string strIn)
        {
            return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }
    }
}
