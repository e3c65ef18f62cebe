/*
 * Reads a menu row's mnuMode text, a query-string-like list such as "Type=A&Mode=Edit", and turns
 * it into key/value pairs. A lookup starts either from an explicit menu ID or from the MenuID of
 * the current web request. Both paths end in GetMnuModeByDictData, which queries sysMenuBase
 * through the nested helper class and parses only the first row returned. GetMnuModeValue then
 * picks one key out of that dictionary.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;

namespace MyLibrary
{
    /// <summary>
    /// 資料庫操作
    /// </summary>
    public static class DataBaseMellavel
    {
        /// <summary>
        /// 解析 MnuMode，並透過 MenuID，找出符合的 Dictionary 陣列。
        /// MnuMode 不可以是 null 或 Empty，否則都會傳回空值的陣列。
        /// </summary>
        /// <param name="pMenuID"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetMnuModeByDictData(string pMenuID)
        {
            Dictionary<string, string> rDict = new Dictionary<string, string>();
            // The SQL filter admits every row when @PK_MnuNo IS NULL, so a null menu ID skips the
            // query rather than parsing the first of all menus.
            DataTable dt = pMenuID == null ? null : sysMenuBase.SelectData(pMenuID);

            if (dt != null && dt.Rows.Count > 0)
            {
                string aMnuMode = dt.Rows[0]["mnuMode"].ToString();
                if (!string.IsNullOrEmpty(aMnuMode))
                {
                    // Each match is one name=value pair, with & as the separator. Example:
                    // "Type=A&Mode=Edit" gives Type→A and Mode→Edit. A pair with an empty value,
                    // as in "x=&y=1", yields only y→1, because both groups need at least one
                    // character.
                    Regex rgx = new Regex(@"([^=&]+)=([^=&]+)&?");
                    MatchCollection matches = rgx.Matches(aMnuMode);
                    if (matches.Count > 0)
                    {
                        string aKey;
                        string aValue;
                        foreach (Match match in matches)
                        {
                            aKey = match.Groups[1].Value;
                            aValue = match.Groups[2].Value;
                            rDict.SetValue(aKey, aValue);
                        }
                    }
                }                
            }

            return rDict;
        }

        /// <summary>
        /// 解析目前 WebPage 中的 MnuMode，並由 MenuID 找出符合的資料，
        /// 並傳回 Dictionary 陣列。
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetMnuModeByDictData()
        {
            HttpContext aHttpContext = WebPage.CheckWebPage();
            // MenuID is read from the current request's query string, form, cookies or server
            // variables, as the request already decoded it.
            string aMenuID = aHttpContext.Request["MenuID"];
            return GetMnuModeByDictData(aMenuID);
        }

        /// <summary>
        /// 依 MnuMode 的 Key 值，傳回相對的 Value 資料
        /// </summary>
        /// <param name="pMenuID"></param>
        /// <param name="pMnuModeKey"></param>
        /// <returns></returns>
        public static string GetMnuModeValue(string pMenuID, string pMnuModeKey)
        {
            // A fresh query and parse run on every call, so each lookup of one key re-reads the
            // whole menu row.
            Dictionary<string, string> aMnuMode = GetMnuModeByDictData(pMenuID);
            string rValue = aMnuMode.GetValue(pMnuModeKey, true);
            return rValue;
        }

        /// <summary>
        /// 並由網頁中的 MenuID 找出符合的資料，
        /// 並可依 Key 值，傳回相對應的 Value 值。
        /// </summary>
        /// <param name="pMnuModeKey"></param>
        /// <returns></returns>
        public static string GetMnuModeValue(string pMnuModeKey)
        {
            HttpContext aHttpContext = WebPage.CheckWebPage();
            string aMenuID = aHttpContext.Request["MenuID"];
            return GetMnuModeValue(aMenuID, pMnuModeKey);
        }

        #region sysMenuBase
        private class sysMenuBase
        {
            static string SelectSQL(string pSELECT, string pWHERE, string pORDER)
            {
                // The @PK_MnuNo IS NULL branch lets one statement serve both a single-key lookup
                // and an all-rows read in PK_MnuNo order.
                string gSql = @"
SELECT TOP 100 PERCENT *
  FROM sysMenuBase A
 WHERE 1 = 1
   AND (A.PK_MnuNo = @PK_MnuNo OR @PK_MnuNo IS NULL)
 ORDER BY A.PK_MnuNo
";
                return DataBaseExt.SelectExtension(gSql, pSELECT, pWHERE, pORDER);
            }

            static DataTable SelectData(string pSELECT, string pWHERE, string pORDER,
                object pPK_MnuNo)
            {
                SqlCommand gCmd = new SqlCommand();
                gCmd.CommandText = SelectSQL(pSELECT, pWHERE, pORDER);

                DataBaseExt.SetParameter(gCmd, @"PK_MnuNo", pPK_MnuNo);

                DataTable dt = MyDBTools.DBSQLTool.GetDBTable(ref gCmd);
                dt.TableName = "sysMenuBase";
                return dt;
            }

            public static DataTable SelectData(string pPK_MnuNo)
            {
                return SelectData(null, null, null, pPK_MnuNo);
            }
        }
        #endregion //sysMenuBase
    }
}
