/*
 * Holds helpers for database access, SQL text generation, web page download and exception logging.
 * Execute runs a query through the provider factory named in configuration and returns a
 * DataTable. GetRowDataToColNameGroupBySqlTxt builds T-SQL that produces the text of a pivot-style
 * GROUP BY statement and hands it to DataBaseExt.SelectExtension. GetWebPageContent fetches a page
 * as Big5 text, and GetExceptionMessage formats an exception together with the current request's
 * path for a log.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Collections.Generic;

using System.Data.Common;
using MyDBTools;

namespace MyLibrary
{
    internal static class _TempExt
    {
        /// <summary>
        /// 建立 DbProviderFactory的物件
        /// </summary>
        public static DataTable Execute(string pSql)
        {
            // The provider name and the connection string are both read from the SqlDbConnStr
            // entry, so the factory matches that connection string.
            string provider = ConfigExt.GetConnectionProviderName(EnumExt.ConfigEnum.SqlDbConnStr);
            string connStr = ConfigExt.GetConnectionString(EnumExt.ConfigEnum.SqlDbConnStr);

            DbProviderFactory factory = DbProviderFactories.GetFactory(provider);

            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connStr;
            conn.Open();

            DbCommand cmd = factory.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = pSql;

            DbDataAdapter da = factory.CreateDataAdapter();
            da.SelectCommand = cmd;

            DataTable dt = new DataTable();
            // Fill runs the command on the already open connection and loads every returned row
            // into dt; the connection is then closed and disposed.
            da.Fill(dt);

            conn.Close();
            conn.Dispose();
            return dt;
        }
        #region 資料庫 - 資料轉換相關
        /// <summary>
        /// 以SQL語法的方式「將列轉成行的資料」。
        /// </summary>
        /// <param name="pTableName">來源表格名稱</param>
        /// <param name="pNewColHeaderName">新產生的欄位名稱</param>
        /// <param name="pNewValHeaderName">新產生的欄位對應的數字</param>
        /// <param name="pGroupByField">產生 GroupBy的欄位群</param>
        /// <param name="pSELECT">下 SQL 語法 SELECT取出的欄位群</param>
        /// <param name="pWHERE">下 SQL 語法 WHERE條件</param>
        /// <param name="pORDER">下 SQL 語法 ORDER BY排序</param>
        public static string GetRowDataToColNameGroupBySqlTxt(string pTableName, string pNewColHeaderName, string pNewValHeaderName, string[] pGroupByField, string pSELECT, string pWHERE, string pORDER)
        {
            string sqlTxt = "";
            string groupByCol = "";
            foreach (string item in pGroupByField)
            {
                // Fields are joined with ", ", e.g. {"Dept", "Year"} gives "Dept, Year".
                groupByCol = string.Join(", ", pGroupByField);
            }
            // The first batch adds one SUM term per distinct value of the pNewColHeaderName
            // column; with values Jan and Feb the variable becomes ", SUM(ISNULL([Jan], 0)) AS
            // [Jan], SUM(ISNULL([Feb], 0)) AS [Feb]".
            string msg1 = @"
DECLARE @ColFieldConcate AS NVARCHAR(4000)
SET @ColFieldConcate = ''


-- 組合字串
SELECT @ColFieldConcate = @ColFieldConcate + ', SUM(ISNULL(' + QUOTENAME(" + pNewColHeaderName + ") + ', 0)) AS ' + QUOTENAME(" + pNewColHeaderName + ")\r\n  FROM " + pTableName + "\r\n GROUP BY " + pNewColHeaderName + "\r\n\r\n";
            // The second batch selects the statement as a string instead of running it, e.g.
            // "SELECT Dept, Year, SUM(...) ... GROUP BY Dept, Year".
            string msg2 = @"
-- 取得 SQL 語法：將列轉成行的資料 GroupBy 起來
SELECT '
SELECT " + groupByCol + @"'
    + @ColFieldConcate + '
  FROM (
    
) A
 GROUP BY " + groupByCol + " '\r\n";
            sqlTxt = msg1 + msg2;
            return DataBaseExt.SelectExtension(sqlTxt, pSELECT, pWHERE, pORDER);
        }

        #endregion
        #region 網頁操作相關
        #region "抓取網站內容"
        /// <summary>
        /// 抓取網頁的原始碼內容（big5 編碼），失敗時傳回 "FAILED"
        /// </summary>
        public static string GetWebPageContent(string pUrl)
        {
            string webContent;
            // WebRequest.Create runs before the try, so an exception it throws reaches the caller
            // instead of producing "FAILED".
            HttpWebRequest req = WebRequest.Create(pUrl) as HttpWebRequest;
            try
            {
                HttpWebResponse rep = req.GetResponse() as HttpWebResponse;
                Stream data = rep.GetResponseStream();
                // The body is always decoded as Big5, whatever charset the response declares.
                StreamReader sr = new StreamReader(data, Encoding.GetEncoding("big5"));
                webContent = sr.ReadToEnd();

                rep.Close(); data.Close(); sr.Close();
                return webContent;
            }
            catch
            {
                // Any exception while requesting or reading becomes the fixed string "FAILED", so
                // callers must compare the result against it.
                return "FAILED";
            }
        }
        #endregion
        #endregion

        #region "自訂相關"
        #region "EVENT:基本自訂"
        /// <summary>
        /// 取得 Exception所需相關資料，以便進行 Log紀錄
        /// </summary>
        public static string GetExceptionMessage(Exception pException)
        {
            Exception ex = pException;
            if (pException.InnerException != null)
            {
                // Only one level is unwrapped: the inner exception replaces the outer one, and any
                // deeper inner exceptions are not reported.
                ex = pException.InnerException;
            }
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine();
            // HttpContext.Current is read directly, so this method needs a current HTTP request.
            strBuilder.AppendLine("    Request 的虛擬路徑：" + HttpContext.Current.Request.Path);
            strBuilder.AppendLine("    Request 的原始 URL：" + HttpContext.Current.Request.RawUrl);
            strBuilder.AppendLine("    例外的類型：" + ex.GetType().Name);
            strBuilder.AppendLine("    例外的訊息：" + ex.Message);
            strBuilder.AppendLine("    造成錯誤的來源（Source）：" + ex.Source);
            strBuilder.AppendLine("    擲出例外狀況的呼叫堆疊（Stack Trace）：" + ex.StackTrace);
            strBuilder.AppendLine("    擲出例外狀況的方法（Target Site）：" + ex.TargetSite);
            return strBuilder.ToString();
        }
        #endregion
        #endregion
    }
}
