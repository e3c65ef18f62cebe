// Stand-in for MyDBTools.DBSQLTool (MyDBTools.dll, not served): runs a SqlCommand on its own connection and
// transaction when it has one, else on a connection to appSettings "SqlDbConnStr" opened for the call.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace MyDBTools
{
    public static class DBSQLTool
    {
        /// <summary>The first column of the first row, or null when there is none or it is NULL.</summary>
        public static object GetDBVal(ref SqlCommand pCmd)
        {
            SqlCommand cmd = pCmd;
            object value = Run(cmd, () => cmd.ExecuteScalar());
            return value == DBNull.Value ? null : value;
        }

        /// <summary>The rows of the command's first result set (an empty table when it has none).</summary>
        public static DataTable GetDBTable(ref SqlCommand pCmd)
        {
            SqlCommand cmd = pCmd;
            DataTable table = new DataTable();
            Run(cmd, () => new SqlDataAdapter(cmd).Fill(table));
            return table;
        }

        private static object Run(SqlCommand pCmd, Func<object> pWork)
        {
            SqlConnection own = null;
            if (pCmd.Connection == null)
            {
                string connStr = ConfigurationManager.AppSettings["SqlDbConnStr"];
                if (string.IsNullOrEmpty(connStr))
                {
                    throw new ConfigurationErrorsException("appSettings \"SqlDbConnStr\" is not set.");
                }
                own = new SqlConnection(connStr);
                pCmd.Connection = own;
            }
            try
            {
                if (pCmd.Connection.State == ConnectionState.Closed)
                {
                    pCmd.Connection.Open();
                    own = own ?? pCmd.Connection;
                }
                return pWork();
            }
            finally
            {
                if (own != null)
                {
                    own.Close();
                }
            }
        }
    }
}
