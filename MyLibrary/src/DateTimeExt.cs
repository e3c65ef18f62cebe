/*
 * Validates and normalizes date and time strings written either in Gregorian form or in Minguo
 * form, where the year counts from 1912, and prints DateTime values with Minguo years. Every check
 * funnels into IsValidDateTime, which pairs each date format with each time format and tries the
 * resulting patterns under the invariant culture, the current culture and then a zh-TW culture on
 * the Taiwan calendar. IsValidDate and IsValidTime narrow that result with IsParsedBy. The
 * Get…String methods print a parsed value in a default or caller-given format and return an empty
 * string on failure.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MyLibrary
{
    /// <summary>
    /// DateTimeExt
    /// </summary>
    public static class DateTimeExt
    {
        #region Private Property

        /// <summary>
        /// 民國日期格式
        /// </summary>
        private static string[] FormatOfCDate
        {
            get
            {
                // The leading empty entry lets the pairing in IsValidDateTime also produce
                // time-only patterns. Year tokens of one to three y's cover Minguo years of
                // different widths, and the 中華民國 and 民國 forms match dates written out with 年, 月
                // and 日. A new array is built on every read.
                return new string[]
                {
                    string.Empty,
                    "yyy/MM/dd", "yyy/MM/d", "yyy/M/dd", "yyy/M/d",
                    "yy/MM/dd", "yy/MM/d", "yy/M/dd", "yy/M/d",
                    "y/MM/dd", "y/MM/d", "y/M/dd", "y/M/d",
                    "yyy.MM.dd", "yyy.MM.d", "yyy.M.dd", "yyy.M.d",
                    "yy.MM.dd", "yy.MM.d", "yy.M.dd", "yy.M.d",
                    "y.MM.dd", "y.MM.d", "y.M.dd", "y.M.d",
                    "yyy-MM-dd", "yyy-MM-d", "yyy-M-dd", "yyy-M-d",
                    "yy-MM-dd", "yy-MM-d", "yy-M-dd", "yy-M-d",
                    "y-MM-dd", "y-MM-d", "y-M-dd", "y-M-d",
                    "中華民國 yyy 年 MM 月 dd 日", "中華民國 yyy 年 MM 月 d 日", "中華民國 yyy 年 M 月 dd 日", "中華民國 yyy 年 M 月 d 日",
                    "中華民國 yy 年 MM 月 dd 日", "中華民國 yy 年 MM 月 d 日", "中華民國 yy 年 M 月 dd 日", "中華民國 yy 年 M 月 d 日",
                    "中華民國 y 年 MM 月 dd 日", "中華民國 y 年 MM 月 d 日", "中華民國 y 年 M 月 dd 日", "中華民國 y 年 M 月 d 日",
                    "民國 yyy 年 MM 月 dd 日", "民國 yyy 年 MM 月 d 日", "民國 yyy 年 M 月 dd 日", "民國 yyy 年 M 月 d 日",
                    "民國 yy 年 MM 月 dd 日", "民國 yy 年 MM 月 d 日", "民國 yy 年 M 月 dd 日", "民國 yy 年 M 月 d 日",
                    "民國 y 年 MM 月 dd 日", "民國 y 年 MM 月 d 日", "民國 y 年 M 月 dd 日", "民國 y 年 M 月 d 日"
                };
            }
        }

        /// <summary>
        /// 西元日期格式
        /// </summary>
        private static string[] FormatOfDate
        {
            get
            {
                // The empty entry pairs with time formats to give time-only patterns, and the time
                // list's own empty entry pairs with these to give date-only patterns.
                return new string[]
                {
                    string.Empty,
                    "yyyy/MM/dd", "yyyy/MM/d", "yyyy/M/dd", "yyyy/M/d",
                    "yyyy.MM.dd", "yyyy.MM.d", "yyyy.M.dd", "yyyy.M.d",
                    "yyyy-MM-dd", "yyyy-MM-d", "yyyy-M-dd", "yyyy-M-d"
                };
            }
        }

        /// <summary>
        /// 時間格式
        /// </summary>
        private static string[] FormatOfTime
        {
            get
            {
                // Patterns with tt accept an AM/PM designator before or after the clock time;
                // which designator text matches depends on the culture the parse is tried under.
                // Single-letter tokens allow unpadded values, so 9:3 matches H:m.
                return new string[]
                {
                    string.Empty,
                    "HH:mm", "HH:m", "H:mm", "H:m",
                    "HH:mm:s", "HH:m:s", "H:mm:s", "H:m:s",
                    "HH:mm:ss", "HH:m:ss", "H:mm:ss", "H:m:ss",
                    "HH:mm:s.fff", "HH:m:s.fff", "H:mm:s.fff", "H:m:s.fff",
                    "HH:mm:ss.fff", "HH:m:ss.fff", "H:mm:ss.fff", "H:m:ss.fff",
                    "tt hh:mm", "tt hh:m", "tt h:mm", "tt h:m",
                    "tt hh:mm:s", "tt hh:m:s", "tt h:mm:s", "tt h:m:s",
                    "tt hh:mm:ss", "tt hh:m:ss", "tt h:mm:ss", "tt h:m:ss",
                    "tt hh:mm:s.fff", "tt hh:m:s.fff", "tt h:mm:s.fff", "tt h:m:s.fff",
                    "tt hh:mm:ss.fff", "tt hh:m:ss.fff", "tt h:mm:ss.fff", "tt h:m:ss.fff",
                    "hh:mm tt", "hh:m tt", "h:mm tt", "h:m tt",
                    "hh:mm:s tt", "hh:m:s tt", "h:mm:s tt", "h:m:s tt",
                    "hh:mm:ss tt", "hh:m:ss tt", "h:mm:ss tt", "h:m:ss tt",
                    "hh:mm:s.fff tt", "hh:m:s.fff tt", "h:mm:s.fff tt", "h:m:s.fff tt",
                    "hh:mm:ss.fff tt", "hh:m:ss.fff tt", "h:mm:ss.fff tt", "h:m:ss.fff tt"
                };
            }
        }

        /// <summary>
        /// 標準日期格式
        /// </summary>
        private static string StandardFormatOfDate
        {
            // The '/' in these formats stands for the culture's date separator, so output
            // formatted with them under the current culture uses that culture's separator.
            get { return "yyyy/MM/dd"; }
        }

        /// <summary>
        /// 標準時間格式
        /// </summary>
        private static string StandardFormatOfTime
        {
            get { return "HH:mm:ss"; }
        }

        /// <summary>
        /// 標準日期時間格式
        /// </summary>
        private static string StandardFormatOfDateTime
        {
            get { return "yyyy/MM/dd HH:mm:ss"; }
        }

        #endregion //Private Property
        #region Private Method

        /// <summary>
        /// 是否可用指定格式解析
        /// </summary>
        private static bool IsParsedBy(string pString, string[] pFormats)
        {
            DateTime aDTime;
            var flag = DateTimeStyles.AllowWhiteSpaces;
            // The empty entries exist only for the pairing in IsValidDateTime, so they are removed
            // before the formats are tried on their own.
            string[] aFormats = pFormats.Where(f => f != string.Empty).ToArray();
            CultureInfo aCultureInfo = new CultureInfo("zh-TW");
            // With TaiwanCalendar set, a parsed year is a Minguo year, which plus 1911 gives the
            // Gregorian year: 101/01/31 reads as 2012-01-31. The culture object is rebuilt on each
            // call.
            aCultureInfo.DateTimeFormat.Calendar = new TaiwanCalendar();
            // True as soon as any of the three cultures accepts the string; the parsed value is
            // discarded.
            return DateTime.TryParseExact(pString, aFormats, CultureInfo.InvariantCulture, flag, out aDTime)
                || DateTime.TryParseExact(pString, aFormats, CultureInfo.CurrentCulture, flag, out aDTime)
                || DateTime.TryParseExact(pString, aFormats, aCultureInfo, flag, out aDTime);
        }

        #endregion //Private Method
        #region Public Method

        /// <summary>
        /// 是否是有效的時間格式
        /// </summary>
        /// <param name="pDateTimeString"></param>
        /// <param name="pParsedDTime">失敗會傳入 default(DateTime)
        ///                            成功會傳入解析後的日期時間。</param>
        /// <returns></returns>
        public static bool IsValidDateTime(string pDateTimeString, out DateTime pParsedDTime)
        {
            bool rSucc = false;
            // The string must not be null, since Trim is called on it without a check; the
            // Get…String callers screen out null and empty input first.
            pDateTimeString = pDateTimeString.Trim();

            var flag = DateTimeStyles.AllowWhiteSpaces;

            // Cross join of date and time formats joined by one space. The where clause drops only
            // the pair where both parts are empty, so the list holds date-and-time, date-only and
            // time-only patterns: 13 date entries by 61 time entries, less one, give 792 patterns.
            string[] aAlldates = (from f in FormatOfDate
                                  from f2 in FormatOfTime
                                  where f != string.Empty || f2 != string.Empty
                                  select new { f, f2 }).Select(x => x.f + " " + x.f2).ToArray();
            // The same pairing for the Minguo list: 61 date entries by 61 time entries, less the
            // empty pair, give 3720 patterns, rebuilt on every call.
            string[] aAllCDates = (from f in FormatOfCDate
                                   from f2 in FormatOfTime
                                   where f != string.Empty || f2 != string.Empty
                                   select new { f, f2 }).Select(x => x.f + " " + x.f2).ToArray();

            // 國際標準
            rSucc = DateTime.TryParseExact(pDateTimeString, aAlldates, CultureInfo.InvariantCulture, flag, out pParsedDTime);
            // The Gregorian patterns are retried under the current culture so that its own date
            // separator, matched by '/' in the formats, and its AM/PM designators are accepted.
            if (!rSucc)
            {
                rSucc = DateTime.TryParseExact(pDateTimeString, aAlldates, CultureInfo.CurrentCulture, flag, out pParsedDTime);
            }
            // 民國
            if (!rSucc)
            {
                // Minguo patterns are tried last and only under zh-TW with the Taiwan calendar, so
                // a string that has already parsed as Gregorian is never reread as a Minguo date.
                CultureInfo aCultureInfo = new CultureInfo("zh-TW");
                aCultureInfo.DateTimeFormat.Calendar = new TaiwanCalendar();
                rSucc = DateTime.TryParseExact(pDateTimeString, aAllCDates, aCultureInfo, flag, out pParsedDTime);
            }

            // On failure the last TryParseExact has left pParsedDTime at default(DateTime).
            return rSucc;
        }

        /// <summary>
        /// 是否是有效的時間格式
        /// </summary>
        /// <param name="pDateTimeString"></param>
        /// <returns></returns>
        public static bool IsValidDateTime(string pDateTimeString)
        {
            DateTime self = default(DateTime);
            return IsValidDateTime(pDateTimeString, out self);
        }

        /// <summary>
        /// 是否是有效的日期格式
        /// </summary>
        /// <param name="pDateString"></param>
        /// <param name="pParsedDTime">失敗會傳入 default(DateTime)
        ///                            成功會傳入解析後的日期時間。</param>
        /// <returns></returns>
        public static bool IsValidDate(string pDateString, out DateTime pParsedDTime)
        {
            bool rSucc = false;
            // Delegates to the full date-time parser, so strings holding a date with a time also
            // pass as valid dates; a time alone does not.
            rSucc = IsValidDateTime(pDateString, out pParsedDTime) && !IsParsedBy(pDateString, FormatOfTime);
            // When the string was a time alone, IsValidDateTime has already filled pParsedDTime,
            // so it is reset to keep the documented default on failure.
            if (!rSucc)
            {
                pParsedDTime = default(DateTime);
            }
            return rSucc;
        }

        /// <summary>
        /// 是否是有效的日期格式
        /// </summary>
        /// <param name="pDateString"></param>
        /// <returns></returns>
        public static bool IsValidDate(string pDateString)
        {
            DateTime self = default(DateTime);
            return IsValidDate(pDateString, out self);
        }

        /// <summary>
        /// 是否是有效的時間格式
        /// </summary>
        /// <param name="pTimeString"></param>
        /// <param name="pParsedDTime">失敗會傳入 default(DateTime)
        ///                            成功會傳入當天的日期，時間的部分則為 pTimeString 的時間。</param>
        /// <returns></returns>
        public static bool IsValidTime(string pTimeString, out DateTime pParsedDTime)
        {
            bool rSucc = false;
            // A string that parses with a date-only pattern is rejected. A full date and time such
            // as 2012/01/31 14:05 still passes, because no date-only pattern matches it whole, and
            // GetValidTimeString then prints only its time.
            rSucc = IsValidDateTime(pTimeString, out pParsedDTime)
                && !IsParsedBy(pTimeString, FormatOfDate.Concat(FormatOfCDate).ToArray());
            if (!rSucc)
            {
                pParsedDTime = default(DateTime);
            }
            return rSucc;
        }

        /// <summary>
        /// 是否是有效的時間格式
        /// </summary>
        /// <param name="pTimeString"></param>
        /// <returns></returns>
        public static bool IsValidTime(string pTimeString)
        {
            DateTime self = default(DateTime);
            return IsValidTime(pTimeString, out self);
        }

        /// <summary>
        /// 取日期時間格式正確的日期時間字串
        /// </summary>
        /// <param name="pDateTimeString"></param>
        /// <param name="pFormat">格式</param>
        /// <returns>預設格式為 yyyy/MM/dd HH:mm:ss</returns>
        public static string GetValidDateTimeString(string pDateTimeString, string pFormat)
        {
            string aReString = string.Empty;
            // Null or empty input returns an empty string without parsing, as does any string that
            // IsValidDateTime rejects.
            if (!string.IsNullOrEmpty(pDateTimeString))
            {
                DateTime aDTime;
                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : StandardFormatOfDateTime;
                if (IsValidDateTime(pDateTimeString, out aDTime))
                {
                    // pFormat becomes a custom format inside a composite format item. Example:
                    // "2012-1-5 9:3" matches "yyyy-M-d H:m" and, with the default format, prints
                    // 2012/01/05 09:03:00.
                    aReString = string.Format(@"{0:" + pFormat + @"}", aDTime);
                }
            }
            return aReString;
        }

        /// <summary>
        /// 取日期時間格式正確的日期時間字串
        /// </summary>
        /// <param name="pDateTimeString"></param>
        /// <returns>格式為 yyyy/MM/dd HH:mm:ss</returns>
        public static string GetValidDateTimeString(this string pDateTimeString)
        {
            return GetValidDateTimeString(pDateTimeString, null);
        }

        /// <summary>
        /// 取日期格式正確的日期字串
        /// </summary>
        /// <param name="pDateString"></param>
        /// <param name="pFormat">格式</param>
        /// <returns>預設格式為 yyyy/MM/dd</returns>
        public static string GetValidDateString(string pDateString, string pFormat)
        {
            string aReString = string.Empty;
            if (!string.IsNullOrEmpty(pDateString))
            {
                DateTime aDTime;
                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : StandardFormatOfDate;
                if (IsValidDate(pDateString, out aDTime))
                {
                    // With the default format only the date part is printed; a pFormat with time
                    // specifiers would also print the time of a date-and-time input.
                    aReString = string.Format(@"{0:" + pFormat + @"}", aDTime);
                }
            }
            return aReString;
        }

        /// <summary>
        /// 取日期格式正確的日期字串
        /// </summary>
        /// <param name="pDateString"></param>
        /// <returns>格式為 yyyy/MM/dd</returns>
        public static string GetValidDateString(this string pDateString)
        {
            return GetValidDateString(pDateString, null);
        }

        /// <summary>
        /// 取時間格式正確的時間字串
        /// </summary>
        /// <param name="pTimeString"></param>
        /// <param name="pFormat">格式</param>
        /// <returns>預設格式為 HH:mm:ss</returns>
        public static string GetValidTimeString(string pTimeString, string pFormat)
        {
            string aReString = string.Empty;
            if (!string.IsNullOrEmpty(pTimeString))
            {
                DateTime aDTime;
                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : StandardFormatOfTime;
                if (IsValidTime(pTimeString, out aDTime))
                {
                    // Time-only input carries the current date from the parser, and the default
                    // HH:mm:ss prints only the time. Example: "9:3 PM" matches "h:m tt" under the
                    // invariant culture and prints 21:03:00.
                    aReString = string.Format(@"{0:" + pFormat + @"}", aDTime);
                }
            }
            return aReString;
        }

        /// <summary>
        /// 取時間格式正確的時間字串
        /// </summary>
        /// <param name="pTimeString"></param>
        /// <returns>格式為 HH:mm:ss</returns>
        public static string GetValidTimeString(this string pTimeString)
        {
            return GetValidTimeString(pTimeString, null);
        }


        #endregion //Public Method
        #region Extension Method
        // 直接擴展 System.DateTime 類型。
        // 當你打個點過去的時候。就會出現 ToTaiwanCalendar

        /// <summary>
        /// 使用西元年的值推到民國年的值
        /// 格式中的年份以三位數民國年取代，例如 yyy/MM/dd 傳回 101/01/31
        /// yyy/MM/d 傳回 101/01/31 的 101/1/31
        /// </summary>
        /// <param name="pDateTime"></param>
        /// <returns></returns>
        public static string ToTaiwanCalendar(this System.DateTime pDateTime, string pFormat)
        {
            TaiwanCalendar aTCal = new TaiwanCalendar();
            pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : StandardFormatOfDateTime;
            Regex aRegx = new Regex(@"[yY]+");
            // Every run of y or Y is replaced by the Minguo year padded to three digits. For
            // 2012-01-31, GetYear gives 101, so yyy/MM/dd becomes 101/MM/dd and prints 101/01/31;
            // 2005 gives 094. The inserted digits are not format specifiers and pass through
            // ToString unchanged. GetYear throws for dates before the calendar starts in 1912.
            pFormat = aRegx.Replace(pFormat, aTCal.GetYear(pDateTime).ToString(@"000"));
            return pDateTime.ToString(pFormat);
        }

        /// <summary>
        /// 使用西元年的值推到民國年的值
        /// 使用 yyyy/MM/dd HH:mm:ss 做為日期的格式
        /// </summary>
        /// <param name="pDateTime"></param>
        /// <returns></returns>
        public static string ToTaiwanCalendar(this System.DateTime pDateTime)
        {
            return pDateTime.ToTaiwanCalendar(null);
        }
        #endregion //Extension Method
    }
}
