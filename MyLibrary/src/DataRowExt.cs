using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace MyLibrary
{
    /// <summary>
    /// <para>資料操作延伸類別</para>
    /// </summary>
    public class DataRowExt
    {
        /// <summary>
        /// <para>將 DataRow 內的值，依指定的欄位，設定成 DataRow。</para>
        /// </summary>
        /// <param name="pKey">欲設定的 DataRow 物件，不可為 null。</param>
        /// <param name="pValue">要被設定的資料 DataRow 來源，不可為 null。</param>
        /// <param name="pTransfer">設定欄位對照表，透過 pKey 中的 Column Name 為 Key，
        /// 透過 pValue 中的 Column Name 為 Value。當此值為 null 時，
        /// 只要 pKey 中的欄位在 pValue 中有含，pKey 就會更新此欄位值。</param>
        public static void SetValue(
            DataRow pKey, DataRow pValue, Dictionary<string, string> pTransfer, Dictionary<string, object> pDirectValue)
        {
            // Target and source rows are both required; a null for either throws ArgumentException
            // before any column is written.
            if (pKey == null)
                throw new ArgumentException(@"SetValue() 沒有傳入 DataRow pKey，無法繼續作業！");
            if (pValue == null)
                throw new ArgumentException(@"SetValue() 沒有傳入 DataRow pValue，無法繼續作業！");

            object aSetValue = null;

            // With a mapping, each key names a target column and each value names a source column.
            // A pair is skipped when either column is missing.
            if (pTransfer != null)
            {
                string aKeyColumn;
                string aValueColumn;

                object aObjectVal;

                foreach (KeyValuePair<string, string> aPairItem in pTransfer)
                {
                    aKeyColumn = aPairItem.Key;
                    aValueColumn = aPairItem.Value;

                    if (pKey.Table.Columns.Contains(aKeyColumn) == true && pValue.Table.Columns.Contains(aValueColumn) == true)
                    {
                        // DBNull in the source stays DBNull where the target column allows it;
                        // otherwise GetDataByType decides what an empty value becomes.
                        aObjectVal = pValue.IsNull(aValueColumn) == false ? pValue[aValueColumn] : null;
                        aSetValue = aObjectVal == null && pKey.Table.Columns[aKeyColumn].AllowDBNull ? DBNull.Value : ObjectExt.GetDataByType(aObjectVal, pKey.Table.Columns[aKeyColumn].DataType);
                        pKey[aKeyColumn] = aSetValue;
                    }
                }
            }
            else
            {
                string aKeyColumn;

                object aObjectVal;

                // Without a mapping, columns are matched by name. Target columns absent from the
                // source keep their current value.
                foreach (DataColumn aColumnItem in pKey.Table.Columns)
                {
                    aKeyColumn = aColumnItem.ColumnName;

                    if (pValue.Table.Columns.Contains(aKeyColumn) == true)
                    {
                        aObjectVal = pValue.IsNull(aKeyColumn) == false ? pValue[aKeyColumn] : null;
                        aSetValue = aObjectVal == null && aColumnItem.AllowDBNull ? DBNull.Value : ObjectExt.GetDataByType(aObjectVal, aColumnItem.DataType);
                        pKey[aKeyColumn] = aSetValue;
                    }
                }
            }


            // Direct values are applied last, so they override any value copied from pValue for
            // the same column. Keys that are not target columns are ignored.
            if (pDirectValue != null)
            {
                string aKeyColumn;
                object aDirectValue;
                foreach (KeyValuePair<string, object> aPairItem in pDirectValue)
                {
                    aKeyColumn = aPairItem.Key;
                    aDirectValue = aPairItem.Value;

                    if (pKey.Table.Columns.Contains(aKeyColumn) == true)
                    {
                        aSetValue = ObjectExt.GetDataByType(aDirectValue, pKey.Table.Columns[aKeyColumn].DataType);
                        pKey[aKeyColumn] = aSetValue;
                    }
                }
            }
        }

        /// <summary>
        /// <para>將 DataRow 內的值，依指定的欄位，設定成 DataRow。</para>
        /// </summary>
        /// <param name="pKey">欲設定的 DataRow 物件，不可為 null。</param>
        /// <param name="pValue">要被設定的資料 DataRow 來源，不可為 null。</param>
        /// <param name="pTransfer">設定欄位對照表，透過 pKey 中的 Column Name 為 Key，
        /// 透過 pValue 中的 Column Name 為 Value。當此值為 null 時，
        /// 只要 pKey 中的欄位在 pValue 中有含，pKey 就會更新此欄位值。</param>
        public static void SetValue(
            DataRow pKey, DataRow pValue, Dictionary<string, string> pTransfer)
        {
            SetValue(pKey, pValue, pTransfer, null);
        }

        /// <summary>
        /// <para>將 DataRow 內的值，依指定的欄位，設定成 DataRow。</para>
        /// </summary>
        /// <param name="pKey">欲設定的 DataRow 物件，不可為 null。</param>
        /// <param name="pValue">要被設定的資料 DataRow 來源，不可為 null。</param>
        public static void SetValue(
            DataRow pKey, DataRow pValue, Dictionary<string, object> pDirectValue)
        {
            SetValue(pKey, pValue, null, pDirectValue);
        }

        /// <summary>
        /// <para>將 DataRow 內的值，依指定的欄位，設定成 DataRow。</para>
        /// </summary>
        /// <param name="pKey">欲設定的 DataRow 物件，不可為 null。</param>
        /// <param name="pValue">要被設定的資料 DataRow 來源，不可為 null。</param>
        public static void SetValue(DataRow pKey, DataRow pValue)
        {
            SetValue(pKey, pValue, null, null);
        }
    }
}
