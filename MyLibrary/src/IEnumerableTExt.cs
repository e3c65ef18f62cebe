/*
 * Converts a sequence of objects into a DataTable with one column per public property and one row
 * per item. Columns are defined lazily from the first item, so an empty sequence yields a table
 * with no columns and no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace MyLibrary
{
    /// <summary>
    /// IEnumerableTExt
    /// </summary>
    public static class IEnumerableTExt
    {
        // query.ToDataTable();
        /// <summary>
        /// IEnumerable 轉 DataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query"></param>
        /// <returns></returns>
        public static DataTable ToDataTable<T>(this IEnumerable<T> query)
        {
            DataTable aSQDt = new DataTable();
            PropertyInfo[] aProperties = null;
            foreach (T nItem in query)
            {
                if (aProperties == null)
                {
                    // Columns come from the first item's runtime type, not from T, and every later
                    // row reads that same property list, so all items must be of that type or
                    // derive from it.
                    Type aType = nItem.GetType();
                    aProperties = aType.GetProperties();
                    foreach (var nAProperty in aProperties)
                    {
                        PropertyInfo aPropItem = nAProperty;
                        // 屬性型別若為 Nullable<>，欄位改用其基礎型別
                        var aColumnType = aPropItem.PropertyType;
                        if (aColumnType.IsGenericType &&
                            aColumnType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            // A DataColumn cannot hold Nullable<T>, so an int? property becomes an
                            // int column; a null value is stored as DBNull below.
                            aColumnType = aColumnType.GetGenericArguments()[0];
                        }
                        aSQDt.Columns.Add(aPropItem.Name, aColumnType);
                    }
                }

                DataRow nSQDr = aSQDt.NewRow();
                foreach (var nAProperty in aProperties)
                {
                    PropertyInfo aPropItem = nAProperty;
                    nSQDr[aPropItem.Name] = aPropItem.GetValue(nItem, null) ?? DBNull.Value;
                }
                aSQDt.Rows.Add(nSQDr);
            }
            return aSQDt;
        }

    }
}
