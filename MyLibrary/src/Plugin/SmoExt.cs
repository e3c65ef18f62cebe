/*
 * Connects to SQL Server through SMO, lists user databases and tables, and turns SMO objects into
 * T-SQL scripts. Connections and Server objects come from either an instance name with a SQL login
 * or a connection string, and GetSqlServerVersion maps a Version to the target that the script
 * generators take. Incomplete input gives null from the connection, server and listing methods and
 * an empty string from the script generators, so none of them throws for it. Each generator runs a
 * Scripter with its own options over the given objects, writes one statement per line and wraps
 * non-empty output in a timestamped banner.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Data.SqlClient;

namespace MyLibrary.Plugin
{
    /// <summary>
    /// Holds connection helpers, listing samples and script generators; it shares its name with
    /// MyLibrary.SmoExt, which is in another namespace.
    /// </summary>
    public class SmoExt
    {
        #region 一般使用

        /// <summary>
        /// 取得伺服器連線
        /// </summary>
        /// <returns>ServerConnection；若給定值不完整之判斷則回傳NULL</returns>
        public static ServerConnection GetConnection(string pServerInstance, string pUserName, string pPassword)
        {
            // Every part is required; a missing one returns null instead of throwing, so callers
            // must check.
            if (string.IsNullOrEmpty(pServerInstance))
            {
                // The checks run in order, so the first empty value ends the method before any SMO
                // object is created.
                return null;
            }
            else if (string.IsNullOrEmpty(pUserName))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pPassword))
            {
                // IsNullOrEmpty lets whitespace through, so a password of a single space passes
                // this check.
                return null;
            }

            // The three-argument constructor sets up a SQL Server login from the user name and
            // password; nothing in this method contacts the server.
            ServerConnection conn = new ServerConnection(pServerInstance, pUserName, pPassword);
            return conn;
        }

        /// <summary>
        /// 取得伺服器連線
        /// </summary>
        /// <returns>ServerConnection；若給定值不完整之判斷則回傳NULL</returns>
        public static ServerConnection GetConnection(string pConnectionString)
        {
            if (string.IsNullOrEmpty(pConnectionString))
            {
                // Null here means only a null or empty string; whitespace-only text goes on to be
                // wrapped.
                return null;
            }

            // The connection string is not checked before it is wrapped; a bad one fails only when
            // the server is used.
            SqlConnection sqlConn = new SqlConnection(pConnectionString);
            // The ServerConnection wraps the SqlConnection, so the connection string's own
            // settings (authentication, database, timeouts) govern how SMO connects.
            ServerConnection conn = new ServerConnection(sqlConn);
            return conn;
        }

        /// <summary>
        /// 取得 Server 物件
        /// </summary>
        /// <returns>Server物件，若給定值不完整之判斷則 Server 物件為空值</returns>
        public static Server GetServer(string pServerInstance, string pUserName, string pPassword)
        {
            // These checks repeat those in GetConnection, so missing input yields a null Server
            // instead of a Server built around a null connection.
            if (string.IsNullOrEmpty(pServerInstance))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pUserName))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pPassword))
            {
                return null;
            }

            // The checks above mirror GetConnection, so conn is never null here.
            ServerConnection conn = GetConnection(pServerInstance, pUserName, pPassword);
            Server server = new Server(conn);
            return server;
        }

        /// <summary>
        /// 取得 Server 物件
        /// </summary>
        /// <returns>Server物件，若給定值不完整之判斷則 Server 物件為空值</returns>
        public static Server GetServer(string pConnectionString)
        {
            if (string.IsNullOrEmpty(pConnectionString))
            {
                return null;
            }

            // GetConnection returns null only for a null or empty string, which was rejected
            // above, so conn is set here.
            ServerConnection conn = GetConnection(pConnectionString);
            Server server = new Server(conn);
            return server;
        }

        /// <summary>
        /// 取得 SqlServerVersion
        /// </summary>
        public static SqlServerVersion GetSqlServerVersion(Version pVersion)
        {
            // Any major version not listed, including newer ones, falls back to Version80. For
            // example 11.0 gives Version80, while 10.50 gives Version105.
            SqlServerVersion tSqlServerVersion = SqlServerVersion.Version80;

            if (pVersion.Major == 8)
            {
                // Major 8 is set to Version80 explicitly even though the default already holds
                // that value.
                tSqlServerVersion = SqlServerVersion.Version80;
            }
            else if (pVersion.Major == 9)
            {
                // Major 9 maps to Version90 whatever the minor is; major 10 also needs the minor,
                // because 10.0 and 10.50 are different targets.
                tSqlServerVersion = SqlServerVersion.Version90;
            }
            else if (pVersion.Major == 10 && pVersion.Minor == 0)
            {
                // Only 10.0 and 10.50 are told apart within major 10; any other minor, such as
                // 10.25, falls through every branch and keeps Version80.
                tSqlServerVersion = SqlServerVersion.Version100;
            }
            else if (pVersion.Major == 10 && pVersion.Minor == 50)
            {
                tSqlServerVersion = SqlServerVersion.Version105;
            }

            return tSqlServerVersion;
        }

        #endregion

        #region 範例函數

        /// <summary>
        /// 取得資料庫清單
        /// </summary>
        public static List<Microsoft.SqlServer.Management.Smo.Database> GetDatabases(string pServerInstance, string pUserName, string pPassword)
        {
            // A missing part returns null rather than an empty list, so callers can tell missing
            // input apart from a server with no user databases.
            if (string.IsNullOrEmpty(pServerInstance))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pUserName))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pPassword))
            {
                return null;
            }

            List<Microsoft.SqlServer.Management.Smo.Database> tDatabaseList = new List<Database>();

            // Not checked for null, because the three checks above cover every case in which
            // GetConnection returns null.
            ServerConnection conn = GetConnection(pServerInstance, pUserName, pPassword);
            // Each call builds its own connection and Server, so nothing is shared between calls.
            Microsoft.SqlServer.Management.Smo.Server server = new Server(conn);
            // Refresh loads the current server state before the database list is read.
            server.Refresh();

            foreach (Microsoft.SqlServer.Management.Smo.Database tDatabase in server.Databases)
            {
                // Status is a flag set; only databases with the Normal bit are kept, and system
                // databases are skipped below.
                if ((tDatabase.Status & DatabaseStatus.Normal) == DatabaseStatus.Normal)
                {
                    if (tDatabase.IsSystemObject == false)
                    {
                        tDatabaseList.Add(tDatabase);
                    }
                }
            }
            // An empty list means the server had no non-system databases with the Normal status
            // bit set.
            return tDatabaseList;
        }

        /// <summary>
        /// 取得資料表清單
        /// </summary>
        public static List<Table> GetTables(string pServerInstance, string pUserName, string pPassword, string pDatabaseName)
        {
            // Unlike GetDatabases, the database name is required too, and an empty name returns
            // null.
            if (string.IsNullOrEmpty(pServerInstance))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pUserName))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pPassword))
            {
                return null;
            }
            else if (string.IsNullOrEmpty(pDatabaseName))
            {
                return null;
            }

            List<Table> tTableList = new List<Table>();

            ServerConnection conn = GetConnection(pServerInstance, pUserName, pPassword);
            Server server = new Server(conn);
            server.Refresh();
            // The database is looked up by name in the collection that was just refreshed.
            Database database = server.Databases[pDatabaseName];
            // Refreshing the database reloads its state before its Tables collection is
            // enumerated.
            database.Refresh();
            foreach (Table tTable in database.Tables)
            {
                // Unlike GetDatabases, no status filter applies here, so every non-system table is
                // kept.
                if (tTable.IsSystemObject == false)
                {
                    tTableList.Add(tTable);
                }
            }
            // Tables come back in the order the Tables collection enumerates them.
            return tTableList;
        }

        #endregion

        #region 產生 SQL 語法

        /// <summary>
        /// 刪除資料之 SQL 語法
        /// </summary>
        public static string GetScriptForDeleteData(Server pServer, SqlSmoObject[] pSqlSmoObject, SqlServerVersion pSqlServerVersion)
        {
            if (pServer == null)
            {
                // A null server or object list yields an empty string, not an exception.
                return string.Empty;
            }
            else if (pSqlSmoObject == null)
            {
                return string.Empty;
            }

            // 指令碼處理器  
            StringBuilder strDataScript = new StringBuilder();

            // 指定指令碼處理選項
            Scripter tScripter = new Scripter(pServer)
            {
                Options = new ScriptingOptions
                {
                    ScriptSchema = false,
                    ScriptData = true,
                    ScriptDrops = true,
                    TargetServerVersion = pSqlServerVersion
                }
            };

            // 取得資料結構腳本  
            foreach (string strScript in tScripter.EnumScript(pSqlSmoObject))
            {
                // Each statement from EnumScript goes on its own line; unlike the other three
                // generators, this one adds no GO separators, however many statements there are.
                strDataScript.AppendLine(strScript);
            }

            // 加上刪除資料語法之標頭
            string tDeleteDataScript = strDataScript.ToString();
            // The header with a timestamp is added only when a script was produced, so empty input
            // stays empty.
            if (!string.IsNullOrEmpty(tDeleteDataScript))
            {
                // The banner is a block comment holding the local generation time; in this custom
                // format the slashes and colons take the current culture's date and time
                // separators.
                tDeleteDataScript = "/**********************************************************" + Environment.NewLine +
                                    "    刪除資料指令碼    產生時間：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + Environment.NewLine +
                                    "**********************************************************/" + Environment.NewLine +
                                    tDeleteDataScript + Environment.NewLine;
            }

            // Callers get an empty string both for a null argument and when the Scripter yields no
            // statements.
            return tDeleteDataScript;
        }

        /// <summary>
        /// 處理資料之 SQL 語法
        /// </summary>
        public static string GetScriptForInsertData(Server pServer, SqlSmoObject[] pSqlSmoObject, SqlServerVersion pSqlServerVersion)
        {
            if (pServer == null)
            {
                return string.Empty;
            }
            else if (pSqlSmoObject == null)
            {
                return string.Empty;
            }

            // 指令碼處理器  
            StringBuilder strDataScript = new StringBuilder();

            // 指定指令碼處理選項
            Scripter tScripter = new Scripter(pServer)
            {
                Options = new ScriptingOptions
                {
                    ScriptSchema = false,
                    ScriptData = true,
                    ScriptDrops = false,
                    TargetServerVersion = pSqlServerVersion
                }
            };

            // 取得資料結構腳本  
            Int32 tIndex = 0;
            // With ScriptData on and ScriptSchema off, EnumScript yields the objects' rows as
            // INSERT statements rather than their definitions.
            foreach (string strScript in tScripter.EnumScript(pSqlSmoObject))
            {
                // A GO batch separator goes before every 1000th statement, counted from zero, to
                // keep each batch bounded. For example, 2500 statements get GO before items 1000
                // and 2000.
                if (tIndex != 0 && tIndex % 1000 == 0)
                {
                    // GO goes on its own line before the statement it precedes, so each batch
                    // holds at most 1000 statements.
                    strDataScript.AppendLine("GO");
                }
                strDataScript.AppendLine(strScript);
                // tIndex counts the statements already written, so it equals the position of the
                // next statement.
                tIndex++;
            }

            // 加上新增資料語法之標頭
            string tInsertDataScript = strDataScript.ToString();
            if (!string.IsNullOrEmpty(tInsertDataScript))
            {
                tInsertDataScript = "/**********************************************************" + Environment.NewLine +
                                    "    新增資料指令碼    產生時間：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + Environment.NewLine +
                                    "**********************************************************/" + Environment.NewLine +
                                    tInsertDataScript + Environment.NewLine;
            }     

            return tInsertDataScript;
        }

        /// <summary>
        /// 創建結構之 SQL 語法
        /// </summary>
        public static string GetScriptForCreateSchema(Server pServer, SqlSmoObject[] pSqlSmoObject, SqlServerVersion pSqlServerVersion)
        {
            if (pServer == null)
            {
                return string.Empty;
            }
            else if (pSqlSmoObject == null)
            {
                return string.Empty;
            }

            // 指令碼處理器  
            StringBuilder strDataScript = new StringBuilder();

            // 指定指令碼處理選項
            Scripter tScripter = new Scripter(pServer)
            {
                Options = new ScriptingOptions
                {
                    ScriptSchema = true,
                    ScriptData = false,
                    ScriptDrops = false,
                    DriPrimaryKey = true,
                    DriAllConstraints = true,
                    Triggers = true,
                    TargetServerVersion = pSqlServerVersion
                }
            };

            // 取得資料結構腳本  
            Int32 tIndex = 0;
            // With ScriptSchema on and the DRI and trigger options set, the output carries primary
            // keys, all declared constraints and triggers alongside the CREATE statements.
            foreach (string strScript in tScripter.EnumScript(pSqlSmoObject))
            {
                // Same 1000-statement GO batching as the data insert script.
                if (tIndex != 0 && tIndex % 1000 == 0)
                {
                    strDataScript.AppendLine("GO");
                }
                strDataScript.AppendLine(strScript);
                tIndex++;
            }

            // 加上新增資料結構語法之標頭
            string tCreateSchemaScript = strDataScript.ToString();
            if (!string.IsNullOrEmpty(tCreateSchemaScript))
            {
                // The banner is added after batching, so it sits above the first statement and is
                // not counted toward any batch.
                tCreateSchemaScript = "/**********************************************************" + Environment.NewLine +
                                      "    新增資料結構指令碼    產生時間：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + Environment.NewLine +
                                      "**********************************************************/" + Environment.NewLine +
                                      tCreateSchemaScript + Environment.NewLine;
            }

            // The script ends without a GO after its last statement; the banner wrapper only
            // appends a newline.
            return tCreateSchemaScript;
        }

        /// <summary>
        /// 刪除資料結構之 SQL 語法
        /// </summary>
        public static string GetScriptForDropSchema(Server pServer, SqlSmoObject[] pSqlSmoObject, SqlServerVersion pSqlServerVersion)
        {
            // pSqlServerVersion, which GetSqlServerVersion can supply, is handed to the Scripter
            // as TargetServerVersion and shapes the syntax it generates.
            if (pServer == null)
            {
                return string.Empty;
            }
            else if (pSqlSmoObject == null)
            {
                return string.Empty;
            }

            // 指令碼處理器  
            StringBuilder strDataScript = new StringBuilder();

            // 指定指令碼處理選項
            Scripter tScripter = new Scripter(pServer)
            {
                Options = new ScriptingOptions
                {
                    ScriptSchema = true,
                    ScriptData = false,
                    ScriptDrops = true,
                    TargetServerVersion = pSqlServerVersion
                }
            };

            // 取得資料結構腳本  
            Int32 tIndex = 0;
            // With both ScriptSchema and ScriptDrops on, EnumScript yields DROP statements for the
            // objects instead of CREATE statements.
            foreach (string strScript in tScripter.EnumScript(pSqlSmoObject))
            {
                // The first statement never gets a GO before it, because tIndex is still 0 there.
                if (tIndex != 0 && tIndex % 1000 == 0)
                {
                    // The drop script is batched the same way.
                    strDataScript.AppendLine("GO");
                }
                strDataScript.AppendLine(strScript);
                tIndex++;
            }

            // 加上刪除資料結構語法之標頭
            string tDropSchemaScript = strDataScript.ToString();
            if (!string.IsNullOrEmpty(tDropSchemaScript))
            {
                tDropSchemaScript = "/**********************************************************" + Environment.NewLine +
                                    "    刪除資料結構指令碼    產生時間：" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + Environment.NewLine +
                                    "**********************************************************/" + Environment.NewLine +
                                    tDropSchemaScript + Environment.NewLine;
            }

            return tDropSchemaScript;
        }

        #endregion
    }
}
