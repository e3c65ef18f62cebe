using System;
using System.Collections.Generic;

namespace MyLibrary.Interface
{
    public class IEqualityComparerIP
    {
        /// <summary>
        /// 忽略大小寫，字串 IEqualityComparer
        /// </summary>
        public class StringCaseInsensitiveComparer : IEqualityComparer<string>
        {
            bool IEqualityComparer<string>.Equals(string x, string y)
            {
                // Case-insensitive comparison under the current culture; two nulls compare equal.
                return String.Compare(x, y, true) == 0 ? true : false;
            }

            int IEqualityComparer<string>.GetHashCode(string obj)
            {
                // The hash is taken from the upper-cased string; a null argument throws.
                return obj.ToUpper().GetHashCode();
            }
        }

        /// <summary>
        /// 用 IndexOf 尋找（忽略大小寫），字串 IEqualityComparer，
        /// y 中包含 x 即視為相等
        /// </summary>
        public class StringContainedComparer : IEqualityComparer<string>
        {
            bool IEqualityComparer<string>.Equals(string x, string y)
            {
                // Equality is true when y contains x in any case, so Equals(x, y) and Equals(y, x)
                // can differ.
                return (y.IndexOf(x, StringComparison.OrdinalIgnoreCase) > -1 ? true : false);
            }

            int IEqualityComparer<string>.GetHashCode(string obj)
            {
                // A string and any string containing it must hash alike, so every string shares one hash
                // and matching is left to Equals.
                return 0;
            }
        }

        /// <summary>
        /// 忽略大小寫，char IEqualityComparer
        /// </summary>
        public class CharCaseInsensitiveComparer : IEqualityComparer<char>
        {
            bool IEqualityComparer<char>.Equals(char x, char y)
            {
                return String.Compare(x.ToString(), y.ToString(), true) == 0 ? true : false;
            }

            int IEqualityComparer<char>.GetHashCode(char obj)
            {
                return Char.ToUpper(obj).GetHashCode();
            }
        }

    }
}
