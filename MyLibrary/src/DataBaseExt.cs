/*
 * Fills SqlCommand parameters by scanning the command text for @names and looking each one up in a
 * DataRow or dictionary. It also rewrites SQL text: it wraps a query as a derived table, replaces
 * SET and WHERE clauses, and adds paging. It issues serial numbers, loads objects into a global
 * temp table, and renders a command as a runnable script. The public parameter helpers pass '@'
 * and a keep-source-data flag to the private SetParametersBase overloads, which call back into the
 * single-value setters. Queries run through DBSQLTool, except in GetTempTable, which opens its own
 * connection.
 */
using MyDBTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;


namespace MyLibrary
{
    /// <summary>
    /// SQL 指令 擴充方法
    /// </summary>
    public static class DataBaseExt
    {
        #region -- ※ private static void SetParameter(SqlCommand pCmd, string pFieldName, object pValue, char pPreFix, bool pIsSetSrcData, object pDefaultValue);

        /// <summary>
        /// Adds one parameter named prefix plus field name, replacing any parameter of that name
        /// already on the command. Null always becomes the default (DBNull when none is given).
        /// When pIsSetSrcData is false, any value whose ToString is empty also becomes the default,
        /// so "" is sent as DBNull. When it is true, "" is sent as an empty string. DBNull itself
        /// has empty text, so it ends up as DBNull either way.
        /// </summary>
        private static void SetParameter(SqlCommand pCmd, string pFieldName, object pValue, char pPreFix, bool pIsSetSrcData, object pDefaultValue)
        {
            // A null default is turned into DBNull so that AddWithValue never receives null and a
            // missing value reaches the server as SQL NULL.
            pDefaultValue = pDefaultValue ?? DBNull.Value;
            //判斷是否有存在 有的話 移除
            if (pCmd.Parameters.Contains(pPreFix + pFieldName))
            {
                // Removing first means repeated calls with the same name overwrite rather than
                // duplicate. After the removal, both branches add the parameter exactly as the
                // not-found path does. AddWithValue infers the SqlDbType from the value's CLR
                // type.
                pCmd.Parameters.RemoveAt(pPreFix + pFieldName);

                if (pIsSetSrcData)
                {
                    pCmd.Parameters.AddWithValue(pPreFix + pFieldName, pValue != null ? pValue : pDefaultValue);
                }
                else
                {
                    pCmd.Parameters.AddWithValue(pPreFix + pFieldName, pValue != null ? (!string.IsNullOrEmpty(pValue.ToString()) ? pValue : pDefaultValue) : pDefaultValue);
                }
            }
            else
            {
                if (pIsSetSrcData)
                {
                    pCmd.Parameters.AddWithValue(pPreFix + pFieldName, pValue != null ? pValue : pDefaultValue);
                }
                else
                {
                    pCmd.Parameters.AddWithValue(pPreFix + pFieldName, pValue != null ? (!string.IsNullOrEmpty(pValue.ToString()) ? pValue : pDefaultValue) : pDefaultValue);
                }
            }
        }

        #endregion


        #region -- ＠ SetParameter(SqlCommand pCmd, string pFieldName, object pValue) --

        /// <summary>
        /// 設定 SQL 參數
        /// 判斷是否有資訊 如有則設定進去（此處進入後的值將會進行去除前後空白）
        /// </summary>
        public static void SetParameter(SqlCommand pCmd, string pFieldName, object pValue)
        {
            // Non-source-data mode with the '@' prefix. For example, SetParameter(cmd, "Name", "")
            // adds @Name as DBNull, while 0 is kept because its text "0" is not empty.
            SetParameter(pCmd, pFieldName, pValue, '@', false, null);
        }

        #endregion

        #region -- ＠ SetParameterBySrcData(SqlCommand pCmd, string pFieldName, object pValue) --

        /// <summary>
        /// 設定 SQL 參數
        /// 判斷是否有資訊 如有則設定進去（此處進入後的值不會自動去除前後空白）
        /// </summary>
        public static void SetParameterBySrcData(SqlCommand pCmd, string pFieldName, object pValue)
        {
            // Source-data mode: only null becomes DBNull, and an empty or blank string is sent
            // unchanged.
            SetParameter(pCmd, pFieldName, pValue, '@', true, null);
        }

        #endregion


        #region -- ※ SetParametersBase(SqlCommand pCmd, DataRow pDr, string[] pMoneyField, char pPreFix, bool pIsSrcData) --

        private static void SetParametersBase(SqlCommand pCmd, DataRow pDr, string[] pMoneyField, char pPreFix, bool pIsSrcData)
        {
            // The command check comes before anything else; a null command throws
            // ArgumentException rather than ArgumentNullException.
            if (pCmd == null)
            {
                throw new ArgumentException("SetParametersBase() 沒有傳入 SqlCommand pCmd，無法繼續作業！");
            }

            //取得命令字串參數名稱
            pCmd.Parameters.Clear();
            // Group 1 is the full name including the prefix and group 2 is the bare name. For
            // "WHERE ID = @ID AND Amt = @Amt", the bare names are ID and Amt. Any @word is
            // matched, including one inside a literal or comment, but it is bound only when a
            // column has that name.
            Regex regexParameter = new Regex("(" + pPreFix + @"(\w+)) *,?");
            MatchCollection matchCollection = regexParameter.Matches(pCmd.CommandText);

            // The row is required only when the text contains at least one name, so a
            // parameterless command works with a null row after its parameters are cleared.
            if (matchCollection.Count > 0)
            {
                if (pDr == null)
                {
                    throw new ArgumentException("SetParametersBase() 沒有傳入 DataRow pDr，無法繼續作業！");
                }

                string tempSqlParameterName = string.Empty;
                string tempDataRowColumnName = string.Empty;
                // Re-running Matches gives the same collection as above. A name that appears twice
                // is bound twice, and the second call replaces the first through SetParameter's
                // removal.
                foreach (Match match in regexParameter.Matches(pCmd.CommandText))
                {
                    tempSqlParameterName = match.Groups[1].Value.Trim();
                    tempDataRowColumnName = match.Groups[2].Value.Trim();

                    //判斷是否有存在
                    if (pDr.Table.Columns.Contains(tempDataRowColumnName))
                    {
                        if (pMoneyField != null && pMoneyField.Contains(tempDataRowColumnName))
                        {
                            // A DBNull cell has empty text, so it falls to the SqlMoney.Null
                            // branch.
                            if (pDr[tempDataRowColumnName] != null && !string.IsNullOrEmpty(pDr[tempDataRowColumnName].ToString()))
                            {
                                decimal decMoney = 0;
                                // TryParse uses the current culture and allows thousands
                                // separators, so "1,234.50" becomes 1234.50. Unparseable text such
                                // as "abc" leaves decMoney at 0 and sends 0 rather than NULL.
                                decimal.TryParse(pDr[tempDataRowColumnName].ToString(), out decMoney);
                                if (pIsSrcData)
                                {
                                    SetParameterBySrcData(pCmd, tempDataRowColumnName, decMoney);
                                }
                                else
                                {
                                    SetParameter(pCmd, tempDataRowColumnName, decMoney);
                                }
                            }
                            else
                            {
                                if (pIsSrcData)
                                {
                                    // SqlMoney.Null is not null and its text is not empty, so both
                                    // setters keep it. The parameter then gets a Money type
                                    // instead of an untyped DBNull.
                                    SetParameterBySrcData(pCmd, tempDataRowColumnName, System.Data.SqlTypes.SqlMoney.Null);
                                }
                                else
                                {
                                    SetParameter(pCmd, tempDataRowColumnName, System.Data.SqlTypes.SqlMoney.Null);
                                }
                            }
                        }
                        else
                        {
                            if (pIsSrcData)
                            {
                                // Non-money columns are passed as stored in the row, and a DBNull
                                // cell stays DBNull in both modes.
                                SetParameterBySrcData(pCmd, tempDataRowColumnName, pDr[tempDataRowColumnName]);
                            }
                            else
                            {
                                SetParameter(pCmd, tempDataRowColumnName, pDr[tempDataRowColumnName]);
                            }
                        }
                    }
                }
            }
        }

        #endregion


        #region -- ＠ SetParameters(SqlCommand pCmd, DataRow pDr) --

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParameters(SqlCommand pCmd, DataRow pDr, string[] pMoneyField)
        {
            // Empty-text values become DBNull, and the listed fields are treated as money.
            SetParametersBase(pCmd, pDr, pMoneyField, '@', false);
        }

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParameters(SqlCommand pCmd, DataRow pDr)
        {
            // Same as above with no money fields, so every value is bound as it is in the row.
            SetParametersBase(pCmd, pDr, null, '@', false);
        }

        #endregion

        #region -- ＠ SetParametersBySrcData(SqlCommand pCmd, DataRow pDr) --

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParametersBySrcData(SqlCommand pCmd, DataRow pDr, string[] pMoneyField)
        {
            // Keeps empty strings from the row as they are, and the listed fields are treated as
            // money.
            SetParametersBase(pCmd, pDr, pMoneyField, '@', true);
        }

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParametersBySrcData(SqlCommand pCmd, DataRow pDr)
        {
            // Keeps empty strings, with no money fields.
            SetParametersBase(pCmd, pDr, null, '@', true);
        }

        #endregion


        #region -- ※ SetParametersBase(SqlCommand pCmd, Dictionary<string, object> pDty, string[] pMoneyField, char pPreFix, bool pIsSrcData) --

        /// <summary>
        /// Dictionary counterpart of the DataRow overload, with the same clearing, regex and money
        /// handling. Keys.Contains ends in the dictionary's own key comparer, so a default
        /// Dictionary matches names case-sensitively.
        /// </summary>
        private static void SetParametersBase(SqlCommand pCmd, Dictionary<string, object> pDty, string[] pMoneyField, char pPreFix, bool pIsSrcData)
        {
            if (pCmd == null)
            {
                throw new ArgumentException("SetParametersBase() 沒有傳入 SqlCommand pCmd，無法繼續作業！");
            }

            //取得命令字串參數名稱
            pCmd.Parameters.Clear();
            Regex regexParameter = new Regex("(" + pPreFix + @"(\w+)) *,?");
            MatchCollection matchCollection = regexParameter.Matches(pCmd.CommandText);

            if (matchCollection.Count > 0)
            {
                // As with the row, the dictionary is required only when the command text contains
                // a parameter name.
                if (pDty == null)
                {
                    throw new ArgumentException("SetParametersBase() 沒有傳入 Dictionary<string, object> pDty，無法繼續作業！");
                }

                string tempSqlParameterName = string.Empty;
                string tempDicKeyName = string.Empty;
                foreach (Match match in matchCollection)
                {
                    tempSqlParameterName = match.Groups[1].Value.Trim();
                    tempDicKeyName = match.Groups[2].Value.Trim();

                    //判斷是否有存在
                    if (pDty.Keys.Contains(tempDicKeyName))
                    {
                        if (pMoneyField != null && pMoneyField.Contains(tempDicKeyName))
                        {
                            // A null entry or one with empty text is bound as SqlMoney.Null;
                            // otherwise the text is parsed as in the row overload, with 0 on
                            // failure.
                            if (pDty[tempDicKeyName] != null && !string.IsNullOrEmpty(pDty[tempDicKeyName].ToString()))
                            {
                                decimal decMoney = 0;
                                decimal.TryParse(pDty[tempDicKeyName].ToString(), out decMoney);
                                if (pIsSrcData)
                                {
                                    SetParameterBySrcData(pCmd, tempDicKeyName, decMoney);
                                }
                                else
                                {
                                    SetParameter(pCmd, tempDicKeyName, decMoney);
                                }
                            }
                            else
                            {
                                if (pIsSrcData)
                                {
                                    SetParameterBySrcData(pCmd, tempDicKeyName, System.Data.SqlTypes.SqlMoney.Null);
                                }
                                else
                                {
                                    SetParameter(pCmd, tempDicKeyName, System.Data.SqlTypes.SqlMoney.Null);
                                }
                            }
                        }
                        else
                        {
                            if (pIsSrcData)
                            {
                                // Non-money entries go through unchanged, so a null entry becomes
                                // DBNull in both modes.
                                SetParameterBySrcData(pCmd, tempDicKeyName, pDty[tempDicKeyName]);
                            }
                            else
                            {
                                SetParameter(pCmd, tempDicKeyName, pDty[tempDicKeyName]);
                            }
                        }
                    }
                }
            }
        }

        #endregion


        #region -- ＠ SetParameters(SqlCommand pCmd, Dictionary<string, object> pDty) --

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParameters(SqlCommand pCmd, Dictionary<string, object> pDty, string[] pMoneyField)
        {
            // Empty-text values become DBNull, and the listed keys are treated as money.
            SetParametersBase(pCmd, pDty, pMoneyField, '@', false);
        }

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParameters(SqlCommand pCmd, Dictionary<string, object> pDty)
        {
            // Dictionary values are bound with empty text turned into DBNull, and there are no
            // money keys.
            SetParametersBase(pCmd, pDty, null, '@', false);
        }

        #endregion


        #region -- ＠ SetParametersBySrcData(SqlCommand pCmd, Dictionary<string, object> pDty) --

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParametersBySrcData(SqlCommand pCmd, Dictionary<string, object> pDty, string[] pMoneyField)
        {
            // Keeps empty strings, and the listed keys are treated as money.
            SetParametersBase(pCmd, pDty, pMoneyField, '@', true);
        }

        /// <summary>
        /// 設定 SQL 參數
        /// </summary>
        public static void SetParametersBySrcData(SqlCommand pCmd, Dictionary<string, object> pDty)
        {
            // Keeps empty strings, with no money keys.
            SetParametersBase(pCmd, pDty, null, '@', true);
        }

        #endregion



        #region -- ＠ GetNewNumber(string pTableName, string pFieldName, string pPreFix, int pLength) --

        /// <summary>
        /// 取得根據規範的號碼 結果為 字串
        /// </summary>
        /// <param name="pTableName">資料表名稱</param>
        /// <param name="pFieldName">欄位名</param>
        /// <param name="pPreFix">前置字</param>
        /// <param name="pLength">前置字後要有幾碼號碼</param>
        /// <param name="pStartNumber">起始號碼 預設值 1</param>
        /// <returns></returns>
        public static string GetNewNumber(string pTableName, string pFieldName, string pPreFix, int pLength, int pStartNumber)
        {
            // Takes rows whose field starts with the prefix and is exactly prefix length plus
            // pLength long, finds the MAX of the number part, adds 1 and left-pads the result with
            // zeros to pLength. For prefix "PO", length 4 and existing "PO0007" and "PO0012", the
            // result is "PO0013". The inner aggregate has no GROUP BY, so it always returns one
            // row, and with no matching rows ISNULL falls back to the start number, giving
            // "PO0001". The RIGHT padding keeps only pLength digits, so 9999 + 1 becomes "0000".
            // The table and field names are placed into the text, while the prefix, length and
            // start number are parameters.
            string cmdSql = @"
SELECT
    [前置字] + RIGHT(REPLICATE('0', @length) + CAST(ISNULL(CAST([目前流水號] AS INT)+1, @startNumber) AS VARCHAR), @length) AS [新號碼]
    , TableName, FieldName, [前置字], [目前流水號], [前置字長度], [流水號長度]
    , ISNULL(CAST([目前流水號] AS INT)+1, @startNumber) AS [新流水號]
    , RIGHT(REPLICATE('0', @length) + CAST(ISNULL(CAST([目前流水號] AS INT)+1, @startNumber) AS VARCHAR), @length) AS [新流水號(固定長度)]
  FROM
(
    SELECT
        '" + pTableName + @"' AS TableName
        , '" + pFieldName + @"' AS FieldName
        , @preFix AS [前置字]
        , MAX(SUBSTRING(" + pFieldName + @", LEN(@preFix)+1, @length)) AS [目前流水號]
        , LEN(@preFix) AS [前置字長度]
        , @length AS [流水號長度]
      FROM " + pTableName + @" A
     WHERE 1 = 1
       AND SUBSTRING(A." + pFieldName + @", 1, LEN(@preFix)) = @preFix
       AND LEN(A." + pFieldName + @") = LEN(@preFix) + @length
) TB
";
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.CommandText = cmdSql;
            cmdLocal.Parameters.Clear();
            // A null prefix is sent as an empty string. Then SUBSTRING(..., 1, 0) equals the
            // prefix for every row, so all values exactly pLength long are counted.
            cmdLocal.Parameters.AddWithValue("@preFix", (string.IsNullOrEmpty(pPreFix) ? string.Empty : pPreFix));
            cmdLocal.Parameters.AddWithValue("@length", pLength);
            cmdLocal.Parameters.AddWithValue("@startNumber", pStartNumber);
            // The padded full number is the first column of the outer select. The other columns
            // repeat the inputs and intermediate values.
            return DBSQLTool.GetDBVal(ref cmdLocal).ToString();
        }

        /// <summary>
        /// 取得根據規範的號碼 結果為 字串
        /// </summary>
        /// <param name="pTableName">資料表名稱</param>
        /// <param name="pFieldName">欄位名</param>
        /// <param name="pPreFix">前置字</param>
        /// <param name="pLength">前置字後要有幾碼號碼</param>
        /// <returns></returns>
        public static string GetNewNumber(string pTableName, string pFieldName, string pPreFix, int pLength)
        {
            // Starts numbering at 1 when the table holds no matching value yet.
            return GetNewNumber(pTableName, pFieldName, pPreFix, pLength, 1);
        }

        #endregion


        #region -- ＠ SelectExtension(string pSql, string pSELECT, string pWHERE, string pORDER) --

        /// <summary>
        /// 擴充 SELECT SQL 指令 產生最完整的 SELECT SQL 指令
        /// </summary>
        /// <param name="pSql">SELECT SQL 指令</param>
        /// <param name="pSELECT">查詢欄位</param>
        /// <param name="pWHERE">WHERE 條件</param>
        /// <param name="pORDER">ORDER BY 條件</param>
        /// <returns></returns>
        public static string SelectExtension(string pSql, string pSELECT, string pWHERE, string pORDER)
        {
            // When the select list, filter and order are all empty, pSql is returned untouched.
            // Otherwise pSql becomes derived table A, the select list defaults to "*" and the
            // order defaults to "1", which is the first column by position. pWHERE follows "WHERE
            // 1 = 1", so it must begin with AND or OR. pSql must be valid as a derived table.
            string strReturn = string.Empty;
            if (!string.IsNullOrEmpty(pSELECT) ||
                !string.IsNullOrEmpty(pWHERE) ||
                !string.IsNullOrEmpty(pORDER))
            {
                pSELECT = !string.IsNullOrEmpty(pSELECT) ? pSELECT : "*";
                string pSELECT_DISTINCT = null;
                string pSELECT_WithoutDISTINCT = pSELECT;
                // A leading DISTINCT, matched without regard to case, is split off so that it can
                // precede TOP. "distinct Name, Age" yields "SELECT distinct TOP 100 PERCENT Name,
                // Age", while "Name" yields "SELECT TOP 100 PERCENT Name". Group 2 can match an
                // empty string, so the pattern succeeds on any input.
                Regex regexSELECT = new Regex(@" *(distinct )?(.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
                Match matchSELECT = regexSELECT.Match(pSELECT);
                if (matchSELECT.Success)
                {
                    pSELECT_DISTINCT = matchSELECT.Groups[1].Value;
                    pSELECT_WithoutDISTINCT = matchSELECT.Groups[2].Value;
                }
                else
                {
                    pSELECT_DISTINCT = string.Empty;
                    pSELECT_WithoutDISTINCT = pSELECT;
                }
                pWHERE = !string.IsNullOrEmpty(pWHERE) ? pWHERE : string.Empty;
                pORDER = !string.IsNullOrEmpty(pORDER) ? pORDER : "1";

                strReturn = @"
SELECT " + pSELECT_DISTINCT + @"TOP 100 PERCENT
    " + pSELECT_WithoutDISTINCT + @"
  FROM
(
    --#region ↓↓ 原始 SQL ↓↓ ------------------------------------------------------------------------------------------------
    " + pSql + @"
    --#endregion ↑↑ ---------------------------------------------------------------------------------------------------------
) A
 WHERE 1 = 1
   " + pWHERE + @"
 ORDER BY " + pORDER + @"
";
            }
            else
            {
                strReturn = pSql;
            }
            return strReturn;
        }

        #endregion

        #region -- ＠ DeleteSqlExtension(string pSql, string pWHERE) --

        /// <summary>
        /// 擴充 DELETE SQL 指令 產生最完整的 DELETE SQL 指令
        /// </summary>
        /// <param name="pSql">DELETE SQL 指令</param>
        /// <param name="pWHERE">WHERE 條件</param>
        /// <returns></returns>
        public static string DeleteSqlExtension(string pSql, string pWHERE)
        {
            // With a filter given, everything from the first whole-word WHERE onward is cut off
            // and replaced by "WHERE 1 = 1" plus the filter. "DELETE FROM T WHERE X = 1" with "AND
            // Y = 2" becomes "DELETE FROM T WHERE 1 = 1 AND Y = 2" across two lines. The first
            // WHERE is used even if it sits inside a subquery. Without a WHERE, a newline is
            // appended before the new clause. An empty filter returns pSql unchanged.
            string strReturn = string.Empty;
            if (!string.IsNullOrEmpty(pWHERE))
            {
                int iIndex = IndexOfKeyword(pSql, "WHERE");
                pSql = iIndex >= 0 ? pSql.Remove(iIndex) : pSql + Environment.NewLine;
                pSql = pSql + @"WHERE 1 = 1" + Environment.NewLine +
                              "   " + pWHERE;
            }
            strReturn = pSql;
            return strReturn;
        }

        #endregion

        /// <summary>
        /// 關鍵字（整個字）在 SQL 指令中的位置，找不到時為 -1
        /// </summary>
        private static int IndexOfKeyword(string pSql, string pKeyword)
        {
            // The \b boundaries require the keyword to stand as a whole word, ignoring case, so
            // "SET" is not found in "OFFSET" or "SETTING". It can still match inside a literal or
            // a bracketed name. The keyword is inserted into the pattern unescaped, which works
            // for the plain words passed here.
            Match match = Regex.Match(pSql, @"\b" + pKeyword + @"\b", RegexOptions.IgnoreCase);
            return match.Success ? match.Index : -1;
        }

        #region -- ＠ UpdateSqlExtension(string pSql, string pSET, string pWHERE) --

        /// <summary>
        /// 擴充 UPDATE SQL 指令 產生最完整的 UPDATE SQL 指令
        /// </summary>
        /// <param name="pSql">UPDATE SQL 指令</param>
        /// <param name="pSET">SET 條件</param>
        /// <param name="pWHERE">WHERE 條件</param>
        /// <returns></returns>
        public static string UpdateSqlExtension(string pSql, string pSET, string pWHERE)
        {
            // The SET step replaces the text from SET up to FROM, or WHERE if there is no FROM, or
            // the end of the string, with "SET " plus pSET. "UPDATE T SET A = 1 WHERE B = 2" with
            // pSET "A = @A" becomes "UPDATE T SET A = @A" followed by "WHERE B = 2" on the next
            // line. If pSql has no whole-word SET, iIndex is -1 and Remove throws
            // ArgumentOutOfRangeException.
            string strReturn = string.Empty;
            if (!string.IsNullOrEmpty(pSET))
            {
                int iIndex = IndexOfKeyword(pSql, "SET");
                int iIndex2 = IndexOfKeyword(pSql, "FROM");
                iIndex2 = iIndex2 >= 0 ? iIndex2 : IndexOfKeyword(pSql, "WHERE");
                iIndex2 = iIndex2 >= 0 ? iIndex2 : pSql.Length;
                pSql = pSql.Remove(iIndex, iIndex2 - iIndex);
                pSql = pSql.Insert(iIndex, "SET " + pSET + Environment.NewLine + "  ");
            }
            // This step runs on the text already rewritten by the SET step and replaces the WHERE
            // clause exactly as DeleteSqlExtension does.
            if (!string.IsNullOrEmpty(pWHERE))
            {
                int iIndex = IndexOfKeyword(pSql, "WHERE");
                pSql = iIndex >= 0 ? pSql.Remove(iIndex) : pSql + Environment.NewLine;
                pSql = pSql + @"WHERE 1 = 1" + Environment.NewLine +
                              "   " + pWHERE;
            }
            strReturn = pSql;
            return strReturn;
        }

        #endregion

        #region -- ＠ SelectQueryData(object pSql, params SqlParameter[] pSqlParameter) --

        /// <summary>
        /// 使用 SELECT 語法叫出資料 
        /// </summary>
        /// <param name="pSql">SQL 指令</param>
        /// <param name="pSqlParameter">參數</param>
        /// <returns></returns>
        public static DataTable SelectQueryData(object pSql, params SqlParameter[] pSqlParameter)
        {
            // A null pSql yields an empty command text. The given SqlParameter objects are added
            // as the same instances, and ADO.NET refuses an instance that already belongs to
            // another command's collection.
            SqlCommand tempCmd = new SqlCommand();
            tempCmd.CommandText = (pSql != null ? pSql.ToString() : string.Empty);
            foreach (SqlParameter item in pSqlParameter)
            {
                tempCmd.Parameters.Add(item);
            }
            return MyDBTools.DBSQLTool.GetDBTable(ref tempCmd);
        }

        #endregion


        #region -- ＠ GetCreateTableFieldSql(Type pType, string pName) --

        /// <summary>
        /// 用於「 CreateTable 方式 」轉換為 SQL 語法
        /// </summary>
        /// <param name="pType">資料型態</param>
        /// <param name="pName">欄位名稱</param>
        /// <returns></returns>
        public static string GetCreateTableFieldSql(Type pType, string pName)
        {
            // Maps a CLR type to a column definition. int and Int16 become INT NOT NULL, and their
            // nullable forms become INT NULL. DateTime and DateTime? become DATETIME NOT NULL and
            // DATETIME NULL. Every other type, including string, long, decimal and bool, becomes
            // NVARCHAR(1000) NULL. For example, (typeof(int?), "Qty") gives "Qty INT NULL". pName
            // is used as given, without brackets.
            string strReturnSqlFieldStrunct = string.Empty;

            if (pType == typeof(int) ||
                pType == typeof(Int16))
            {
                strReturnSqlFieldStrunct = string.Empty + pName + " INT NOT NULL";
            }
            else if (pType == typeof(int?) ||
                     pType == typeof(Int16?))
            {
                strReturnSqlFieldStrunct = string.Empty + pName + " INT NULL";
            }
            else if (pType == typeof(DateTime))
            {
                strReturnSqlFieldStrunct = string.Empty + pName + " DATETIME NOT NULL";
            }
            else if (pType == typeof(DateTime?))
            {
                strReturnSqlFieldStrunct = string.Empty + pName + " DATETIME NULL";
            }
            else
            {
                strReturnSqlFieldStrunct = string.Empty + pName + " NVARCHAR(1000) NULL";
            }

            return strReturnSqlFieldStrunct;
        }

        #endregion

        #region -- ＠ GetTempTable(List<object> pDataSource) --

        /// <summary>
        /// 將 匿名物件 中各欄位的名稱以及欄位型態轉成資料表型態，同時將此資料轉成 Insert 語法 在同個資料庫連線中建置一個 暫存資料表
        /// </summary>
        /// <param name="pDataSource">匿名物件</param>
        /// <param name="pPrefixTableName">指定 TempTable 開頭前墜字串</param>
        /// <returns>回傳 暫存資料表 名稱</returns>
        public static string GetTempTable(List<object> pDataSource, string pPrefixTableName)
        {
            string strMemory = string.Empty;
            // The name is "##", then the prefix or "TEMP", then "_" and the 32-hex-digit GUID, all
            // in upper case. The "##" makes this a global temporary table that other sessions can
            // query by the returned name.
            string strTableName = ("##" + (!string.IsNullOrEmpty(pPrefixTableName) ? pPrefixTableName : "TEMP") + @"_" + Guid.NewGuid().ToString("N")).ToUpper();

            // An empty list is rejected with the same ArgumentNullException as null. This check
            // runs after the name is built but before any SQL is generated.
            if (pDataSource == null || pDataSource.Count == 0)
            {
                throw new ArgumentNullException("pDataSource");
            }

            string pSqlInsertStr = string.Empty;
            string iTempStr_FieldName = string.Empty;
            string iTempStr_FieldValue = string.Empty;
            // Each item's public properties are read through reflection. The column list is
            // rebuilt for every item, so CREATE TABLE uses the last item's properties. The INSERTs
            // carry no column list, so values map to columns in the order GetProperties returns
            // them, and all items need the same shape.
            for (int iIndex = 0; iIndex < pDataSource.Count; iIndex++)
            {
                iTempStr_FieldName = string.Empty;
                iTempStr_FieldValue = string.Empty;
                foreach (PropertyInfo iTempPropertyInfo in pDataSource[iIndex].GetType().GetProperties())
                {
                    object iTempValueObject = iTempPropertyInfo.GetValue(pDataSource[iIndex], null).GetDataByType(iTempPropertyInfo.PropertyType);

                    if (iTempPropertyInfo.PropertyType == typeof(DateTime) || iTempPropertyInfo.PropertyType == typeof(DateTime?))
                    {
                        // A DateTime is written as "yyyy/MM/dd HH:mm:ss". In a custom format, "/"
                        // is the current culture's date separator. A default DateTime (year 1)
                        // becomes an empty string, which SQL Server converts to 1900-01-01 when
                        // inserting into a DATETIME column. A null value stays null.
                        iTempValueObject = (iTempValueObject == null ? iTempValueObject : (((DateTime)iTempValueObject != new DateTime() ? ((DateTime)iTempValueObject).ToString("yyyy/MM/dd HH:mm:ss") : string.Empty)));
                    }

                    iTempStr_FieldName += (string.IsNullOrEmpty(iTempStr_FieldName) ? string.Empty : "," + Environment.NewLine) + "    " + GetCreateTableFieldSql(iTempPropertyInfo.PropertyType, iTempPropertyInfo.Name);
                    // Every non-null value is written as a quoted string with each single quote
                    // doubled, so O'Neil becomes 'O''Neil' and 12 becomes '12'. SQL Server
                    // converts the string to the column type on insert. A null value is written as
                    // NULL.
                    iTempStr_FieldValue += (string.IsNullOrEmpty(iTempStr_FieldValue) ? string.Empty : ", ") + (iTempValueObject != null ? "'" + iTempValueObject.ToString().Replace("'", "''") + "'" : "NULL");
                }

                // One INSERT statement per item, separated by newlines.
                pSqlInsertStr = pSqlInsertStr + (string.IsNullOrEmpty(pSqlInsertStr) ? string.Empty : Environment.NewLine) + "INSERT INTO " + strTableName + " VALUES(" + iTempStr_FieldValue + ")";

                strMemory = @"
CREATE TABLE " + strTableName + @" (
" + iTempStr_FieldName + @"
)
";
            }

            // A single batch: CREATE TABLE followed by all the INSERTs.
            strMemory += pSqlInsertStr;

            // The connection is opened inside the scope and so enlists in it. The batch commits
            // only when Complete is reached; an exception leaves the scope without Complete, which
            // rolls it back. The connection string comes from application config, not from any
            // caller's connection, and the text is handed to DBBaseTool.WriteToFile before it
            // runs.
            using (TransactionScope ts = new TransactionScope())
            {
                string strConn = ConfigExt.GetAppConfig(EnumExt.ConfigEnum.SqlDbConnStr);
                SqlConnection iConn = new SqlConnection(strConn);
                SqlCommand cmdDoWork = new SqlCommand();
                try
                {
                    iConn.Open();
                    cmdDoWork.CommandText = strMemory;
                    cmdDoWork.Connection = iConn;
                    DBBaseTool.WriteToFile(cmdDoWork.CommandText);
                    cmdDoWork.ExecuteNonQuery();
                    ts.Complete();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The connection is closed and disposed whether the batch succeeds or fails.
                    iConn.Close();
                    iConn.Dispose();
                }
            }

            // Callers use the returned name in later queries; because the table is global, it is
            // reachable from other connections.
            return strTableName;
        }

        /// <summary>
        /// 將 匿名物件 中各欄位的名稱以及欄位型態轉成資料表型態，同時將此資料轉成 Insert 語法 在同個資料庫連線中建置一個 暫存資料表
        /// </summary>
        /// <param name="pDataSource">匿名物件</param>
        /// <returns>回傳 暫存資料表 名稱</returns>
        public static string GetTempTable(List<object> pDataSource)
        {
            return GetTempTable(pDataSource, null);
        }

        /// <summary>
        /// 將 匿名物件 中各欄位的名稱以及欄位型態轉成資料表型態，同時將此資料轉成 Insert 語法 在同個資料庫連線中建置一個 暫存資料表
        /// </summary>
        /// <param name="pDataSource">匿名物件</param>
        /// <param name="pPrefixTableName">指定 TempTable 開頭前墜字串</param>
        /// <returns>回傳 暫存資料表 名稱</returns>
        public static string GetTempTable(object pDataSource, string pPrefixTableName)
        {
            // Wraps one object as a one-item list. A null object yields a list holding null, which
            // passes the count check and then fails at GetType.
            return GetTempTable(new List<object>() { pDataSource }, pPrefixTableName);
        }

        /// <summary>
        /// 將 匿名物件 中各欄位的名稱以及欄位型態轉成資料表型態，同時將此資料轉成 Insert 語法 在同個資料庫連線中建置一個 暫存資料表
        /// </summary>
        /// <param name="pDataSource">匿名物件</param>
        /// <returns>回傳 暫存資料表 名稱</returns>
        public static string GetTempTable(object pDataSource)
        {
            return GetTempTable(pDataSource, null);
        }

        #endregion


        #region -- ＠ GetSqlServerVersion() --

        /// <summary>
        /// 取得 SQL Serve 版本
        /// </summary>
        public static int GetSqlServerVersion()
        {
            // SERVERPROPERTY returns a dotted version such as "15.0.2000.5". The text before the
            // first dot, "15", goes through GetInt. A null result is replaced with "0" first,
            // giving 0.
            int iSqlServerVersion = 0;
            object iTempVersion = null;
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.CommandText = @"SELECT SERVERPROPERTY('productversion')";
            iTempVersion = DBSQLTool.GetDBVal(ref cmdLocal) ?? "0";
            string strTempVersion = iTempVersion.ToString();
            int iDotIndex = strTempVersion.IndexOf(".");
            iSqlServerVersion = (iDotIndex >= 0 ? strTempVersion.Substring(0, iDotIndex) : strTempVersion).GetInt();
            return iSqlServerVersion;
        }

        #endregion




        #region -- ＠ GetPageDataByTempTable(ref SqlCommand pCmd, string pORDER, int pPageIndex, int pPageSize) --

        /// <summary>
        /// 與 「GetPageDataByRowNumber」一樣
        /// 但必須 此 SqlCommand pCmd 的 IDbConnection Conn 與 DbTransaction Trans ， 都必須是與 DataAccess 裡相同 ，否則將找不到資料！
        /// </summary>
        /// <param name="pCmd">SqlCommand 範圍要範圍內全部需要的 指令</param>
        /// <param name="pORDER">排序方式不需要 ORDER BY</param>
        /// <param name="pPageIndex">第幾頁</param>
        /// <param name="pPageSize">頁數大小</param>
        public static DataTable GetPageDataByTempTable(ref SqlCommand pCmd, string pORDER, int pPageIndex, int pPageSize)
        {
            // Wraps the caller's query: rows are numbered with IDENTITY into #TB in pORDER order
            // (the first column when none is given), then one page is selected. PageIndex is
            // zero-based: index 2 with size 10 returns RowNum 21 to 30. @@ROWCOUNT in the second
            // SELECT reports the rows inserted by SELECT INTO, so each row carries the total
            // count. #TB is dropped at the end of the batch.
            pORDER = !string.IsNullOrEmpty(pORDER) ? pORDER : "1";

            string strSqlStruct = @"
SELECT
    -- 資料序號
    IDENTITY(INT, 1, 1) AS RowNum
    , A.*
  INTO #TB
  FROM
(
    --#region ↓↓ 原始 SQL ↓↓ ------------------------------------------------------------------------------------------------
    " + pCmd.CommandText + @"
    --#endregion ↑↑ ---------------------------------------------------------------------------------------------------------
) A
 ORDER BY " + pORDER + @"

SELECT
    -- 資料總筆數
    @@ROWCOUNT AS TOTAL_ROWS
    , *
  FROM #TB
 WHERE RowNum BETWEEN 1 + ( @PageSize * @PageIndex ) AND ( @PageSize * (@PageIndex + 1) )
 ORDER BY RowNum

  DROP TABLE #TB
";

            // CommandText is overwritten on the caller's command through the ref parameter.
            // Calling this twice on the same command wraps the query twice. The original
            // parameters stay bound, and the query must not use @PageIndex or @PageSize itself.
            pCmd.CommandText = strSqlStruct;
            // An index of 0 is kept, not turned into DBNull, because its text "0" is not empty.
            SetParameter(pCmd, "PageIndex", pPageIndex);
            SetParameter(pCmd, "PageSize", pPageSize);

            DataTable tbMemory = DBSQLTool.GetDBTable(ref pCmd);
            return tbMemory;
        }

        #endregion


        #region -- ＠ GetPageDataByRowNumber(ref SqlCommand pCmd, string pORDER, int pPageIndex, int pPageSize) --

        /// <summary>
        /// 與 「PageDataByTempTable」一樣
        /// 但必須 此 SqlCommand pCmd 的 IDbConnection Conn 與 DbTransaction Trans ， 都必須是與 DataAccess 裡相同 ，否則將找不到資料！
        /// </summary>
        /// <param name="pCmd">SqlCommand 範圍要範圍內全部需要的 指令</param>
        /// <param name="pORDER">排序方式不需要 ORDER BY</param>
        /// <param name="pPageIndex">第幾頁</param>
        /// <param name="pPageSize">頁數大小</param>
        public static DataTable GetPageDataByRowNumber(ref SqlCommand pCmd, string pORDER, int pPageIndex, int pPageSize)
        {
            // Same page arithmetic as the temp-table method, but with ROW_NUMBER over pORDER.
            // TOTAL_ROWS comes from a COUNT(*) over a second copy of the original query. Both
            // copies read the same bound parameters.
            pORDER = !string.IsNullOrEmpty(pORDER) ? pORDER : "1";

            // The leading semicolon ends any preceding statement, which WITH requires.
            string strNew_SqlGetPageData = @"
;
WITH NewTable AS
(
    SELECT
        -- 資料總筆數
        (SELECT COUNT(*) FROM
            (
                --#region ↓↓ 原始 SQL ↓↓ ------------------------------------------------------------------------------------------------
                " + pCmd.CommandText + @"
                --#endregion ↑↑ ---------------------------------------------------------------------------------------------------------
            ) A
        ) AS 'TOTAL_ROWS'
        -- 資料序號
        , ROW_NUMBER() OVER (ORDER BY " + pORDER + @") AS 'RowNum'
        , *
      FROM
    (
        --#region ↓↓ 原始 SQL ↓↓ ------------------------------------------------------------------------------------------------
        " + pCmd.CommandText + @"
        --#endregion ↑↑ ---------------------------------------------------------------------------------------------------------
    ) A
)
SELECT *
  FROM NewTable
 WHERE RowNum BETWEEN 1 + ( @PageSize * @PageIndex ) AND ( @PageSize * (@PageIndex + 1) );
";

            pCmd.CommandText = strNew_SqlGetPageData;
            SetParameter(pCmd, "PageIndex", pPageIndex);
            SetParameter(pCmd, "PageSize", pPageSize);

            DataTable tbMemory = DBSQLTool.GetDBTable(ref pCmd);
            return tbMemory;
        }

        #endregion




        #region -- ＠ GetCommandTextSQL(SqlCommand pSqlCommand) --
        /// <summary>
        /// 取得 SqlCommand 的 SQL 語法（根據 CommandType）
        /// </summary>
        /// <param name="pSqlCommand"></param>
        /// <returns></returns>
        public static string GetCommandTextSQL(SqlCommand pSqlCommand)
        {
            // Builds a script: a comment holding the connection string with its password masked, a
            // DECLARE and SET for each parameter, then an EXEC for a stored procedure or the raw
            // text, and finally GO. A null command yields an empty string. With no connection
            // attached, the configured default string is shown after a label.
            StringBuilder sbSQL = new StringBuilder();

            if (pSqlCommand != null)
            {
                string connStr = string.Empty;
                if (pSqlCommand.Connection != null)
                {
                    connStr = MaskConnectionPassword(pSqlCommand.Connection.ConnectionString);
                }
                else
                {
                    connStr = @"（web.config 預設值）" + MaskConnectionPassword(ConfigExt.GetAppConfig(EnumExt.ConfigEnum.SqlDbConnStr));
                }
                sbSQL.AppendLine(@"-- 連線字串：" + connStr);
                sbSQL.AppendLine(GetParametersDeclareSQL(pSqlCommand.Parameters));
                if (pSqlCommand.CommandType == CommandType.StoredProcedure)
                {
                    sbSQL.AppendLine(GetSpExecSql(pSqlCommand));
                }
                else
                {
                    sbSQL.AppendLine(pSqlCommand.CommandText);
                }
                sbSQL.AppendLine("GO");
            }
            return sbSQL.ToString();
        }

        /// <summary>
        /// 遮蔽連線字串中的密碼
        /// </summary>
        /// <param name="pConnStr"></param>
        /// <returns></returns>
        private static string MaskConnectionPassword(string pConnStr)
        {
            // Null or empty input is returned as is. Otherwise the string is parsed, and a
            // non-empty password is replaced with six asterisks. The builder writes its own
            // normalized form, so keywords may be renamed, for example pwd becomes Password. Text
            // the builder cannot parse returns an empty string instead of the original.
            if (string.IsNullOrEmpty(pConnStr))
            {
                return pConnStr;
            }
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(pConnStr);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "******";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion

        #region -- + GetSpExecSql(SqlCommand pSqlCommand) --

        /// <summary>
        /// 為 Command 的 StoredProcedure 參數作語法自動化
        /// </summary>
        /// <param name="pSqlCommand"></param>
        /// <returns></returns>
        public static string GetSpExecSql(SqlCommand pSqlCommand)
        {
            StringBuilder sbSQL = new StringBuilder();

            // Writes "EXEC name" and then "@p=@p" for each parameter, joined by a comma and
            // newline. Parameters @Id and @Name give "@Id=@Id," and "@Name=@Name" on separate
            // lines. This relies on the DECLARE lines from GetParametersDeclareSQL creating
            // variables with the same names.
            sbSQL.AppendLine(string.Format("EXEC {0}", pSqlCommand.CommandText));

            List<string> lstArgs = new List<string>();
            foreach (SqlParameter item in pSqlCommand.Parameters)
            {
                lstArgs.Add(string.Format("    {0}={0}", item.ParameterName));
            }
            sbSQL.AppendLine(string.Join("," + Environment.NewLine, lstArgs));

            return sbSQL.ToString();
        }

        #endregion


        #region -- + GetParametersDeclareSQL(SqlParameterCollection pSqlParameterCollection) --

        /// <summary>
        /// 取得 Command 的 SQL 參數使用自動化宣告語法
        /// </summary>
        /// <param name="pSqlParameterCollection"></param>
        /// <returns></returns>
        public static string GetParametersDeclareSQL(SqlParameterCollection pSqlParameterCollection)
        {
            // A null or empty collection yields an empty string. Otherwise a blank line comes
            // first, followed by each parameter's DECLARE and SET lines in collection order.
            StringBuilder sbSQL = new StringBuilder();

            if (pSqlParameterCollection != null && pSqlParameterCollection.Count > 0)
            {
                sbSQL.AppendLine();
                foreach (SqlParameter item in pSqlParameterCollection)
                {
                    sbSQL.Append(GetParameterDeclareSQL(item));
                }
            }

            return sbSQL.ToString();
        }

        #endregion

        #region -- + GetParameterDeclareSQL(SqlParameter pSqlParameter) --

        /// <summary>
        /// 取得 SQL 參數使用自動化宣告語法
        /// </summary>
        /// <param name="pSqlParameter"></param>
        /// <returns></returns>
        public static string GetParameterDeclareSQL(SqlParameter pSqlParameter)
        {
            // Emits "DECLARE name AS type;" and "SET name=value;" lines. Integer types keep their
            // own name in upper case, for example BIGINT. Decimal, Float, Money, Real and
            // SmallMoney are all declared as MONEY. Every other type is written as TYPE(size) with
            // its value as an N'...' literal, for example NVARCHAR(20) and N'abc'.
            StringBuilder sbSQL = new StringBuilder();

            string pParameterName = pSqlParameter.ParameterName;
            string pParameterTypeSpec = string.Empty;
            string pParameterValue = string.Empty;

            switch (pSqlParameter.SqlDbType)
            {
                #region -- 數值型 --

                case SqlDbType.BigInt:
                case SqlDbType.Int:
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt:
                    pParameterTypeSpec = pSqlParameter.SqlDbType.ToString().ToUpper();
                    if (pSqlParameter.Value == DBNull.Value)
                    {
                        pParameterValue = "NULL";
                    }
                    else
                    {
                        // The value's text goes through GetInt and is written unquoted.
                        pParameterValue = pSqlParameter.Value.ToString().GetInt().ToString();
                    }
                    break;

                #endregion
                #region -- 貨幣型 --
                case SqlDbType.Decimal:
                case SqlDbType.Float:
                case SqlDbType.Money:
                case SqlDbType.Real:
                case SqlDbType.SmallMoney:
                    pParameterTypeSpec = string.Format("{0}", "MONEY");
                    // Besides DBNull, a value whose text reads NULL in any case, such as "Null",
                    // is also written as NULL.
                    if (pSqlParameter.Value == DBNull.Value || (string.Compare(pSqlParameter.Value.ToString(), "NULL", true) == 0))
                    {
                        pParameterValue = "NULL";
                    }
                    else
                    {
                        // The value's text goes through GetDecimal and is written unquoted.
                        pParameterValue = pSqlParameter.Value.ToString().GetDecimal().ToString();
                    }
                    break;
                #endregion
                #region -- 其他 --
                default:
                    // A Size of 0 is written as 1, so an NVarChar parameter with no size is
                    // declared NVARCHAR(1).
                    pParameterTypeSpec = string.Format("{0}({1})", pSqlParameter.SqlDbType.ToString().ToUpper(), pSqlParameter.Size == 0 ? "1" : pSqlParameter.Size.ToString());
                    if (pSqlParameter.Value == DBNull.Value)
                    {
                        pParameterValue = "NULL";
                    }
                    else
                    {
                        pParameterValue = "N'" + pSqlParameter.Value.ToString() + "'";
                    }
                    break;
                #endregion
            }

            // The DECLARE line comes before the SET line, because SQL requires a variable to be
            // declared before it is assigned.
            sbSQL.AppendFormat("DECLARE {0} AS {1};" + Environment.NewLine, pParameterName, pParameterTypeSpec);
            sbSQL.AppendFormat("SET {0}={1};" + Environment.NewLine, pParameterName, pParameterValue);
            return sbSQL.ToString();
        }

        #endregion
    }
}
