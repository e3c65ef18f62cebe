/*
 * Declares the application's enums, plus generic helpers that convert between enum members and
 * their values. GetDataTable turns any enum into a two-column table of value text and member name,
 * writing values from 65 to 90 as letters when a char or string result is asked for. GetEnum
 * reverses that mapping by turning a single non-digit character back into its character code
 * before parsing. GetEnumValue looks a member up in the generated table and returns its value in
 * the requested type.
 */
using System;
using System.Web;
using System.Data;

namespace MyLibrary
{
    /// <summary>
    /// EnumExt 的摘要描述
    /// </summary>
    public class EnumExt
    {

        #region 宣告 enum

        /// <summary>
        /// Member names double as configuration keys: ConfigExt passes ConfigEnum values through
        /// ToString to read appSettings and connection strings, so renaming a member changes the
        /// key it reads.
        /// </summary>
        public enum ConfigEnum
        {
            OrgFullName,
            OrgShortName,
            SysName,

            SqlDbConnStr,

            CheckOverBudget,
            OverBudgetSaveFlag,

            ExcelRptPath,
            OutputRptPath,
            
            isSendMail,
            isSignFlow,

            DateCulture,

            ShowCodeStyle
        }

        public enum ControlValueType
        {
            None,
            Numeric,
            DateTime,
            Date,
            Time
        }

        /// <summary>
        /// 分配庫存的兩種方式
        /// <para>OnlyOne：僅取一筆有庫存的存放位置，每一次都固定取相同順序的第一筆</para>
        /// <para>All：取得所有有庫存的存放位置，最多不會超過每單最多（可存放）物件總數</para>
        /// </summary>
        public enum AssignValueItemEnum
        {
            OnlyOne,
            All
        }


        public enum AssignValueOrderEnum
        {
            /// <summary>
            /// 欄位 遞減
            /// </summary>
            Column__DESC,

            /// <summary>
            /// 欄位 遞增
            /// </summary>
            Column__ASC,

            /// <summary>
            /// 存放數量優先(大到小)，再依欄位 遞減
            /// <para>取完一次，取最鄰近的一筆</para>
            /// </summary>
            Column_Inc__DESC,

            /// <summary>
            /// 存放數量優先(大到小)，再依欄位 遞增
            /// <para>取完一次，取最鄰近的一筆</para>
            /// </summary>
            Column_Inc__ASC,

            /// <summary>
            /// 存放數量優先(小到大)，再依欄位 遞減
            /// <para>取完一次，取最鄰近的一筆</para>
            /// </summary>
            Column_Dec__DESC,

            /// <summary>
            /// 存放數量優先(小到大)，再依欄位 遞增
            /// <para>取完一次，取最鄰近的一筆</para>
            /// </summary>
            Column_Dec__ASC
        }

        public enum BindDDLYearRangeType
        {
            Before,
            Center,
            After
        }

        public enum ListControlDataType
        {
            YesNo,
            MaleFemale
        }
        
        #endregion

        #region static method

        /// <summary>
        /// 取得指定列舉型態的選項資料表
        /// </summary>
        /// <typeparam name="TEnum">列舉型態</typeparam>
        /// <typeparam name="TReturn">值</typeparam>
        /// <param name="pFirstFieldName">第一欄欄位名稱</param>
        /// <param name="pSecondFieldName">第二欄欄位名稱</param>
        /// <returns></returns>
        public static DataTable GetDataTable<TEnum,TReturn>(string pFirstFieldName,string pSecondFieldName)
        {
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum 必須要是列舉型態！");
            }

            var dt = new DataTable();
            var dr = default(DataRow);
            Type typeReturn = typeof(TReturn);


            if (typeReturn != typeof(int) && typeReturn != typeof(char) && typeReturn != typeof(string))
            {
                throw new ArgumentException("TReturn 必須要是 int、char 或 string 型態！");
            }

            // Columns added by name alone are string columns, so both the value and the member
            // name are stored as text.
            dt.Columns.Add(pFirstFieldName);
            dt.Columns.Add(pSecondFieldName);

            string sKey;
            int iValue;


            foreach (string sName in Enum.GetNames(typeof(TEnum)))
            {
                sKey = sName;
                // Convert.ToInt32 on the boxed enum gives its numeric value, for example 65 for a
                // member declared as 65.
                iValue = Convert.ToInt32(Enum.Parse(typeof(TEnum), sName));

                dr = dt.NewRow();
                // For int the value is always written as digits. For char or string, values 65 to
                // 90 become the matching uppercase ASCII letter and any other value stays as
                // digits: a member with value 65 is stored as "A", one with value 3 as "3".
                dr[pFirstFieldName] = typeReturn == typeof(int) ? 
                        iValue.ToString() 
                        :  (iValue>=65 && iValue <=90 ) ? ((char)iValue).ToString() :iValue.ToString();

                    
                dr[pSecondFieldName] = sName;

                dt.Rows.Add(dr);
            }

            return dt;
        }


        /// <summary>
        /// 取得指定列舉型態的選項資料表
        /// </summary>
        /// <typeparam name="TEnum">列舉型態</typeparam>
        /// <param name="pFirstFieldName">第一欄欄位名稱</param>
        /// <param name="pSecondFieldName">第二欄欄位名稱</param>
        /// <returns>
        /// 預設值為回傳 int
        /// </returns>
        public static DataTable GetDataTable<TEnum>(string pFirstFieldName, string pSecondFieldName)
        {
            return GetDataTable<TEnum, int>(pFirstFieldName, pSecondFieldName);
            
        }
        
        /// <summary>
        /// 取得指定列舉型態的選項資料表
        /// </summary>
        /// <typeparam name="TEnum">列舉型態</typeparam>
        /// <typeparam name="TReturn">值</typeparam>
        /// <returns>
        /// 預設欄位名為 value 與 text
        /// </returns>
        public static DataTable GetDataTable<TEnum,TReturn>()
        {
            // The column names default to value and text, and GetEnumValue relies on these names
            // when it filters and reads the table.
            return GetDataTable<TEnum,TReturn>("value", "text");
        }


        /// <summary>
        /// 取得指定列舉型態的選項資料表
        /// </summary>
        /// <typeparam name="TEnum">列舉型態</typeparam>
        /// <returns>
        /// 預設欄位名為 value 與 text，預設
        /// 預設值為回傳 int
        /// </returns>
        public static DataTable GetDataTable<TEnum>()
        {
            return GetDataTable<TEnum,int>();

        }

        /// <summary>
        /// 依指定列舉型態字串取得對應的列舉型態
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetEnum<T>(string value, bool ignoreCase) where T: struct,IConvertible
        {

            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T 必須要是列舉型態！");
            }

            // A null value is treated as empty, which Enum.Parse rejects, so the catch below
            // returns default(T).
            value = value ?? string.Empty;
            int ivalue;

            //如果無法轉換且字串是單一個字元，那麼直接將字元轉換
            if (!int.TryParse(value, out ivalue) && value.Length==1)
            {
                // Reverses GetDataTable's letter mapping: "A" becomes "65" and parses to the
                // member whose value is 65. A single digit such as "5" parses as an int and is
                // left alone, so it is matched by value.
                value = ((int)value[0]).ToString();
            }

            try
            {
                // Enum.Parse accepts either a member name or a numeric string; a numeric string
                // that matches no member still parses to that number rather than failing.
                return (T) Enum.Parse(typeof(T), value, ignoreCase);
            }
            catch(Exception)
            {
                // Any parse failure, such as an unknown name or empty input, returns default(T),
                // which is the enum's zero value.
                return default(T);
            }
        }


        /// <summary>
        /// 依指定列舉型態字串取得對應的列舉型態
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetEnum<T>(string value) where T : struct,IConvertible 
        {
            return GetEnum<T>(value,false);
        }
        
        /// <summary>
        /// 依指定 Enum 取的指定的 Value
        /// </summary>
        /// <typeparam name="TEnum">enum型態</typeparam>
        /// <typeparam name="TReturn">valuel型態</typeparam>
        /// <param name="pEnum"></param>
        /// <returns></returns>
        public static TReturn GetEnumValue<TEnum,TReturn>(TEnum pEnum)
        {
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("TEnum 必須要是列舉型態！");
            }

            Type typeReturn = typeof(TReturn);

            if (typeReturn != typeof(int) && typeReturn != typeof(char) && typeReturn != typeof(string))
            {
                throw new ArgumentException("TReturn 必須要是 int、char 或 string 型態！");
            }

            
            // Builds the full table on each call and then filters it by member name; the name is
            // quoted into the filter expression.
            DataTable dt = GetDataTable<TEnum, TReturn>();

            DataView dv = dt.DefaultView; 

            dv.RowFilter = "text='" + pEnum.ToString() + "'";

            if (dv.Count>0)
            {
                // The stored text is converted to TReturn with Convert.ChangeType, so "A" becomes
                // 'A' for char and "3" becomes 3 for int.
                return  (TReturn)Convert.ChangeType(dv[0]["value"], typeof(TReturn));
            }

            // Reached when no row carries the member's name, for example when the value is not
            // declared in the enum.
            return default(TReturn);


        }

        #endregion
    }
}
