using static MyLibrary.Interface.IEqualityComparerIP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace MyLibrary
{
   public static class ObjectExt
   {
      #region SetValueByDictData
      /// <summary>
      /// <para>自 pValue 根據 pKey 的 propertyName 取出值後，設定給 pKey 相對應的 property，兩者有關聯時才會設定。</para>
      /// <para>注意：</para>
      /// <para>1. pKey 的 property 類型會依據其型態轉換，不是轉換的話，會依據型別自動設定預設值。</para>
      /// <para>2. 在 pValue 查不到與 pKey 的 property Name相同的 key 會自動略過。</para>
      /// </summary>
      /// <param name="pIgnoreCase">是否忽略大小寫，true 代表忽略大小寫，false 反之</param>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDictData<TValue>()")]
      public static void SetValueByDictData(object pKey, Dictionary<string, string> pValue, bool pIgnoreCase)
      {
         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         if (pValue == null)
         {
            throw new ArgumentNullException(nameof(pValue));
         }

         PropertyInfo lPropKey;
         string lObjValue;
         object lValue;
         foreach (var vItem in pKey.GetType().GetProperties())
         {
            lPropKey = vItem;
            // With pIgnoreCase false the comparer passed is null, so Contains falls back to the
            // default ordinal comparison and a key such as "name" will not match property "Name".
            if (pValue.Keys.Contains(lPropKey.Name, pIgnoreCase ? new StringCaseInsensitiveComparer() : null))// 在 pValue 查得到資料
            {
               lObjValue = pValue.GetValue<string, string>(lPropKey.Name, pIgnoreCase);
               lValue = GetDataByType(lObjValue, lPropKey.PropertyType);
               // A null conversion result is skipped, so a nullable or string property keeps its
               // current value when the dictionary holds null for it. This differs from the
               // DataRow and object overloads, which assign the null.
               if (lValue != null)
               {
                  lPropKey.SetValue(pKey, lValue, null);
               }
            }
         }
      }

      /// <summary>
      /// <para>自 pValue 根據 pKey 的 propertyName 取出值後，設定給 pKey 相對應的 property，兩者有關聯時才會設定。</para>
      /// <para>注意：</para>
      /// <para>1. pKey 的 property 類型會依據其型態轉換，不是轉換的話，會依據型別自動設定預設值。</para>
      /// <para>2. 在 pValue 查不到與 pKey 的 property Name相同的 key 會自動略過。</para>
      /// </summary>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDictData<TValue>()")]
      public static void SetValueByDictData<TValue>(object pKey, Dictionary<string, string> pValue)
      {
         SetValueByDictData(pKey, pValue, false);
      }
      #endregion SetValueByDictData


      #region SetValue(object in DataRow)
      /// <summary>
      /// 直接透過兩個 Object 的對等 property 的 value 來直接給值，並自動根據 pKey property 的型態來轉換成所需的資料。
      /// </summary>
      /// <remarks>
      /// 此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()
      /// </remarks>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()")]
      public static void SetValue(object pKey, DataRow pDr, Dictionary<string, string> pTransfer, Dictionary<string, string> pDirectValue)
      {
         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         if (pDr == null)
         {
            throw new ArgumentNullException(nameof(pDr));
         }

         object lData = null;
         if (pTransfer != null)
         {
            PropertyInfo lPropKey;
            string lNameKey, lNameValue;
            object lDataTemp;
            foreach (var vItem in pTransfer)
            {
               lNameKey = vItem.Key;
               lNameValue = vItem.Value;
               lPropKey = pKey.GetType().GetProperty(lNameKey);
               if (lPropKey != null && pDr.Table.Columns.Contains(lNameValue))
               {
                  // DBNull in the cell becomes null here. GetDataByType then gives non-nullable
                  // targets their default, for example 0 or false.
                  lDataTemp = pDr[lNameValue] != System.DBNull.Value ? pDr[lNameValue] : null;
                  lData = GetDataByType(lDataTemp, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
         else
         {
            PropertyInfo lPropKey;
            string lName;
            object lDataTemp;
            foreach (var vItem in pKey.GetType().GetProperties())
            {
               lPropKey = vItem;
               lName = vItem.Name;
               if (pDr.Table.Columns.Contains(lName))
               {
                  lDataTemp = pDr[lName] != System.DBNull.Value ? pDr[lName] : null;
                  lData = GetDataByType(lDataTemp, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }

         // Direct values are applied after the row copy, so a key present in both overrides the
         // value taken from the row.
         if (pDirectValue != null)
         {
            PropertyInfo lPropKey;
            string lNameKey, lValue;
            foreach (var vItem in pDirectValue)
            {
               lNameKey = vItem.Key;
               lValue = vItem.Value;
               lPropKey = pKey.GetType().GetProperty(lNameKey);
               if (lPropKey != null)
               {
                  lData = GetDataByType(lValue, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
      }

      /// <summary>
      /// 直接透過兩個 Object 的對等 property 的 value 來直接給值，並自動根據 pKey property 的型態來轉換成所需的資料。
      /// </summary>
      /// <remarks>此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()</remarks>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()")]
      public static void SetValue(object pKey, DataRow pDr, Dictionary<string, string> pTransfer)
      {
         SetValue(pKey, pDr, pTransfer, null);
      }

      /// <summary>
      /// 直接透過兩個 Object 的對等 property 的 value 來直接給值，並自動根據 pKey property 的型態來轉換成所需的資料。
      /// </summary>
      /// <remarks>此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()</remarks>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDataRowData()")]
      public static void SetValue(object pKey, DataRow pDr)
      {
         SetValue(pKey, pDr, null, null);
      }
      #endregion SetValue(DataRow)


      #region SetValue(object in Dictionary)

      /// <summary>
      /// <para>直接透過兩個 Object 的對等 property 的 value 來直接給值，並自動根據 pKey property 的型態來轉換成所需的資料，</para>
      /// <para></para>
      /// <para>此函式 v2019.08.27.01 版後，已不需要再輸入 pValue 參數。</para>
      /// </summary>
      /// <remarks>此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDictData()</remarks>
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValueByDictData()", true)]// 自 v2021.01.06 起使用 Obsolete 宣告不再使用此函數
      public static void SetValue(object pKey, Dictionary<string, string> pValue)
      {
         SetValueByDictData(pKey, pValue, false);
      }
      #endregion SetValue(Dictionary)

      #region SetValue(Dictionary) 【原址在 DictionaryExt】
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.DictionaryExt.SetValueOfStringKeyObjectValue()，注意：pIsMerge 對應到新函數的 pIsNotAdd 其含意是相反地！！", true)]
      public static void SetValue(this Dictionary<string, object> pKey, object pValue, bool pIsMerge)
      {
         // The old pIsMerge flag has the opposite meaning of pIsNotAdd, hence the negation.
         pKey.SetValueOfStringKeyObjectValue(pValue, !pIsMerge);// !newFn(pIsNotAdd) => oldFn(pIsMerge)
      }
      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.DictionaryExt.SetValueOfStringKeyObjectValue()，注意：pIsMerge 對應到新函數的 pIsNotAdd 其含意是相反地！！", true)]
      public static void SetValue(this Dictionary<string, object> pKey, object pValue)
      {
         pKey.SetValueOfStringKeyObjectValue(pValue);// 為了與舊函數完整相容，所以預設 pIsNotAdd = true => oldFn(pIsMerge) = false
      }
      #endregion SetValue(Dictionary)

      #region SetValue
      /// <summary>
      /// 直接透過兩個 Object 的對等 property 的 value 來直接給值，
      /// 並自動根據 pKey property 的型態來轉換成所需的資料。
      /// </summary>
      /// <param name="pKey">資料接收類別</param>
      /// <param name="pValue">資料來源類別</param>
      /// <param name="pTransfer">將 pKey 的 key 與 pValue 的 key 進行對應。採 Dictionary<主類別的欄位, 要找取的類別欄位> 組成。</param>
      /// <param name="pDirectValue">直接自訂給值的資料。採 Dictionary<主類別的欄位, 要給的值> 組成，需求是 string 的型態。</param>
      public static void SetValue(object pKey, object pValue, Dictionary<string, string> pTransfer = null, Dictionary<string, object> pDirectValue = null)
      {
         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         if (pValue == null)
         {
            throw new ArgumentNullException(nameof(pValue));
         }

         PropertyInfo lPropKey;
         PropertyInfo lPropValue;
         object lData;
         // When pTransfer is given, only the mapped pairs are copied, and the same-name matching
         // in the else branch does not run. A mapping whose property is missing on either side is
         // skipped.
         if (pTransfer != null)
         {
            foreach (var vItem in pTransfer)
            {
               lPropKey = pKey.GetType().GetProperty(vItem.Key);
               lPropValue = pValue.GetType().GetProperty(vItem.Value);
               if (lPropKey != null && lPropValue != null)
               {
                  lData = lPropValue.GetValue(pValue, null);
                  lData = GetDataByType(lData, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
         else
         {
            // Without a mapping, every settable public property of pKey that has a same-named
            // property on pValue is copied. Properties pValue lacks are left unchanged.
            foreach (var vItem in pKey.GetType().GetProperties())
            {
               lPropValue = pValue.GetType().GetProperty(vItem.Name);
               if (lPropValue != null && vItem.CanWrite)
               {
                  lData = lPropValue.GetValue(pValue, null);
                  lData = GetDataByType(lData, vItem.PropertyType);
                  vItem.SetValue(pKey, lData, null);
               }
            }
         }
         // The direct values are applied last, so they override anything copied from pValue,
         // whether by pTransfer or by name.
         if (pDirectValue != null)
         {
            // 這裡是用 pKey 值來作為直接自訂給值的一方 is Object Copy
            foreach (var vItem in pDirectValue)
            {
               lPropKey = pKey.GetType().GetProperty(vItem.Key);
               if (lPropKey != null)
               {
                  lData = vItem.Value;
                  lData = GetDataByType(lData, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
      }

      [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.ObjectExt.SetValue()")]
      public static void SetValue(object pKey, object pValue)
      {
         SetValue(pKey, pValue, null, null);
      }

      public static void SetValueByDataRowData(object pKey, DataRow pDr, Dictionary<string, string> pTransfer, Dictionary<string, string> pDirectValue)
      {
         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         if (pDr == null)
         {
            throw new ArgumentNullException(nameof(pDr));
         }

         object lData = null;
         if (pTransfer != null)
         {
            PropertyInfo lPropKey;
            string lNameKey, lNameValue;
            object lDataTemp;
            foreach (var vItem in pTransfer)
            {
               lNameKey = vItem.Key;
               lNameValue = vItem.Value;
               lPropKey = pKey.GetType().GetProperty(lNameKey);
               if (lPropKey != null && pDr.Table.Columns.Contains(lNameValue))
               {
                  lDataTemp = pDr[lNameValue] != System.DBNull.Value ? pDr[lNameValue] : null;
                  lData = GetDataByType(lDataTemp, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
         else
         {
            PropertyInfo lPropKey;
            string lName;
            object lDataTemp;
            foreach (var vItem in pKey.GetType().GetProperties())
            {
               lPropKey = vItem;
               lName = vItem.Name;
               if (pDr.Table.Columns.Contains(lName))
               {
                  lDataTemp = pDr[lName] != System.DBNull.Value ? pDr[lName] : null;
                  lData = GetDataByType(lDataTemp, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }

         // Direct values run after the row or mapping copy, so they win on any property both of
         // them set.
         if (pDirectValue != null)
         {
            PropertyInfo lPropKey;
            string lNameKey, lValue;
            foreach (var vItem in pDirectValue)
            {
               lNameKey = vItem.Key;
               lValue = vItem.Value;
               lPropKey = pKey.GetType().GetProperty(lNameKey);
               if (lPropKey != null)
               {
                  lData = GetDataByType(lValue, lPropKey.PropertyType);
                  lPropKey.SetValue(pKey, lData, null);
               }
            }
         }
      }
      public static void SetValueByDataRowData(object pKey, DataRow pDr, Dictionary<string, string> pTransfer)
      {
         SetValueByDataRowData(pKey, pDr, pTransfer, null);
      }
      public static void SetValueByDataRowData(object pKey, DataRow pDr)
      {
         SetValueByDataRowData(pKey, pDr, null, null);
      }
      #endregion Value


      #region SetValue
      /// <summary>
      /// 自 Object 根據 DataRow name 取出值後，設定給 DataRow 中相對應的 field，兩者有關聯時才會設定。
      /// 注意：聯集的 Field，型態轉換會依據 object 型態及 DataRow 型態進行轉換，然而 null 值會轉為 DBNull.Value。
      /// </summary>
      public static void SetValue(DataRow pDr, object pKey)
      {
         if (pDr == null)
         {
            throw new ArgumentNullException(nameof(pDr));
         }

         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         PropertyInfo lPropKey;
         object lData;
         Type lType;
         foreach (var vItem in pKey.GetType().GetProperties())
         {
            lPropKey = vItem;
            if (pDr.Table.Columns.Contains(lPropKey.Name))
            {
               lData = lPropKey.GetValue(pKey, null);
               // The conversion target is the column's type, not the property's type, so a string
               // property can still fill a numeric column.
               lType = pDr.Table.Columns[lPropKey.Name].GetTypeByDataColumn();
               lData = GetDataByType(lData, lType);
               // The result is stored as DBNull.Value rather than null, because a DataRow field
               // uses DBNull.Value to mean missing.
               lData = lData != null ? lData : System.DBNull.Value;
               pDr[lPropKey.Name] = lData;
            }
         }
      }
      #endregion SetValue

      #region GetDataByType
      /// <summary>
      /// <para>1. 依據指定的型態轉換其資料型態類型。
      /// ,</para>
      /// </summary>
      public static object GetDataByType(this object pValue, Type pType)
      {
         // DBNull is turned into null first; otherwise its ToString() would flow through as a
         // string value instead of being treated as missing data.
         pValue = pValue != System.DBNull.Value ? pValue : null;// 避免不小心將 DBNull 值一起被轉成 string 値
         object lData = null;
         // Non-nullable numeric targets map null to 0, while the nullable branches below leave
         // null as null. Whole numbers are read as decimal and truncated, then converted to pType.
         if (pType == typeof(long) || pType == typeof(int) || pType == typeof(short))
         {
            lData = Convert.ChangeType(decimal.Truncate((pValue ?? 0).ToString().GetDecimal()), pType);
         }
         else if (pType == typeof(long?) || pType == typeof(int?) || pType == typeof(short?))
         {
            if (pValue != null)
            {
               lData = Convert.ChangeType(decimal.Truncate(pValue.ToString().GetDecimal()), Nullable.GetUnderlyingType(pType));
            }
         }
         else if (pType == typeof(decimal) || pType == typeof(double) || pType == typeof(float))
         {
            lData = Convert.ChangeType((pValue ?? 0M).ToString().GetDecimal(), pType);
         }
         else if (pType == typeof(decimal?) || pType == typeof(double?) || pType == typeof(float?))
         {
            if (pValue != null)
            {
               lData = Convert.ChangeType(pValue.ToString().GetDecimal(), Nullable.GetUnderlyingType(pType));
            }
         }
         else if (pType == typeof(DateTime))
         {
            // A null value for a non-nullable DateTime becomes default(DateTime), which is
            // round-tripped through its string form before GetDateTime parses it back.
            object lDataTemp = pValue ?? default(DateTime);
            lData = lDataTemp.ToString().GetDateTime();
         }
         else if (pType == typeof(DateTime?))
         {
            if (pValue != null)
            {
               lData = pValue.ToString().GetDateTime();
            }
         }
         else if (pType == typeof(bool))
         {
            // A null value for a non-nullable bool becomes false, passed as the text of false into
            // GetBoolean.
            string lValueTemp = (pValue ?? false).ToString();
            lData = lValueTemp.GetBoolean();
         }
         else if (pType == typeof(bool?))
         {
            if (pValue != null)
            {
               lData = pValue.ToString().GetBoolean();
            }
         }
         else
         {
            // Any type not listed above receives the value itself when it is already of that type
            // (an enum, a Guid or another class), else the value's ToString() text, or null when
            // the value is null.
            if (pValue != null)
            {
               lData = pType.IsInstanceOfType(pValue) ? pValue : pValue.ToString();
            }
         }
         return lData;
      }
      #endregion GetDataByType

      #region "將物件中的每個資料清空 【v2021.05.20.02】"
      public static void SetValueClear(object pObj)
      {
         if (pObj == null)
         {
            // The null check throws ArgumentException instead of ArgumentNullException, unlike the
            // other entry points; callers catching by type should be aware of this.
            throw new ArgumentException($@"{nameof(ObjectExt.SetValueClear)}() 沒有傳入 Object {nameof(pObj)}，無法繼續作業！");
         }
         PropertyInfo lPropInfo;
         foreach (var vItem in pObj.GetType().GetProperties())
         {
            lPropInfo = vItem;
            // This writes null into every public property. For a non-nullable value type such as
            // int, reflection stores the default value, for example 0. A property with no setter
            // makes the loop throw.
            lPropInfo.SetValue(pObj, null, null);
         }
      }
      #endregion "將物件中的每個資料清空 【v2021.05.20.02】"
      #region "針對 DataTable 的 pValue 的型態為泛型之往來轉換 【v2018.09.03.01】"
      #region SetValueByDictData
      /// <summary>
      /// <para>自 pValue 根據 pKey 的 propertyName 取出值後，設定給 pKey 相對應的 property，兩者有關聯時才會設定。</para>
      /// <para>注意：1. pKey 的 property 類型會依據其型態轉換，不是轉換的話，會依據型別自動設定預設值。</para>
      /// <para>2. 在 pValue 查不到與 pKey 的 property Name相同的 key 會自動略過。</para>
      /// </summary>
      /// <param name="pIgnoreCase">是否忽略大小寫，true 代表忽略大小寫，false 反之</param>
      public static void SetValueByDictData<TValue>(this object pKey, Dictionary<string, TValue> pValue, bool pIgnoreCase)
      {
         if (pKey == null)
         {
            throw new ArgumentNullException(nameof(pKey));
         }

         if (pValue == null)
         {
            throw new ArgumentNullException(nameof(pValue));
         }

         PropertyInfo lPropKey;
         TValue lTypeSource;
         object lValue;
         foreach (var vItem in pKey.GetType().GetProperties())
         {
            lPropKey = vItem;
            // The key test and the GetValue call both use the same pIgnoreCase flag, so a key
            // found here is also looked up the same way.
            if (pValue.Keys.Contains(lPropKey.Name, pIgnoreCase ? new StringCaseInsensitiveComparer() : null))// 在 pValue 查得到資料
            {
               lTypeSource = pValue.GetValue(lPropKey.Name, pIgnoreCase);
               lValue = GetDataByType(lTypeSource, lPropKey.PropertyType);
               // As in the string overload, a null conversion result leaves the property untouched
               // rather than clearing it.
               if (lValue != null)
               {
                  lPropKey.SetValue(pKey, lValue, null);
               }
            }
         }
      }

      /// <summary>
      /// <para>自 pValue 根據 pKey 的 propertyName 取出值後，設定給 pKey 相對應的 property，兩者有關聯時才會設定。</para>
      /// <para>注意：1. pKey 的 property 類型會依據其型態轉換，不是轉換的話，會依據型別自動設定預設值。</para>
      /// <para>2. 在 pValue 查不到與 pKey 的 property Name相同的 key 會自動略過。</para>
      /// </summary>
      public static void SetValueByDictData<TValue>(object pKey, Dictionary<string, TValue> pValue)
      {
         SetValueByDictData<TValue>(pKey, pValue, false);
      }
      #endregion SetValueByDictData
      #endregion "針對 DataTable 的 pValue 的型態為泛型之往來轉換 【v2018.09.03.01】"

      #region class

      public class PositionOfRowCol
      {
         private int _Row;
         private int _Column;
         public int Row
         {
            get { return _Row; }
            set { _Row = value; }
         }
         public int Column
         {
            get { return _Column; }
            set { _Column = value; }
         }
      }
      #region YMD Class
      /// <remarks>
      /// 請先依據 MSDN DateTime 文章的 Custom Format，
      /// 並對照此類別成員的定義，查看是否已經有類別成員可以使用。
      /// 再者，請注意大小寫的使用方法與所需取得的內容不同，相當重要。
      /// </remarks>
      /// <example>
      /// 根據 MSDN DateTime 文章的 Custom Format ，
      /// 梢微介紹下列幾種特別的時間格式成分的功能：
      /// <para />
      /// y       YY  YYY       YYYY === 年份
      /// M       MM  MMM MMMM       === 月份
      /// d       dd  ddd dddd       === 天數
      /// h       HH  hh             === 時數
      /// m       mm                 === 分鐘數
      /// s       ss                 === 秒數
      /// t             tt           === 上下午 AM/PM
      /// z       zz  zzz            === 時區 Z  Zone
      /// f    ff ... fffffff        === 毫秒數
      /// </example>
      public class YMD
      {
         private string _SourDateTimeString;
         private DateTime? _SourDateTimeNullable;
         private DateTime _SourDateTime;
         private bool _IsValid = false;
         private string[] _MonthNames = new string[]
         {
            "" ,"一月" ,"二月" ,"三月" ,"四月" ,"五月" ,"六月" ,"七月" ,"八月" ,"九月" ,"十月" ,"十一月" ,"十二月"
         };
         private string[] _DayNamesAbbr = new string[]
         {
            "日", "一", "二", "三", "四", "五", "六"
         };
         private string[] _DayNames = new string[]
         {
            "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六"
         };
         /// <summary>
         /// An unparseable string leaves IsValid false, and every formatting property then returns
         /// null. DateInfo and TimeInfo are snapshots taken here, built from those properties.
         /// </summary>
         public YMD(string pDateTimeString)
         {
            _SourDateTimeString = pDateTimeString;
            _SourDateTimeNullable = _SourDateTimeString.GetDateTimeNullable();
            if (_SourDateTimeNullable.HasValue)
            {
               _SourDateTime = _SourDateTimeNullable.Value;
               _IsValid = true;
            }
            // Values are copied into DateInfo now, so later changes to the properties are not
            // reflected. DateInfo has a public setter, so it can also be replaced from outside.
            DateInfo = new DateObj
            {
               yyyy = yyyy,
               yy = yy,
               YYY = YYY,
               MMM = MMM,
               MM = MM,
               M = M,
               DDDD = DDDD,
               DDD = DDD,
               DD = DD,
               D = D
            };
            TimeInfo = new TimeObj
            {
               HH24 = HH,
               H24 = H,
               HH = HH,
               H = H,
               HH12 = hh,
               H12 = h,
               hh = hh,
               h = h,
               mm = mm,
               m = m,
               ss = ss,
               s = s,
               fff = fff,
               TT = TT
            };
         }
         public bool IsValid
         {
            get { return _IsValid; }
         }
         /// <summary>
         /// pDateTimeString 日期資訊
         /// </summary>
         public DateObj DateInfo { get; set; }
         /// <summary>
         /// pDateTimeString 時間資訊
         /// </summary>
         public TimeObj TimeInfo { get; set; }
         /// <summary>
         /// 年(4碼，如 2011)
         /// </summary>
         public string yyyy
         {
            get { return IsValid ? _SourDateTime.Year.ToString("0000") : null; }
         }
         /// <summary>
         /// 年(2碼，如 11)
         /// </summary>
         public string yy
         {
            get { return IsValid ? (_SourDateTime.Year % 100).ToString("00") : null; }
         }
         /// <summary>
         /// 年(3位數以台灣民國年為基準~如97，不足補0，如099)
         /// </summary>
         /// <remarks>
         /// <para>需注意 year 值轉出三碼後，再次轉回 int 值來使用，</para>
         /// <para>因為有可能會被以為是民國七年， 097 轉出的值會被 int.Parse 視為 97</para>
         /// </remarks>
         public string YYY
         {
            // Gives the ROC year as Western year minus 1911, padded to three digits: 2008 gives
            // "097" and 2011 gives "100". Years before 1912 produce zero or a negative number.
            get { return IsValid ? (_SourDateTime.Year - 1911).ToString("000") : null; }
         }
         /// <summary>
         /// 取出月份(中文)
         /// </summary>
         public string MMM
         {
            // Index 0 is an empty placeholder, so Month values 1 to 12 index the names directly.
            get { return IsValid ? _MonthNames[_SourDateTime.Month] : null; }
         }
         /// <summary>
         /// 月(取出2碼)
         /// </summary>
         public string MM
         {
            get { return IsValid ? _SourDateTime.Month.ToString("00") : null; }
         }
         /// <summary>
         /// 月
         /// </summary>
         public string M
         {
            get { return IsValid ? _SourDateTime.Month.ToString() : null; }
         }
         /// <summary>
         /// 星期(完整顯示)
         /// </summary>
         public string DDDD
         {
            // DayOfWeek counts Sunday as 0, which matches the order of the name arrays.
            get { return IsValid ? _DayNames[(int)_SourDateTime.DayOfWeek].ToString() : null; }
         }
         /// <summary>
         /// 星期(簡短顯示)
         /// </summary>
         public string DDD
         {
            get { return IsValid ? _DayNamesAbbr[(int)_SourDateTime.DayOfWeek].ToString() : null; }
         }
         /// <summary>
         /// 日(2碼)
         /// </summary>
         public string DD
         {
            get { return IsValid ? _SourDateTime.Day.ToString("00") : null; }
         }
         /// <summary>
         /// 日(1碼)
         /// </summary>
         public string D
         {
            get { return IsValid ? _SourDateTime.Day.ToString() : null; }
         }
         /// <summary>
         /// 時(24 小時制，2碼)
         /// </summary>
         public string HH
         {
            get { return IsValid ? _SourDateTime.Hour.ToString("00") : null; }
         }
         /// <summary>
         /// 時(24 小時制，1碼)
         /// </summary>
         public string H
         {
            get { return IsValid ? _SourDateTime.Hour.ToString("0") : null; }
         }
         /// <summary>
         /// 時(12 小時制，2碼)
         /// </summary>
         public string hh
         {
            // Hour 0 and hour 12 map to 12 and the other hours use Hour mod 12. For example, 13:00
            // gives "01" and 00:00 gives "12".
            get { return IsValid ? (_SourDateTime.Hour % 12 == 0 ? 12 : _SourDateTime.Hour % 12).ToString("00") : null; }
         }
         /// <summary>
         /// 時(12 小時制，1碼)
         /// </summary>
         public string h
         {
            get { return IsValid ? (_SourDateTime.Hour % 12 == 0 ? 12 : _SourDateTime.Hour % 12).ToString("0") : null; }
         }
         /// <summary>
         /// 分(2碼)
         /// </summary>
         public string mm
         {
            get { return IsValid ? _SourDateTime.Minute.ToString("00") : null; }
         }
         /// <summary>
         /// 分(1碼)
         /// </summary>
         public string m
         {
            get { return IsValid ? _SourDateTime.Minute.ToString("0") : null; }
         }
         /// <summary>
         /// 秒(2碼)
         /// </summary>
         public string ss
         {
            get { return IsValid ? _SourDateTime.Second.ToString("00") : null; }
         }
         /// <summary>
         /// 秒(1碼)
         /// </summary>
         public string s
         {
            get { return IsValid ? _SourDateTime.Second.ToString("0") : null; }
         }
         /// <summary>
         /// 毫秒(3碼)
         /// </summary>
         public string fff
         {
            get { return IsValid ? _SourDateTime.Millisecond.ToString("000") : null; }
         }
         /// <summary>
         /// 上下午(國字顯示)
         /// </summary>
         public string TT
         {
            // Hour / 12 is 1 for hours 12 to 23, so noon counts as 下午.
            get { return IsValid ? (_SourDateTime.Hour / 12) == 1 ? "下午" : "上午" : null; }
         }
         
         [Obsolete("依據 MSDN 的慣用寫法，應該要用小寫 y 來表示，請使用 yyyy")]
         public string YYYY
         {
            get { return IsValid ? _SourDateTime.Year.ToString() : null; }
         }

         /// <summary>
         /// 取出 年、月、日 -> 予以 separator 連結 (西元年部份，若覺得會有不符的虞慮，請在建構子增列參數)
         /// </summary>
         /// <param name="pseparator">間隔符號</param>
         public string GetYYYYMMDD(string pseparator)
         {
            pseparator = !string.IsNullOrEmpty(pseparator) ? pseparator : string.Empty;
            // Null is returned only when all three parts are empty, which happens when the date is
            // not valid. Otherwise the parts are joined.
            if (!(string.IsNullOrEmpty(yyyy)
                && string.IsNullOrEmpty(MM)
                && string.IsNullOrEmpty(DD)))
            {
               return string.Join(pseparator, new string[]{ yyyy, MM, DD });
            }
            return null;
        }

         /// <summary>
         /// 取出 年、月、日 -> 予以 / separator 連結 (西元年部份，若覺得會有不符的虞慮，請在建構子增列參數)
         /// </summary>
         public string GetYYYYMMDD()
         {
            return GetYYYYMMDD("/");
         }

         /// <summary>
         /// <para>取出 年、月、日 -> 予以 separator 連結 (民國年部份)</para>
         /// <para>-> 西元轉民國後，年剩 3 碼，因為 Visual Studio 以數字當做開頭的變數為非法變數，</para>
         /// <para>故此不另外設定變數，直接讀取 YYY 的變數內容即可。</para>
         /// </summary>
         public string GetYYYMMDD(string pseparator)
         {
            pseparator = !string.IsNullOrEmpty(pseparator) ? pseparator : string.Empty;
            // The empty check reads the DateInfo snapshot, but the join reads the live YYY, MM and
            // DD properties.
            if (!(string.IsNullOrEmpty(DateInfo.YYY)
                && string.IsNullOrEmpty(DateInfo.MM)
                && string.IsNullOrEmpty(DateInfo.DD)))
            {
               return string.Join(pseparator, new string[]{ YYY, MM, DD });
            }
            return null;
        }

         /// <summary>
         /// <para>取出 年、月、日 -> 予以 / separator 連結 (民國年部份)</para>
         /// <para>-> 西元轉民國後，年剩 3 碼，因為 Visual Studio 以數字當做開頭的變數為非法變數，</para>
         /// <para>故此不另外設定變數，直接讀取 YYY 的變數內容即可。</para>
         /// </summary>
         public string GetYYYMMDD()
         {
            return GetYYYMMDD("/");
         }

         /// <summary>
         /// <para>指定將日期轉成如 040 年 01 月 01 日的日期表達形式</para>
         /// </summary>
         public string GetTaiwainDate()
         {
            // Output looks like "100 年 01 月 01 日" for 2011-01-01.
            if (!(string.IsNullOrEmpty(DateInfo.YYY)
                 && string.IsNullOrEmpty(DateInfo.MM)
                 && string.IsNullOrEmpty(DateInfo.DD)))
            {
               return string.Format("{0} 年 {1} 月 {2} 日", DateInfo.YYY, DateInfo.MM, DateInfo.DD);
            }
            return null;
        }

         /// <summary>
         /// 依據 ConfigExt.GetIsTaiwanCalendar() 參數來決定要傳回甚麼年份類型
         /// </summary>
         /// <param name="pseparator">間隔符號</param>
         public string GetYYYYMMDDByConfig(string pseparator)
         {
            // The calendar style is read from configuration on each call, so the same instance can
            // return different formats if that setting changes.
            if (ConfigExt.GetIsTaiwanCalendar())
            {
               return GetYYYMMDD(pseparator);
            }
            else
            {
               return GetYYYYMMDD(pseparator);
            }
         }

         /// <summary>
         /// 依據 ConfigExt.GetIsTaiwanCalendar() 參數來決定要傳回甚麼年份類型
         /// </summary>
         public string GetYYYYMMDDByConfig()
         {
            return GetYYYYMMDDByConfig("/");
         }

         /// <summary>
         /// <para>回傳目前使用的日期物件的值</para>
         /// </summary>
         public DateTime? ToDateTime()
         {
            // This returns null when the constructor could not parse the input string.
            return _SourDateTimeNullable;
         }
      }
      #endregion YMD Class
      #region DateObj Class
      public class DateObj
      {
         public string yyyy { get; set; }
         public string yy { get; set; }
         public string YYY { get; set; }
         public string MMM { get; set; }
         public string MM { get; set; }
         public string M { get; set; }
         public string DDDD { get; set; }
         public string DDD { get; set; }
         public string DD { get; set; }
         public string D { get; set; }
      }
      #endregion DateObj Class
      #region TimeObj Class
      public class TimeObj
      {
         public string HH24 { get; set; }
         public string H24 { get; set; }
         public string HH { get; set; }
         public string H { get; set; }
         public string HH12 { get; set; }
         public string H12 { get; set; }
         public string hh { get; set; }
         public string h { get; set; }
         public string mm { get; set; }
         public string m { get; set; }
         public string ss { get; set; }
         public string s { get; set; }
         public string fff { get; set; }
         public string TT { get; set; }
      }
      #endregion TimeObj Class
      #endregion  class
   }
}
