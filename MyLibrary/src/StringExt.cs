using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MyLibrary
{
    /// <summary>
    /// String Ext
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// 重複字串並串接到當下字串 (目前實作尚未提供 ASCII/UNICODE 等各字碼的區別，以備日後可擴充其他字碼)
        /// </summary>
        /// <param name="pString">欲被重複串接的字串</param>
        /// <param name="pCount">重複數量</param>
        /// <returns>回傳重複後之串接(Concat)字串</returns>
        public static string Replicate(this string pString, int pCount)
        {
            // Appending in a loop is quadratic in pCount. A null pString adds nothing, and a
            // negative count returns an empty string.
            string lStr = string.Empty;
            //檢核重複數量必須為正數
            pCount = (pCount >= 0) ? pCount : 0;

            for (int xCount = 0; xCount < pCount; xCount++)
            {
                lStr += pString;
            }
            return lStr;
        }

        /// <summary>
        /// The whole characters of pString that fit in its first pLength Big5 bytes (pBytes).
        /// </summary>
        private static string CutByBytes(string pString, byte[] pBytes, int pLength)
        {
            System.Text.Encoding lEncoding = System.Text.Encoding.GetEncoding("big5");
            int lIndex = 0;
            int lByteCount = 0;
            while (lIndex < pString.Length)
            {
                int lCharLength = char.IsSurrogatePair(pString, lIndex) ? 2 : 1;
                int lSize = lEncoding.GetByteCount(pString.Substring(lIndex, lCharLength));
                if (lByteCount + lSize > pLength) break;
                lByteCount += lSize;
                lIndex += lCharLength;
            }
            return lEncoding.GetString(pBytes, 0, lByteCount);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串--Kernel Fun.
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsCountByBytes">以 "位元" 為單位計算字串長度</param>
        /// <param name="pIsPadLeft">放置於左側</param>
        /// <param name="pPaddingChar">指定字元</param>
        /// <returns>回傳指定小寫字串</returns>
        private static string FixLengthBase(this string pString, int pLength, bool pIsCountByBytes, bool pIsPadLeft, char pPaddingChar)
        {
            string lStr_Result = string.Empty;
            //檢核
            pLength = (pLength >= 0) ? pLength : 0;
            // pString must not be null. Length is read before any check.
            int lStr_Length = pString.Length;
            byte[] lBytes = null;
            if (pIsCountByBytes)
            {
                // In byte mode the length is the Big5 byte count, so a Chinese character counts as
                // 2 and ASCII as 1. "中A" is 3 bytes and padded to 5 gives "中A  ".
                lBytes = System.Text.Encoding.GetEncoding("big5").GetBytes(pString);
                lStr_Length = lBytes.Length;
            }
            if (lStr_Length <= pLength)
            {
                // Padding counts characters or bytes depending on the mode. One padding char is
                // assumed to add one unit, which holds for ASCII pad chars in Big5.
                int lReplicate_Count = pLength - lStr_Length;
                if (pIsPadLeft)
                {
                    lStr_Result = Replicate(pPaddingChar.ToString(), lReplicate_Count) + pString;
                }
                else
                {
                    lStr_Result = pString + Replicate(pPaddingChar.ToString(), lReplicate_Count);
                }
            }
            else
            {
                if (pIsCountByBytes)
                {
                    // In byte mode the string is cut to the whole characters that fit in the first
                    // pLength Big5 bytes and decoded again. With a string longer than pLength, the
                    // result is never longer than pLength, not padded back.
                    lStr_Result = CutByBytes(pString, lBytes, pLength);
                }
                else
                {
                    lStr_Result = pString.Substring(0, pLength);
                }
            }
            return lStr_Result;
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsPadLeft">放置於左側</param>
        /// <param name="pPaddingChar">指定字元</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string FixLength(this string pString, int pLength, bool pIsPadLeft, char pPaddingChar)
        {
            return pString.FixLengthBase(pLength, false, pIsPadLeft, pPaddingChar);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string FixLength(this string pString, int pLength)
        {
            return pString.FixLengthBase(pLength, false, false, ' ');
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsPadLeft">放置於左側</param>
        /// <param name="pPaddingChar">指定字元</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string FixLengthByBytes(this string pString, int pLength, bool pIsPadLeft, char pPaddingChar)
        {
            return pString.FixLengthBase(pLength, true, pIsPadLeft, pPaddingChar);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string FixLengthByBytes(this string pString, int pLength)
        {
            return pString.FixLengthBase(pLength, true, false, ' ');
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsCountByBytes">以 "位元" 為單位計算字串長度</param>
        /// <param name="pIsAddIgnoreString">是否要附加忽略字串(如"...")</param>
        /// <param name="pIgnoreString">指定忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        private static string MaxLengthBase(this string pString, int pLength, bool pIsCountByBytes, bool pIsAddIgnoreString, string pIgnoreString)
        {
            string lStr_Result = string.Empty;
            //檢核
            pLength = (pLength >= 0) ? pLength : 0;
            // A null or empty ignore string falls back to "...". It is added only when the text
            // was cut, so the result can be longer than pLength. For example, "abcdef" with length
            // 3 gives "abc...".
            pIgnoreString = (!string.IsNullOrEmpty(pIgnoreString)) ? pIgnoreString : "...";
            int lStr_Length = pString.Length;
            byte[] lBytes = null;
            if (pIsCountByBytes)
            {
                lBytes = System.Text.Encoding.GetEncoding("big5").GetBytes(pString);
                lStr_Length = lBytes.Length;
            }
            // A string that fits is returned unchanged, never padded, unlike FixLength.
            if (lStr_Length <= pLength)
            {
                lStr_Result = pString;
            }
            else
            {
                if (pIsCountByBytes)
                {
                    // In byte mode the cut is by Big5 bytes, as in FixLengthBase.
                    lStr_Result = CutByBytes(pString, lBytes, pLength);
                }
                else
                {
                    lStr_Result = pString.Substring(0, pLength);
                }
                lStr_Result += (pIsAddIgnoreString) ? pIgnoreString : string.Empty;
            }
            return lStr_Result;
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsAddIgnoreString">是否要附加忽略字串(如"...")</param>
        /// <param name="pIgnoreString">指定忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        private static string MaxLength(this string pString, int pLength, bool pIsAddIgnoreString, string pIgnoreString)
        {
            return pString.MaxLengthBase(pLength, false, pIsAddIgnoreString, pIgnoreString);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsAddIgnoreString">是否要附加忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLength(this string pString, int pLength, bool pIsAddIgnoreString)
        {
            return pString.MaxLengthBase(pLength, false, pIsAddIgnoreString, null);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIgnoreString">指定忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLength(this string pString, int pLength, string pIgnoreString)
        {
            // Passing an ignore string always turns on the suffix.
            return pString.MaxLengthBase(pLength, false, true, pIgnoreString);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLength(this string pString, int pLength)
        {
            // The short overloads add "..." by default when cutting.
            return pString.MaxLengthBase(pLength, false, true, null);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsAddIgnoreString">是否要附加忽略字串(如"...")</param>
        /// <param name="pIgnoreString">指定忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        private static string MaxLengthByBytes(this string pString, int pLength, bool pIsAddIgnoreString, string pIgnoreString)
        {
            return pString.MaxLengthBase(pLength, true, pIsAddIgnoreString, pIgnoreString);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIsAddIgnoreString">是否要附加忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLengthByBytes(this string pString, int pLength, bool pIsAddIgnoreString)
        {
            return pString.MaxLengthBase(pLength, true, pIsAddIgnoreString, null);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <param name="pIgnoreString">指定忽略字串(如"...")</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLengthByBytes(this string pString, int pLength, string pIgnoreString)
        {
            return pString.MaxLengthBase(pLength, true, true, pIgnoreString);
        }

        /// <summary>
        /// 依指定長度，左/右補字元，並回傳該字串
        /// </summary>
        /// <param name="pString">欲處理字串</param>
        /// <param name="pLength">指定處理長度</param>
        /// <returns>回傳指定小寫字串</returns>
        public static string MaxLengthByBytes(this string pString, int pLength)
        {
            // The bytes overload with no flag also adds "..." by default.
            return pString.MaxLengthBase(pLength, true, true, null);
        }

        //Based String Ext.
        /// <summary>
        /// 傳回 Decimal 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <param name="pDigits">小數位數(NULL：不進位、0：取整數四捨五入、大於0：小數後第?位四捨五入)</param>
        /// <returns>Decimal</returns>
        public static decimal GetDecimal(this string pString, int? pDigits)
        {
            decimal lDec = (decimal)0;
            //進行string轉換decimal
            decimal.TryParse(pString, out lDec);
            if (pDigits != null)
            {
                // AwayFromZero rounds 2.5 to 3 and -2.5 to -3, unlike the default banker's
                // rounding, which would give 2. pDigits must be between 0 and 28 or Math.Round
                // throws.
                lDec = Math.Round(lDec, pDigits.Value, MidpointRounding.AwayFromZero);
            }
            return lDec;
        }

        /// <summary>
        /// 傳回 Decimal 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>Decimal</returns>
        public static decimal GetDecimal(this string pString)
        {
            return pString.GetDecimal(null);
        }

        /// <summary>
        /// 傳回 Int 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <param name="pIsRound">是否要進行四捨五入</param>
        /// <returns>Int</returns>
        public static int GetInt(this string pString, bool pIsRound)
        {
            decimal lDec = (decimal)0;
            int lInt = 0;
            if (pIsRound)
            {
                lDec = pString.GetDecimal(0);
            }
            else
            {
                //無條件捨去小數後數字
                lDec = pString.GetDecimal();
                // Truncate goes toward zero: "-3.7" gives -3 and "3.7" gives 3.
                lDec = decimal.Truncate(lDec);
            }
            //進行decimal轉換int
            int.TryParse(lDec.ToString(), out lInt);
            return lInt;
        }

        /// <summary>
        /// 傳回 Int 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>Int</returns>
        public static int GetInt(this string pString)
        {
            return pString.GetInt(false);
        }

        /// <summary>
        /// 傳回 Boolean 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>Boolean</returns>
        public static bool GetBoolean(this string pString)
        {
            bool lValue = false;
            // TryParse only accepts "true" or "false", case-insensitive. Anything else leaves
            // false before the checks below.
            bool.TryParse(pString, out lValue);
            //判斷條件式(yes or no)
            if (pString.GetInt() > 0 ||
                string.Compare(pString, "Y", true) == 0 ||
                string.Compare(pString, "Yes", true) == 0)
            {
                lValue = true;
            }
            return lValue;
        }

        /// <summary>
        /// 傳回 YMD 型別數值
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>YMD</returns>
        public static ObjectExt.YMD GetYMD(this string pString)
        {
            ObjectExt.YMD lYMD = new ObjectExt.YMD(pString);
            return lYMD;
        }

        /// <summary>
        /// 傳回 DateTime 型別數值 (用以初步檢驗是否為 DateTime 格式)
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>DateTime</returns>
        public static DateTime GetDateTime(this string pString)
        {
            DateTime lDt_Value = new DateTime();
            // A failed parse returns DateTime.MinValue, which cannot be told apart from a real
            // MinValue. The nullable version returns null instead.
            DateTime.TryParse(pString, out lDt_Value);
            return lDt_Value;
        }

        /// <summary>
        /// 傳回 DateTime 型別數值 (用以初步檢驗是否為 DateTime 格式)
        /// </summary>
        /// <param name="pString">欲處理之字串</param>
        /// <returns>DateTime</returns>
        public static DateTime? GetDateTimeNullable(this string pString)
        {
            DateTime lDt_Value = new DateTime();
            DateTime? lDt_Nullable = null;
            if (DateTime.TryParse(pString, out lDt_Value))
            {
                lDt_Nullable = lDt_Value;
            }
            else
            {
                lDt_Nullable = null;
            }
            return lDt_Nullable;
        }

        /// <summary>
        /// [string] 的取代函數（Replace）不能使用 "全取代" 的概念，
        /// 若替換文字中含有重複的要素，會被取代到退不回來
        /// 
        /// 改操作 System.Text.RegularExpressions.Regex 物件來實作
        /// </summary>
        /// <param name="pSource">欲處理之字串</param>
        /// <param name="pOldValue">欲取代原始字串(Regex 樣式)</param>
        /// <param name="pNewValue">取代後的字串</param>
        /// <param name="pIsIgnoreCase">是否使用ignoreCase的狀態</param>
        /// <returns>string</returns>
        public static string ReplaceAll(this string pSource, string pOldValue, string pNewValue, bool pIsIgnoreCase)
        {
            string lStr = string.Empty;
            System.Text.RegularExpressions.Regex lRe = new Regex(
                pOldValue ?? string.Empty,
                ((pIsIgnoreCase) ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None)
            );
            // In pNewValue, "$1", "$$" and similar sequences are substitution tokens of
            // Regex.Replace.
            lStr = lRe.Replace(pSource, pNewValue);
            return lStr;
        }

        /// <summary>
        /// [string] 的取代函數（Replace）不能使用 "全取代" 的概念，
        /// 若替換文字中含有重複的要素，會被取代到退不回來
        /// 
        /// 改操作 System.Text.RegularExpressions.Regex 物件來實作
        /// </summary>
        /// <param name="pSource">欲處理之字串</param>
        /// <param name="pOldValue">欲取代原始字串(Regex 樣式)</param>
        /// <param name="pNewValue">取代後的字串</param>
        /// <returns>string</returns>
        public static string ReplaceAll(this string pSource, string pOldValue, string pNewValue)
        {
            return pSource.ReplaceAll(pOldValue, pNewValue, false);
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <param name="pIndex">取得分隔字串的第幾個(0 base)資料，-1表示全部</param>
        /// <param name="pStringSplitOptions">None(建議) | RemoveEmptyEntries</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static List<string> GetSplitFragmentList(string pSourceString, List<string> pSeperator, List<int> pIndex, StringSplitOptions pStringSplitOptions)
        {
            List<string> lListItem = null;
            // A null or empty source returns null from the list version, not an empty list.
            if (!string.IsNullOrEmpty(pSourceString))
            {
                // With no separators given, "," is the default.
                if (pSeperator == null || pSeperator.Count == 0)
                {
                    pSeperator = new List<string>();
                    pSeperator.Add(",");
                }

                if (pIndex == null || pIndex.Count == 0)
                {
                    pIndex = new List<int>();
                    // -1 in the index list means all fragments. With nothing given, all fragments
                    // are returned.
                    pIndex.Add(-1);
                }

                //進行分割
                string[] array = pSourceString.Split(pSeperator.ToArray(), pStringSplitOptions);
                if (array != null && array.Length > 0)
                {
                    // Fragments come back in source order whatever order pIndex is in, and indexes
                    // past the end are ignored. For example, "a,b,c" with {2,0} gives [a,c].
                    lListItem = array.Where((xStr, index) => pIndex.Contains(index) || pIndex.Contains(-1)).ToList<string>();
                }
            }
            return lListItem;
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <param name="pIndex">取得分隔字串的第幾個(0 base)資料，-1表示全部</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static List<string> GetSplitFragmentList(string pSourceString, List<string> pSeperator, List<int> pIndex)
        {
            return GetSplitFragmentList(pSourceString, pSeperator, pIndex, StringSplitOptions.None);
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static List<string> GetSplitFragmentList(string pSourceString, List<string> pSeperator)
        {
            return GetSplitFragmentList(pSourceString, pSeperator, null, StringSplitOptions.None);
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static List<string> GetSplitFragmentList(string pSourceString)
        {
            return GetSplitFragmentList(pSourceString, null, null, StringSplitOptions.None);
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <param name="pIndex">取得分隔字串的第幾個(0 base)資料，-1表示全部</param>
        /// <param name="pStringSplitOptions">StringSplitOptions 提供兩種選項 None(建議) | RemoveEmptyEntries</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static string GetSplitFragment(string pSourceString, string pSeperator, int pIndex, StringSplitOptions pStringSplitOptions)
        {
            List<string> lSeperator = new List<string>() { pSeperator };
            List<int> lIndex = new List<int>() { pIndex };
            List<string> lListItem = GetSplitFragmentList(pSourceString, lSeperator, lIndex, pStringSplitOptions);
            if (lListItem != null)
            {
                // An index past the end gives null here, while an empty source gives an empty
                // string from the else branch.
                return lListItem.FirstOrDefault();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <param name="pIndex">取得分隔字串的第幾個(0 base)資料，-1表示全部</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static string GetSplitFragment(string pSourceString, string pSeperator, int pIndex)
        {
            List<string> lSeperator = new List<string>() { pSeperator };
            List<int> lIndex = new List<int>() { pIndex };
            List<string> lListItem = GetSplitFragmentList(pSourceString, lSeperator, lIndex, StringSplitOptions.None);
            if (lListItem != null)
            {
                return lListItem.FirstOrDefault();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <param name="pSeperator">分隔的字元串</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static string GetSplitFragment(string pSourceString, string pSeperator)
        {
            // With no index given, every fragment is kept and the first one is returned, which is
            // the text before the first separator.
            List<string> lListItem = GetSplitFragmentList(pSourceString, new List<string>() { pSeperator }, null, StringSplitOptions.None);
            if (lListItem != null)
            {
                return lListItem.FirstOrDefault();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 去除字串指定 Seperator 後的 Index 內容 (若是有兩個以上的 Seperator 則以其為主)
        /// </summary>
        /// <param name="pSourceString">欲處理之字串</param>
        /// <returns>返回搜尋到的字串結果</returns>
        public static string GetSplitFragment(string pSourceString)
        {
            List<string> lListItem = GetSplitFragmentList(pSourceString, null, null, StringSplitOptions.None);
            if (lListItem != null)
            {
                return lListItem.FirstOrDefault();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 自訂串接字串
        /// </summary>
        /// <param name="pSeparator">指定分隔字元</param>
        /// <param name="pString">欲被處理之字串陣列</param>
        /// <returns>字串</returns>
        public static string Join(string pSeparator, params string[] pString)
        {
            string lStr = string.Empty;
            //參數檢核
            if (string.IsNullOrEmpty(pSeparator))
            {
                return lStr;
            }
            // A null params array makes Length throw.
            if (pString.Length == 0)
            {
                return lStr;
            }
            // If any element is null or empty, the whole result is empty rather than skipping that
            // element. An empty separator also returns an empty string.
            if (pString.AsEnumerable().All(xStr => !string.IsNullOrEmpty(xStr)))
            {
                lStr = string.Join(pSeparator, pString);
            }
            return lStr;
        }


    }
}
