using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;

namespace MyLibrary
{
    /// <summary>
    /// Extension helpers that turn dictionaries into tables and fill string-keyed dictionaries from
    /// dictionaries, data rows or object properties.
    /// </summary>
    public static class DictionaryExt
    {
        #region *** Dictionary<string, string> 額外擴充函數 ***

        /// <summary>
        /// 透過 Dictionary<string, string> 產生 DataTable
        /// (來源參數：DataTable 的欄位名稱稍候使用的 ValueMember、DisplayMember 巡值時欄位名稱)
        /// </summary>
        /// <param name="pDty">來源資料</param>
        /// <param name="pFirstFieldName"></param>
        /// <param name="pSecondFieldName"></param>
        /// <returns></returns>
        public static DataTable GetDataTable(this Dictionary<string, string> pDty, string pFirstFieldName, string pSecondFieldName)
        {
            DataTable dt = new DataTable();
            DataRow dr = null;

            // The columns are untyped, so they hold strings. If both names are equal, the second
            // Add throws a DuplicateNameException.
            dt.Columns.Add(pFirstFieldName);
            dt.Columns.Add(pSecondFieldName);

            // An empty dictionary gives a table with the two columns and no rows. Rows follow the
            // dictionary's enumeration order.
            foreach (KeyValuePair<string, string> item in pDty)
            {
                dr = dt.NewRow();

                dr[pFirstFieldName] = item.Key;
                dr[pSecondFieldName] = item.Value;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// 透過 Dictionary<string, string> 產生 DataTable
        /// (來源參數：DataTable 的欄位名稱稍候使用的 value、text DataTable 欄位名稱用途就是稍候使用的 ValueMember、DisplayMember 時欄位名稱)
        /// </summary>
        /// <param name="pDty">來源資料</param>
        /// <returns></returns>
        public static DataTable GetDataTable(this Dictionary<string, string> pDty)
        {
            // The defaults "value" and "text" are the column names callers bind as ValueMember and
            // DisplayMember.
            return GetDataTable(pDty, "value", "text");
        }

        #endregion

        #region *** Dictionary<TKey, TValue> 額外擴充函數 ***

        /// <summary>
        /// 設定 Dictionary<TKey, TValue> 資料
        /// </summary>
        /// <typeparam name="TKey">鍵值型態</typeparam>
        /// <typeparam name="TValue">數值型態</typeparam>
        /// <param name="pDty">要設定的資料來源</param>
        /// <param name="pKey">要設定的鍵值</param>
        /// <param name="pValue">要設定的數值</param>
        public static void SetValue<TKey, TValue>(this Dictionary<TKey, TValue> pDty, TKey pKey, TValue pValue)
        {
            #region *** 參數檢查 ***

            if (pDty == null) { throw new ArgumentException("SetValue() 沒有傳入 " + "Dictionary<" + typeof(TKey).ToString() + ", " + typeof(TValue).ToString() + "> pDty，無法繼續作業！"); }

            #endregion

            // This is an upsert: an existing key is overwritten and a missing key is added, so the
            // last write wins and the method never throws for a duplicate key.
            if (pDty.ContainsKey(pKey)) { pDty[pKey] = pValue; }
            else { pDty.Add(pKey, pValue); }
        }

        /// <summary>
        /// 設定 Dictionary<TKey, TValue> 資料
        /// </summary>
        /// <typeparam name="TKey">鍵值型態</typeparam>
        /// <typeparam name="TValue">數值型態</typeparam>
        /// <param name="pDty">要設定的資料來源</param>
        /// <param name="pData">要設定的資料來源（Dictionary<TKey, TValue> 格式）</param>
        public static void SetValue<TKey, TValue>(this Dictionary<TKey, TValue> pDty, Dictionary<TKey, TValue> pData)
        {
            // A null or empty source leaves the target unchanged. A null target only throws once
            // there is at least one item to copy.
            if (pData != null && pData.Count > 0)
            {
                foreach (KeyValuePair<TKey, TValue> item in pData)
                {
                    SetValue(pDty, item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pTransfer">自訂轉換欄位（物件欄位、DB欄位格式）</param>
        /// <param name="pDirectValue">直接贈予的內容</param>
        /// <param name="pIsNotAdd"></param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, string> pTransfer, Dictionary<string, object> pDirectValue, bool pIsNotAdd)
        {
            #region *** 參數檢查 ***

            // Both checks throw ArgumentException, not ArgumentNullException, so callers catching
            // by type must catch the base class.
            if (pKey == null) { throw new ArgumentException("SetValueOfStringKeyDataRowValue() 沒有傳入 " + "Dictionary<string, object> pKey，無法繼續作業！"); }
            if (pDr == null) { throw new ArgumentException("SetValueOfStringKeyDataRowValue() 沒有傳入 " + "System.Data.DataRow pDr，無法繼續作業！"); }

            #endregion

            // Each mapping entry is target key to column name. An entry whose column is not in the
            // row's table is skipped silently in both branches.
            if (pTransfer != null)
            {
                string key = null;
                string paramName = null;

                foreach (var item in pTransfer)
                {
                    key = item.Key;
                    paramName = item.Value;

                    // An existing key is always overwritten. pIsNotAdd only blocks adding new
                    // keys.
                    if (pKey.Keys.Contains(key) && pDr.Table.Columns.Contains(paramName))
                    {
                        pKey[key] = pDr[paramName];
                    }
                    else if (pDr.Table.Columns.Contains(paramName))
                    {
                        if (!pIsNotAdd) { pKey.Add(key, pDr[paramName]); }
                    }
                }
            }
            else
            {
                // With no mapping, every column is copied under its own column name. Null cells
                // arrive as DBNull.Value, not null.
                foreach (DataColumn item in pDr.Table.Columns)
                {
                    if (pKey.Keys.Contains(item.ColumnName))
                    {
                        pKey[item.ColumnName] = pDr[item.ColumnName];
                    }
                    else
                    {
                        if (!pIsNotAdd) { pKey.Add(item.ColumnName, pDr[item.ColumnName]); }
                    }
                }
            }

            // Direct values are applied after the row values, so a direct value overrides a row
            // value that has the same key.
            if (pDirectValue != null)
            {
                string key = null;
                object value = null;

                foreach (var item in pDirectValue)
                {
                    key = item.Key;
                    value = item.Value;

                    if (pKey.Keys.Contains(key))
                    {
                        pKey[key] = value;
                    }
                    else
                    {
                        if (!pIsNotAdd) { pKey.Add(key, value); }
                    }
                }
            }
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pTransfer">自訂轉換欄位（物件欄位、DB欄位格式）</param>
        /// <param name="pIsNotMerge"></param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, string> pTransfer, bool pIsNotMerge)
        {
            // pIsNotMerge is passed through as pIsNotAdd: true means only keys already present get
            // updated.
            SetValueOfStringKeyDataRowValue(pKey, pDr, pTransfer, null, pIsNotMerge);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pDirectValue">直接贈予的內容</param>
        /// <param name="pIsNotMerge"></param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, object> pDirectValue, bool pIsNotMerge)
        {
            SetValueOfStringKeyDataRowValue(pKey, pDr, null, pDirectValue, pIsNotMerge);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pIsNotMerge"></param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, bool pIsNotMerge)
        {
            SetValueOfStringKeyDataRowValue(pKey, pDr, null, null, pIsNotMerge);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pTransfer">自訂轉換欄位（物件欄位、DB欄位格式）</param>
        /// <param name="pDirectValue">直接贈予的內容</param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, string> pTransfer, Dictionary<string, object> pDirectValue)
        {
            // Overloads without a flag pass false, so unknown keys are added.
            SetValueOfStringKeyDataRowValue(pKey, pDr, pTransfer, pDirectValue, false);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pTransfer">自訂轉換欄位（物件欄位、DB欄位格式）</param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, string> pTransfer)
        {
            SetValueOfStringKeyDataRowValue(pKey, pDr, pTransfer, null, false);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        /// <param name="pDirectValue">直接贈予的內容</param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr, Dictionary<string, object> pDirectValue)
        {
            SetValueOfStringKeyDataRowValue(pKey, pDr, null, pDirectValue, false);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 DataRow 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pDr">要取值的來源物件</param>
        public static void SetValueOfStringKeyDataRowValue(this Dictionary<string, object> pKey, DataRow pDr)
        {
            SetValueOfStringKeyDataRowValue(pKey, pDr, null, null, false);
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 Object 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pValue">要取值的來源物件</param>
        /// <param name="pIsNotAdd"></param>
        public static void SetValueOfStringKeyObjectValue(this Dictionary<string, object> pKey, object pValue, bool pIsNotAdd)
        {
            #region *** 參數檢查 ***

            if (pKey == null) { throw new ArgumentException("SetValueOfStringKeyObjectValue() 沒有傳入 " + "Dictionary<string, object> pKey，無法繼續作業！"); }
            if (pValue == null) { throw new ArgumentException("SetValueOfStringKeyObjectValue() 沒有傳入 " + "object pValue，無法繼續作業！"); }


            #endregion

            PropertyInfo pi = null;
            object value = null;

            // Only public properties are read. With pIsNotAdd true, a property whose name is not
            // already a key is never read at all.
            foreach (PropertyInfo item in pValue.GetType().GetProperties())
            {
                pi = item;

                if (pKey.Keys.Contains(pi.Name))
                {
                    value = pi.GetValue(pValue, null);
                    pKey[pi.Name] = value;
                }
                else
                {
                    // When adding is blocked, the getter is not called, so side effects of that
                    // getter do not happen for skipped properties.
                    if (!pIsNotAdd)
                    {
                        value = pi.GetValue(pValue, null);
                        pKey.Add(pi.Name, value);
                    }
                }
            }
        }

        /// <summary>
        /// 將值指定給 Key 為 Dictionary<string, object> ，至於 Value 則是依據傳入的 Object 內容決定
        /// </summary>
        /// <param name="pKey">要放置值的物件</param>
        /// <param name="pValue">要取值的來源物件</param>
        public static void SetValueOfStringKeyObjectValue(this Dictionary<string, object> pKey, object pValue)
        {
            SetValueOfStringKeyObjectValue(pKey, pValue, false);
        }

        /// <summary>
        /// 取得 Dictionary<TKey, TValue> 資料
        /// </summary>
        /// <typeparam name="TKey">鍵值型態</typeparam>
        /// <typeparam name="TValue">數值型態</typeparam>
        /// <param name="pDty">要取得的資料來源</param>
        /// <param name="pKey">要取得的鍵值</param>
        /// <param name="pIgnoreCase">指定大小寫是否有異</param>
        /// <returns>數值</returns>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> pDty, TKey pKey, bool pIgnoreCase)
        {
            #region *** 參數檢查 ***

            if (pDty == null) { throw new ArgumentException("GetValue() 沒有傳入 " + "Dictionary<" + typeof(TKey).ToString() + ", " + typeof(TValue).ToString() + "> pDty，無法繼續作業！"); }
            if (pKey == null) { throw new ArgumentException("GetValue() 沒有傳入 " + typeof(TKey).ToString() + " pKey，無法繼續作業！"); }

            #endregion

            // A missing key returns default(TValue). A stored null or 0 therefore looks the same
            // as an absent key.
            TValue value = default(TValue);

            // String keys are matched by a linear scan, so lookup cost grows with the dictionary
            // size.
            if (typeof(TKey) == typeof(string))
            {
                // This makes a copy of the dictionary. The original is not changed.
                Dictionary<string, TValue> dtypeNewData = pDty.ToDictionary(xKvp => xKvp.Key.ToString(), xKvp => xKvp.Value);
                string key = pKey.ToString();

                foreach (KeyValuePair<string, TValue> item in dtypeNewData)
                {
                    // When ignoring case, the first match in enumeration order wins. For example,
                    // with both "Id" and "ID" present, the one enumerated first is returned.
                    if (string.Compare(item.Key, key, pIgnoreCase) == 0)
                    {
                        value = item.Value;
                        break;
                    }
                }
            }
            else
            {
                // Asking to ignore case on a non-string key always throws, even if the key exists.
                if (pIgnoreCase) { throw new ArgumentException("參數 pIgnoreCase 只能在參數 pDty 的 Key 型態為 string 的狀況下（Dictionary<string, TValue>）被使用！"); }
                else
                {
                    if (pDty.ContainsKey(pKey)) { value = pDty[pKey]; }
                }
            }

            return value;
        }

        /// <summary>
        /// 取得 Dictionary<TKey, TValue> 資料
        /// </summary>
        /// <typeparam name="TKey">鍵值型態</typeparam>
        /// <typeparam name="TValue">數值型態</typeparam>
        /// <param name="pDty">要取得的資料來源</param>
        /// <param name="pKey">要取得的鍵值</param>
        /// <returns>數值</returns>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> pDty, TKey pKey)
        {
            return GetValue(pDty, pKey, false);
        }

        #endregion
    }
}
