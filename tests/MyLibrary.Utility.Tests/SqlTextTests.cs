/*
 * Builds SqlCommand objects and SQL strings with DataBaseExt and compares the text and parameters
 * produced: parameters filled from a row or a dictionary, SELECT, DELETE and UPDATE statements
 * given new columns and conditions, a runnable script for a stored-procedure call, CREATE TABLE
 * column definitions, and SmoExt's version mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    // The SQL text and parameters DataBaseExt builds, checked without a server (the calls that run them need SQL Server).
    public class SqlTextTests
    {
        /// <summary>
        /// Expected multi-line SQL is joined with Environment.NewLine, the break the assertions
        /// expect in DataBaseExt's output.
        /// </summary>
        private static string Lines(params string[] pLines)
        {
            return string.Join(Environment.NewLine, pLines);
        }

        [Fact]
        public void ParametersAreTakenFromTheAtNamesOfTheCommand()
        {
            DataTable loans = new DataTable();
            loans.Columns.Add("Id", typeof(int));
            loans.Columns.Add("Title");
            loans.Columns.Add("Fine");
            loans.Columns.Add("Note");
            loans.Rows.Add(7, "", "12.5", "x");
            SqlCommand cmd = new SqlCommand("UPDATE Loans SET Title = @Title, Fine = @Fine WHERE Id = @Id AND Shelf = @Shelf");

            // Parameters follow the @names in the text, in order, only where a column matches, so
            // @Shelf gets none and Note is ignored. Title's empty string becomes DBNull, Fine,
            // named in the third argument, becomes the decimal 12.5, and Id keeps the int 7.
            DataBaseExt.SetParameters(cmd, loans.Rows[0], new[] { "Fine" });
            Assert.Equal(new[] { "@Title", "@Fine", "@Id" }, cmd.Parameters.Cast<SqlParameter>().Select(p => p.ParameterName));
            Assert.Equal(new object[] { DBNull.Value, 12.5m, 7 }, cmd.Parameters.Cast<SqlParameter>().Select(p => p.Value));

            // Refilling from a dictionary keeps the same three parameters; here an empty string
            // stays empty and Fine's null becomes SqlMoney.Null.
            DataBaseExt.SetParametersBySrcData(cmd, new Dictionary<string, object> { { "Id", 8 }, { "Title", "" }, { "Fine", null } }, new[] { "Fine" });
            Assert.Equal(new object[] { "", SqlMoney.Null, 8 }, cmd.Parameters.Cast<SqlParameter>().Select(p => p.Value));
        }

        [Fact]
        public void SelectDeleteAndUpdateStatementsAreExtended()
        {
            // The original query becomes derived table A under an outer SELECT of the given
            // columns, DISTINCT ahead of TOP 100 PERCENT, then WHERE 1 = 1, the extra condition
            // and the ORDER BY.
            string select = DataBaseExt.SelectExtension("SELECT * FROM Loans", "DISTINCT Title", "AND Shelf = @Shelf", "Title");
            Assert.StartsWith(Lines("", "SELECT DISTINCT TOP 100 PERCENT", "    Title", "  FROM", "("), select);
            Assert.Contains("    SELECT * FROM Loans", select);
            Assert.EndsWith(Lines(") A", " WHERE 1 = 1", "   AND Shelf = @Shelf", " ORDER BY Title", ""), select);

            // An existing WHERE clause is dropped and replaced; a statement without one gets WHERE
            // 1 = 1 on its own line.
            Assert.Equal(Lines("DELETE FROM Loans WHERE 1 = 1", "   AND Shelf = @Shelf"),
                DataBaseExt.DeleteSqlExtension("DELETE FROM Loans WHERE Id = @Id", "AND Shelf = @Shelf"));
            Assert.Equal(Lines("DELETE FROM Loans", "WHERE 1 = 1", "   AND Shelf = @Shelf"),
                DataBaseExt.DeleteSqlExtension("DELETE FROM Loans", "AND Shelf = @Shelf"));
            // The SET list and WHERE clause are both replaced; with a null condition only a line
            // break and two spaces follow the new SET list.
            Assert.Equal(Lines("UPDATE Assets SET Shelf = @Shelf, FromDate = @FromDate", "  WHERE 1 = 1", "   AND Id = @Id"),
                DataBaseExt.UpdateSqlExtension("UPDATE Assets SET FromDate = NULL WHERE Id = 1", "Shelf = @Shelf, FromDate = @FromDate", "AND Id = @Id"));
            Assert.Equal(Lines("UPDATE Loans SET Fine = @Fine", "  "),
                DataBaseExt.UpdateSqlExtension("UPDATE Loans SET Fine = 0", "Fine = @Fine", null));
        }

        [Fact]
        public void DeclareAndExecScriptsRepeatACommandsParameters()
        {
            SqlCommand cmd = new SqlCommand("usp_RenewLoan", new SqlConnection("Server=db;Database=Library;User Id=app;Password=secret"));
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Id", SqlDbType.Int).Value = 7;
            cmd.Parameters.Add("@Fine", SqlDbType.Money).Value = 12.5m;
            cmd.Parameters.Add("@Waived", SqlDbType.Money).Value = DBNull.Value;
            cmd.Parameters.Add("@Title", SqlDbType.NVarChar, 50).Value = "Dune";

            // The script masks the connection's password, declares and sets each parameter in
            // order (NVARCHAR keeps its size, strings get an N prefix, DBNull becomes NULL), then
            // EXECs the procedure with name=@name pairs and ends with GO.
            string script = DataBaseExt.GetCommandTextSQL(cmd);
            Assert.Contains("Password=******", script);
            Assert.DoesNotContain("secret", script);
            Assert.Contains(Lines("DECLARE @Id AS INT;", "SET @Id=7;", "DECLARE @Fine AS MONEY;", "SET @Fine=12.5;",
                "DECLARE @Waived AS MONEY;", "SET @Waived=NULL;", "DECLARE @Title AS NVARCHAR(50);", "SET @Title=N'Dune';"), script);
            Assert.EndsWith(Lines("EXEC usp_RenewLoan", "    @Id=@Id,", "    @Fine=@Fine,", "    @Waived=@Waived,", "    @Title=@Title", "", "GO", ""), script);
        }

        [Fact]
        public void CreateTableFieldsFollowThePropertyTypes()
        {
            // Nullable types give NULL columns, short? maps to INT, and decimal is written as
            // NVARCHAR(1000) NULL.
            Assert.Equal("Id INT NOT NULL", DataBaseExt.GetCreateTableFieldSql(typeof(int), "Id"));
            Assert.Equal("Copies INT NULL", DataBaseExt.GetCreateTableFieldSql(typeof(short?), "Copies"));
            Assert.Equal("Due DATETIME NOT NULL", DataBaseExt.GetCreateTableFieldSql(typeof(DateTime), "Due"));
            Assert.Equal("Returned DATETIME NULL", DataBaseExt.GetCreateTableFieldSql(typeof(DateTime?), "Returned"));
            Assert.Equal("Fine NVARCHAR(1000) NULL", DataBaseExt.GetCreateTableFieldSql(typeof(decimal), "Fine"));
        }

        [Fact]
        public void SqlServer2008AndItsR2GetTheirOwnSmoVersions()
        {
            // Minor version 50 is what separates Version105 from Version100.
            Assert.Equal(SqlServerVersion.Version100, MyLibrary.Plugin.SmoExt.GetSqlServerVersion(new Version("10.0.1600")));
            Assert.Equal(SqlServerVersion.Version105, MyLibrary.Plugin.SmoExt.GetSqlServerVersion(new Version("10.50.1600")));
        }

        [Fact]
        public void MissingCommandsRowsAndTablesAreRefused()
        {
            // A null command is refused, and a null row only when the text has @names; a command
            // without any gets no parameters. An empty list for GetTempTable throws
            // ArgumentNullException, and a SELECT with no extras comes back unchanged.
            Assert.Throws<ArgumentException>(() => DataBaseExt.SetParameters(null, new Dictionary<string, object>()));
            Assert.Throws<ArgumentException>(() => DataBaseExt.SetParameters(new SqlCommand("SELECT @Id"), (DataRow)null));
            SqlCommand plain = new SqlCommand("SELECT 1");
            DataBaseExt.SetParameters(plain, (DataRow)null);
            Assert.Equal(0, plain.Parameters.Count);
            Assert.Throws<ArgumentNullException>(() => DataBaseExt.GetTempTable(new List<object>()));
            Assert.Equal("SELECT 1", DataBaseExt.SelectExtension("SELECT 1", null, "", null));
        }
    }
}
