/*
 * Maps the SQL type of an SMO Column to a .NET type, once as C# type text and once as a Type
 * object. Both methods test the same cases in the same order: SmallInt and Int give int, Money
 * gives decimal and DateTime gives DateTime, each made nullable when the column allows nulls.
 * Every other SQL type falls back to string. The two methods share no code, so a mapping added to
 * one is not seen by the other.
 */
using System;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data.SqlClient;

///-------------------------------------------------------------------------------
/// <summary>SMO 之工具</summary>
/// <remarks>
/// 相依項目為下列三者：
/// 1.SMO
/// 2.SqlServer.ConnectionInfo
/// 3.SqlEnum
/// </remarks>
///-------------------------------------------------------------------------------
namespace MyLibrary
{
    /// <summary>SMO.Column 擴充方法</summary>
    public static class SmoExt
    {
        #region Column

        /// <summary>取得. NET 中之欄位資料型別</summary>
        /// <param name="pColumn">[IN] Column 物件</param>
        /// <remarks>.NET 型別對應表：http://msdn.microsoft.com/zh-tw/library/cc645629.aspx</remarks>
        public static string GetDataTypeForDotNet(Column pColumn)
        {
            string tDataType = string.Empty;

            // SmallInt is widened to int, so a nullable SmallInt column yields "int?", the same as
            // a nullable Int column.
            if (pColumn.DataType.SqlDataType == SqlDataType.SmallInt || pColumn.DataType.SqlDataType == SqlDataType.Int)
            {
                tDataType = "int" + (pColumn.Nullable ? "?" : string.Empty);
            }
            else if (pColumn.DataType.SqlDataType == SqlDataType.Money)
            {
                tDataType = "decimal" + (pColumn.Nullable ? "?" : string.Empty);
            }
            else if (pColumn.DataType.SqlDataType == SqlDataType.DateTime)
            {
                tDataType = "DateTime" + (pColumn.Nullable ? "?" : string.Empty);
            }
            else
            {
                // Any other SQL type, such as bit or bigint, lands here and gives a bare "string",
                // even when the column is nullable.
                tDataType = "string";
            }

            return tDataType;
        }

        /// <summary>取得. NET 中之欄位資料型別</summary>
        /// <param name="pColumn">[IN] Column 物件</param>
        /// <remarks>.NET 型別對應表：http://msdn.microsoft.com/zh-tw/library/cc645629.aspx</remarks>
        public static Type GetType(Column pColumn)
        {
            Type tType = null;

            // Nullable<Int32> is the Type that the text "int?" from GetDataTypeForDotNet stands
            // for.
            if (pColumn.DataType.SqlDataType == SqlDataType.SmallInt || pColumn.DataType.SqlDataType == SqlDataType.Int)
            {
                // 可為 Null
                tType = pColumn.Nullable ? typeof(Nullable<Int32>) : typeof(Int32);
            }
            else if (pColumn.DataType.SqlDataType == SqlDataType.Money)
            {
                tType = pColumn.Nullable ? typeof(Nullable<Decimal>) : typeof(Decimal);
            }
            else if (pColumn.DataType.SqlDataType == SqlDataType.DateTime)
            {
                tType = pColumn.Nullable ? typeof(Nullable<DateTime>) : typeof(DateTime);
            }
            else
            {
                // The column's Nullable flag is not checked here, because Nullable<T> only accepts
                // value types and string is a reference type.
                tType = typeof(string);
            }

            return tType;
        }

        #endregion
    }
}
