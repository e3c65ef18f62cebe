/*
 * Spreads a target total over the rows of a DataView or an array of DataRows, one whole unit at a
 * time. AssignTotalValue adds three helper columns per value column (whole part, fractional part,
 * adjusted value), sorts the view to pick which rows come first, and adds or subtracts 1 per row,
 * cycling through the rows until the whole-unit gap is closed. The two AssignRemainder overloads
 * run the same cycling step for a positive remainder only.
 */
using System;
using System.Linq;
using System.Data;

namespace MyLibrary
{
    /// <summary>
    /// 計算用途函數集合
    /// </summary>
    public static class CalculateExt
    {
        /// <summary>
        /// 指定好欄位的值以後，重新依據傳入的 pTotalValue 來增加計算 pColumnName 欄位的數值，使得 pDv 的 pColumnName 欄位總合等於 pTotalValue
        /// </summary>
        /// <param name="pDv">要未併計算的來源</param>
        /// <param name="pColumnName">要計算的欄位名稱（資料型態：int ; decimal）</param>
        /// <param name="pTotalValue">要計算的總數</param>
        /// <param name="pAssignValueOrderEnum">要增加 pColumnName 數值的時候的判斷依據</param>
        /// <param name="pAssignValueItemEnum">要增加 pColumnName 數值的時候的分配要求</param>
        /// <param name="pOrderText">要增加 pColumnName 數值的時候的額外判斷依據（補滿缺少的餘數）</param>
        public static void AssignTotalValue(DataView pDv, string pColumnName, decimal pTotalValue, EnumExt.AssignValueOrderEnum pAssignValueOrderEnum, EnumExt.AssignValueItemEnum pAssignValueItemEnum, string pOrderText)
        {
            // Sum of the whole parts of every row; the gap to pTotalValue is what gets spread.
            decimal xTotalValue = 0;
            decimal remainder = 0;
            // The source column is never changed; the redistributed result is left in the _Adj
            // column.
            string xColumnName_Int = pColumnName + "_Int";
            string xColumnName_Dec = pColumnName + "_Dec";
            string xColumnName_Adj = pColumnName + "_Adj";

            #region *** 加上三個無作用欄位 ***
            // The Contains checks let the method run again on the same table without a
            // duplicate-column error.
            if (!pDv.Table.Columns.Contains(xColumnName_Int)) { pDv.Table.Columns.Add(xColumnName_Int, typeof(decimal)); }
            if (!pDv.Table.Columns.Contains(xColumnName_Dec)) { pDv.Table.Columns.Add(xColumnName_Dec, typeof(decimal)); }
            if (!pDv.Table.Columns.Contains(xColumnName_Adj)) { pDv.Table.Columns.Add(xColumnName_Adj, typeof(decimal)); }
            #endregion

            #region *** 設定初值 ***

            foreach (DataRowView item in pDv)
            {
                xTotalValue += item[pColumnName].ToString().GetInt();
                item[xColumnName_Int] = item[pColumnName].ToString().GetInt();
                // The fractional part kept here is only used as a sort key by the Column_Dec
                // orders.
                item[xColumnName_Dec] = item[pColumnName].ToString().GetDecimal() - item[pColumnName].ToString().GetInt();
                item[xColumnName_Adj] = item[pColumnName].ToString().GetInt();
            }

            #endregion

            #region *** 依據要求排序 ***
            // The sort must be set before the loop below, because pDv[index] then reads rows in
            // sorted order; pOrderText is appended as a tie-breaker.
            if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column__DESC) { pDv.Sort = pColumnName + " DESC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }
            else if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column__ASC) { pDv.Sort = pColumnName + " ASC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }
            else if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column_Inc__DESC) { pDv.Sort = xColumnName_Int + " DESC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }
            else if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column_Inc__ASC) { pDv.Sort = xColumnName_Int + " ASC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }
            else if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column_Dec__DESC) { pDv.Sort = xColumnName_Dec + " DESC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }
            else if (pAssignValueOrderEnum == EnumExt.AssignValueOrderEnum.Column_Dec__ASC) { pDv.Sort = xColumnName_Dec + " ASC" + (!string.IsNullOrEmpty(pOrderText) ? ", " + pOrderText : string.Empty); }

            // The sign of the remainder picks +1 or -1 below; its size sets the number of steps.
            remainder = pTotalValue - xTotalValue;
            #endregion

            #region 將餘數補滿
            int index = 0;
            int xSelectIndex = 0;
            // One step per whole unit: a remainder of 2.5 gives index 0 and 1, so only 2 units
            // move and the fraction is not spread.
            for (index = 0; index <= Math.Abs(remainder) - 1; index++)
            {
                DataRowView drv = null;
                // With OnlyOne, every unit lands on the first row of the sorted view.
                if (pAssignValueItemEnum == EnumExt.AssignValueItemEnum.All) { drv = pDv[xSelectIndex]; }
                else if (pAssignValueItemEnum == EnumExt.AssignValueItemEnum.OnlyOne) { drv = pDv[0]; }

                if (remainder > 0) { drv[xColumnName_Adj] = (drv[xColumnName_Adj].ToString().GetDecimal()) + 1; }
                else if (remainder < 0) { drv[xColumnName_Adj] = (drv[xColumnName_Adj].ToString().GetDecimal()) - 1; }

                // Round-robin over the rows. With 3 rows and 5 units, the index runs 0,1,2,0,1, so
                // the rows get 2, 2 and 1 units. A single row stays at index 0.
                if (pDv.Count == 1 || xSelectIndex % (pDv.Count - 1) == 0 && xSelectIndex != 0) { xSelectIndex = 0; } else { xSelectIndex++; }
            }
            #endregion

            #region *** Sort ***
            // Drops the sort applied above, so the caller's view is not left ordered by the helper
            // columns.
            pDv.Sort = string.Empty;
            #endregion
        }

        /// <summary>
        /// 指定好欄位的值以後，重新依據傳入的 pRemainder 來增加計算 pColumnName 欄位的數值
        /// </summary>
        /// <param name="pRemainder">要計算的餘數</param>
        /// <param name="pDv">要未併計算的來源</param>
        /// <param name="pColumnName">要計算的欄位名稱（資料型態：int ; decimal）</param>
        [Obsolete("測試中，請勿使用！")]
        public static void AssignRemainder(decimal pRemainder, DataView pDv, string pColumnName)
        {
            string xColumnName_Int = pColumnName + "_Int";
            string xColumnName_Dec = pColumnName + "_Dec";
            string xColumnName_Adj = pColumnName + "_Adj";

            // Add is unconditional here, so these columns must not exist yet. With no type given,
            // they are string columns.
            pDv.Table.Columns.Add(xColumnName_Int);
            pDv.Table.Columns.Add(xColumnName_Dec);
            pDv.Table.Columns.Add(xColumnName_Adj);

            #region *** 設定初值 ***

            foreach (DataRowView item in pDv)
            {
                item[xColumnName_Int] = item[pColumnName].ToString().GetInt();
                item[xColumnName_Dec] = item[pColumnName].ToString().GetDecimal() - item[pColumnName].ToString().GetInt();
                item[xColumnName_Adj] = item[pColumnName].ToString().GetInt();
            }

            #endregion

            #region 將餘數補滿
            int index = 0;
            int xSelectIndex = 0;
            // A zero or negative pRemainder runs no steps; only positive amounts are spread.
            for (index = 0; index <= pRemainder - 1; index++)
            {
                DataRowView drv = pDv[xSelectIndex];
                drv[xColumnName_Adj] = drv[xColumnName_Adj].ToString().GetDecimal() + 1;
                // Same cycling as in AssignTotalValue, but in the view's current order, with no
                // sort applied.
                if (pDv.Count == 1 || xSelectIndex % (pDv.Count - 1) == 0 && xSelectIndex != 0) { xSelectIndex = 0; } else { xSelectIndex++; }
            }
            #endregion
        }

        /// <summary>
        /// 指定好欄位的值以後，重新依據傳入的 remainder 來增加計算 columnName 欄位的數值
        /// </summary>
        /// <param name="remainder">要計算的餘數</param>
        /// <param name="drs">要計算的來源</param>
        /// <param name="columnName">要增減的欄位名稱（資料型態：int ; decimal）</param>
        [Obsolete("測試中，請勿使用！")]
        public static void AssignRemainder(decimal remainder, DataRow[] drs, string columnName)
        {
            #region 將餘數補滿

            int index = 0;
            int xSelectIndex = 0;
            for (index = 0; index <= remainder - 1; index++)
            {
                // Unlike the DataView version, this adds straight to the named column of the rows
                // passed in.
                drs[xSelectIndex][columnName] = drs[xSelectIndex][columnName].ToString().GetDecimal() + 1;
                if (drs.Count() == 1 || xSelectIndex % (drs.Count() - 1) == 0 && xSelectIndex != 0) { xSelectIndex = 0; } else { xSelectIndex++; }
            }

            #endregion
        }
    }
}
