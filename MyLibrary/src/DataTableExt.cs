/*
 * Extension and static helpers that reshape DataTable contents in place or build new tables from
 * them. InsertRows and SelectData rebuild the target by taking a Copy, clearing the rows and
 * re-importing them in a new order. RemoveRows instead deletes by position directly. CopyColumn
 * and GetDistinctFieldsValue work per row and per field list, and the DataTable overloads of
 * GetDistinctFieldsValue go through the table's DefaultView, so its current RowFilter applies.
 * GroupByToDataTable and GroupByToDataSet share one pattern: collect the distinct group keys,
 * build a column list with the group fields first, then set the source DefaultView's RowFilter
 * once per key and copy the visible rows, clearing that filter before and after.
 */
using System;
using System.Linq;
using System.Data;
using MyLibrary;

namespace MyLibrary
{
    /// <summary>
    /// DataTable Ext
    /// </summary>
    public static class DataTableExt
    {
        /// <summary>
        /// 在 pRowIndex 當下那一行之前插入(insert)數行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲插入的起始行號</param>
        /// <param name="pRowCount">欲插入的數量</param>
        /// <param name="pIsCopyRow">是否要複製該行(原始值)</param>
        public static void InsertRows(this DataTable pDataTable, int pRowIndex, int pRowCount, bool pIsCopyRow)
        {
            //參數檢核 2017/11/23 add
            pRowIndex = pRowIndex >= 0 ? pRowIndex : 0;
            // Negative index and count are clamped to 0. A count of 0 inserts nothing, yet the
            // table is still copied, cleared and refilled below.
            pRowCount = pRowCount >= 0 ? pRowCount : 0;
            //End

            if (pDataTable != null)
            {
                // The snapshot holds every row so the target can be emptied and refilled in the
                // new order. ImportRow carries over each row's current and original values and its
                // row state, rather than making it look newly added.
                DataTable lDt_Copy = pDataTable.Copy();
                pDataTable.Clear();
                // With no rows to position against, pRowIndex is ignored and pRowCount blank rows
                // are appended; pIsCopyRow has no effect here.
                if (lDt_Copy.Rows.Count == 0)
                {
                    for (int a = 1; a <= pRowCount; a++)
                    {
                        pDataTable.Rows.Add(pDataTable.NewRow());
                    }
                }
                else
                {
                    foreach (DataRow dr in lDt_Copy.Rows)
                    {
                        // New rows go before the row whose position equals pRowIndex, and that row
                        // follows at the import below. Example: rows A,B,C with index 1 and count
                        // 2 give A, blank, blank, B, C; with pIsCopyRow they give A, B, B, B, C.
                        if (lDt_Copy.Rows.IndexOf(dr) == pRowIndex)
                        {
                            for (int a = 1; a <= pRowCount; a++)
                            {
                                if (pIsCopyRow)
                                {
                                    // Each pass imports another copy of the row at pRowIndex, so
                                    // the copies sit ahead of the original.
                                    pDataTable.ImportRow(dr);
                                }
                                else
                                {
                                    pDataTable.Rows.Add(pDataTable.NewRow());
                                }
                            }
                        }
                        // Every original row is imported exactly once, in its old order, after any
                        // rows inserted ahead of it.
                        pDataTable.ImportRow(dr);
                    }
                    //2014/05/22
                    if (lDt_Copy.Rows.Count < (pRowIndex + 1))
                    {
                        // Reached when pRowIndex is at or past the old row count, so no row
                        // matched in the loop and the new rows are appended at the end instead.
                        // Example: rows A,B,C with index 5, count 2 and pIsCopyRow give A,B,C,C,C.
                        for (int a = 1; a <= pRowCount; a++)
                        {
                            if (pIsCopyRow)
                            {
                                // The last row is read again on each pass; after the first pass it
                                // is the copy just imported, which holds the same values.
                                pDataTable.ImportRow(pDataTable.Rows[pDataTable.Rows.Count - 1]);
                            }
                            else
                            {
                                pDataTable.Rows.Add(pDataTable.NewRow());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 在 pRowIndex 當下那一行之前插入(insert)數行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲插入的起始行號</param>
        /// <param name="pRowCount">欲插入的數量</param>
        public static void InsertRows(this DataTable pDataTable, int pRowIndex, int pRowCount)
        {
            // Inserts blank rows only, never a copy of the row at pRowIndex.
            pDataTable.InsertRows(pRowIndex, pRowCount, false);
        }

        /// <summary>
        /// 在 pRowIndex 當下那一行之前插入(insert)數行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲插入的起始行號</param>
        public static void InsertRows(this DataTable pDataTable, int pRowIndex)
        {
            // Inserts a single blank row before pRowIndex.
            pDataTable.InsertRows(pRowIndex, 1, false);
        }

        /// <summary>
        /// 在 pRowIndex 當下那一行之前插入(insert)一行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲插入的起始行號</param>
        /// <param name="pIsCopyRow">是否要複製該行(原始值)</param>
        public static void InsertRows(this DataTable pDataTable, int pRowIndex, bool pIsCopyRow)
        {
            // Inserts one row, either a copy of the row at pRowIndex or a blank one.
            pDataTable.InsertRows(pRowIndex, 1, pIsCopyRow);
        }

        /// <summary>
        /// 移除數行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲移除的起始行號</param>
        /// <param name="pRowCount">欲移除的數量</param>
        public static void RemoveRows(this DataTable pDataTable, int pRowIndex, int pRowCount)
        {
            //參數檢核 2017/11/23 add
            pRowIndex = pRowIndex >= 0 ? pRowIndex : 0;
            // Negative index and count are clamped to 0, so a count of 0 removes nothing.
            pRowCount = pRowCount >= 0 ? pRowCount : 0;
            //End

            if (pDataTable != null)
            {
                // Each pass removes at the same index because the rows after it shift down by one.
                // Example: rows A,B,C,D,E with index 1 and count 2 remove B and then C, leaving
                // A,D,E.
                for (int a = 1; a <= pRowCount; a++)
                {
                    // Once the index is past the last remaining row, the remaining passes do
                    // nothing, so a count larger than the rows left just stops removing.
                    if (pRowIndex <= pDataTable.Rows.Count - 1)
                    {
                        // RemoveAt takes the row out of the collection rather than marking it
                        // Deleted, so no pending deletion remains for a later update to pick up.
                        pDataTable.Rows.RemoveAt(pRowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 移除數行
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pRowIndex">欲移除的起始位址</param>
        public static void RemoveRows(this DataTable pDataTable, int pRowIndex)
        {
            // Removes one row at pRowIndex.
            pDataTable.RemoveRows(pRowIndex, 1);
        }

        /// <summary>
        /// 拷貝(不一定要是整欄)之後產生新欄位，其餘原內容值皆欲保留，
        /// 亦或需要將原來欄位名稱改為新的欄位，
        /// 再於最尾端放一欄原來的欄位，以符合舊有匯名的慣例
        /// </summary>
        /// <param name="pSourceDt">指定DataTable</param>
        /// <param name="pSourceColumn">原始欄位名稱</param>
        /// <param name="pTargetColumn">目標欄位名稱</param>
        public static void CopyColumn(this DataTable pSourceDt, string pSourceColumn, string pTargetColumn)
        {
            // Wraps the single names in one-element arrays for the array overload.
            pSourceDt.CopyColumn(new string[] { pSourceColumn }, new string[] { pTargetColumn });
        }

        /// <summary>
        /// 拷貝(不一定要是整欄)之後產生新欄位，其餘原內容值皆欲保留，
        /// 亦或需要將原來欄位名稱改為新的欄位，
        /// 再於最尾端放一欄原來的欄位，以符合舊有匯名的慣例
        /// </summary>
        /// <param name="pSourceDt">指定DataTable</param>
        /// <param name="pSourceColumn">原始欄位名稱</param>
        /// <param name="pTargetColumn">目標欄位名稱</param>
        public static void CopyColumn(this DataTable pSourceDt, string[] pSourceColumn, string[] pTargetColumn)
        {
            //參數檢核
            int lArry_SourceColumn_Count = pSourceColumn.Length;
            int lArry_TargetColumn_Count = pTargetColumn.Length;
            // Only as many pairs are handled as the shorter array has, and extra names in the
            // longer array are ignored. Example: three sources and two targets give two pairs. The
            // lengths are read before pSourceDt is checked, so a null array throws even when the
            // table is null.
            int lArry_Eech_Count = lArry_SourceColumn_Count > lArry_TargetColumn_Count ? lArry_TargetColumn_Count : lArry_SourceColumn_Count;

            // With a null table the method returns without doing anything.
            if (pSourceDt != null)
            {
                for (int i = 0; i < lArry_Eech_Count; i++)
                {
                    //1.如目標欄位並未存在，則新增此欄位(原始欄位為DataType，若原始欄位並不存在，則為預設之 System.String)
                    if (!string.IsNullOrEmpty(pTargetColumn[i]) && !(pSourceDt.Columns.Contains(pTargetColumn[i])))
                    {
                        // A new target column takes the DataType of its source when that source
                        // column exists. Otherwise Columns.Add with a name alone makes a string
                        // column. A target that already exists keeps its type, and an empty target
                        // name is skipped.
                        if (!string.IsNullOrEmpty(pSourceColumn[i]) && (pSourceDt.Columns.Contains(pSourceColumn[i])))
                        {
                            pSourceDt.Columns.Add(pTargetColumn[i], pSourceDt.Columns[pSourceColumn[i]].DataType);
                        }
                        else
                        {
                            pSourceDt.Columns.Add(pTargetColumn[i]);
                        }
                    }
                }
                //2.Round
                foreach (DataRow dr in pSourceDt.Rows)
                {
                    // Values are copied pair by pair in array order, so if one target name appears
                    // twice, the value from the later pair is what stays.
                    for (int i = 0; i < lArry_Eech_Count; i++)
                    {
                        // A pair whose source column is missing or unnamed copies nothing, so its
                        // newly added target column stays DBNull.
                        if (!string.IsNullOrEmpty(pSourceColumn[i]) && (pSourceDt.Columns.Contains(pSourceColumn[i])))
                        {
                            if (!string.IsNullOrEmpty(pTargetColumn[i]))
                            {
                                dr[pTargetColumn[i]] = dr[pSourceColumn[i]];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataView">待處理之DataView</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <param name="pFieldSeparator">欄位與欄位之間的區隔方式(空白 ' '、換行 '\r\n'...)</param>
        /// <param name="pItemSeparator">每一筆之間的區隔方式</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataView pDataView, string[] pField, string pFieldSeparator, string pItemSeparator)
        {
            //參數檢核
            pFieldSeparator = !string.IsNullOrEmpty(pFieldSeparator) ? pFieldSeparator : " ";
            // Null or empty separators fall back to a space between fields and "、" between items.
            pItemSeparator = !string.IsNullOrEmpty(pItemSeparator) ? pItemSeparator : "、";
            string lStr = string.Empty;
            DataTable lDt_Temp = null;
            // Every field name is checked before any work, and the first missing one throws a
            // plain Exception naming it.
            foreach (string xfield in pField)
            {
                if (!(pDataView.Table.Columns.Contains(xfield)))
                {
                    throw new Exception(xfield + " 欄位並不存在於此 DataView！");
                }
            }
            // ToTable with distinct set to true keeps one row per different combination of the
            // listed fields, taken from the rows the view currently shows.
            lDt_Temp = pDataView.ToTable(true, pField);
            if (lDt_Temp != null && lDt_Temp.Rows.Count > 0)
            {
                string lStrXX = string.Empty;
                foreach (DataRow dr in lDt_Temp.Rows)
                {
                    lStrXX = string.Empty;
                    foreach (string xfield in pField)
                    {
                        // A DBNull or empty value becomes an empty string through the
                        // concatenation and is skipped, so no field separator is doubled.
                        if (!string.IsNullOrEmpty(dr[xfield] + string.Empty))
                        {
                            // The field separator goes only between non-empty values. Example:
                            // fields A,B with values "x" and DBNull give "x".
                            lStrXX += (string.IsNullOrEmpty(lStrXX) ? string.Empty : pFieldSeparator) + dr[xfield] + string.Empty;
                        }
                    }
                    // Each distinct combination becomes one item. Example: combinations ("x","y")
                    // and ("z", DBNull) with the default separators give "x y、z". An empty item
                    // adds nothing when it comes first and adds a trailing separator otherwise,
                    // since the check looks only at the text built so far.
                    lStr += (string.IsNullOrEmpty(lStr) ? string.Empty : pItemSeparator) + lStrXX;
                }
            }
            // Returns an empty string when the view yields no rows.
            return lStr;
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataView">待處理之DataView</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <param name="pFieldSeparator">欄位與欄位之間的區隔方式(空白 ' '、換行 '\r\n'...)</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataView pDataView, string[] pField, string pFieldSeparator)
        {
            // The item separator falls back to "、".
            string lStr = pDataView.GetDistinctFieldsValue(pField, pFieldSeparator, null);
            return lStr;
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataView">待處理之DataView</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataView pDataView, string[] pField)
        {
            // Both separators fall back to their defaults.
            string lStr = pDataView.GetDistinctFieldsValue(pField, null, null);
            return lStr;
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <param name="pFieldSeparator">欄位與欄位之間的區隔方式(空白 ' '、換行 '\r\n'...)</param>
        /// <param name="pItemSeparator">每一筆之間的區隔方式</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataTable pDataTable, string[] pField, string pFieldSeparator, string pItemSeparator)
        {
            // Goes through DefaultView, so any RowFilter already set on it limits the rows used.
            string lStr = pDataTable.DefaultView.GetDistinctFieldsValue(pField, pFieldSeparator, pItemSeparator);
            return lStr;
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <param name="pFieldSeparator">欄位與欄位之間的區隔方式(空白 ' '、換行 '\r\n'...)</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataTable pDataTable, string[] pField, string pFieldSeparator)
        {
            // Same DefaultView path, with the default item separator.
            string lStr = pDataTable.DefaultView.GetDistinctFieldsValue(pField, pFieldSeparator, null);
            return lStr;
        }

        /// <summary>
        /// 取得欄位值，使用區隔符號
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pField">欄位名稱陣列</param>
        /// <returns>string</returns>
        public static string GetDistinctFieldsValue(this DataTable pDataTable, string[] pField)
        {
            // Same DefaultView path, with both default separators.
            string lStr = pDataTable.DefaultView.GetDistinctFieldsValue(pField, null, null);
            return lStr;
        }

        /// <summary>
        /// 依群組欄位轉換成具有群組欄位的DataTable(第一階資料普查)
        /// </summary>
        /// <param name="pDt">資料來源</param>
        /// <param name="pGroupByField">指定欄位</param>
        /// <returns>Datatable</returns>
        public static DataTable GroupByToDataTable(DataTable pDt, string[] pGroupByField)
        {
            //清除篩選條件
            pDt.DefaultView.RowFilter = string.Empty;

            //先取得群組欄位之資料，用以決定產生幾個 DataTable
            DataTable lDt_Group = pDt.DefaultView.ToTable(true, pGroupByField);
            // The result is a wide table in which each group gets its own set of columns, side by
            // side.
            DataTable lDt_Temp = new DataTable();

            //0.先建立群組欄位資訊
            DataColumn[] xColumn = new DataColumn[pDt.Columns.Count];

            // The column list puts the group fields first, then every other column in table order.
            // Each group field must name a column of pDt: for a missing name the Columns indexer
            // returns null and the next access throws.
            int nColumnIndex = 0;
            foreach (string xGroupByField in pGroupByField)
            {
                xColumn.SetValue(new DataColumn(pDt.Columns[xGroupByField].ColumnName, pDt.Columns[xGroupByField].DataType), nColumnIndex);
                nColumnIndex++;
            }

            //1.除了群組欄位資訊之外的欄位
            foreach (DataColumn dc in pDt.Columns)
            {
                // This is the LINQ array Contains, so a column is left out only when its name
                // matches a group field exactly.
                if (!pGroupByField.Contains(dc.ColumnName))
                {
                    xColumn.SetValue(new DataColumn(dc.ColumnName, dc.DataType), nColumnIndex);
                    nColumnIndex++;
                }
            }

            //2.產生欄位型態
            foreach (DataRow drTemp in lDt_Group.Rows)
            {
                foreach (DataColumn dc in xColumn)
                {
                    // Each column name gets the group's position as a suffix. Example: columns
                    // Dept, Name, Age grouped by Dept with two distinct Dept values give Dept_0,
                    // Name_0, Age_0, Dept_1, Name_1, Age_1.
                    lDt_Temp.Columns.Add(dc.ColumnName + "_" + lDt_Group.Rows.IndexOf(drTemp), dc.DataType);
                }
            }

            //3.依每個群組後放入DataTable
            int nTableX = 0;
            foreach (DataRow drTemp in lDt_Group.Rows)
            {
                // This is the source table's own DefaultView, not a new view, so the filter set
                // below changes pDt.DefaultView itself.
                DataView dvTemp = pDt.DefaultView;
                string lDvFilter_GroupBy = string.Empty;
                foreach (string xGroupByField in pGroupByField)
                {
                    // The filter compares every field as quoted text with any single quote
                    // doubled, so a value such as O'Neil stays a valid expression. A DBNull key
                    // is matched with IS NULL.
                    lDvFilter_GroupBy += (string.IsNullOrEmpty(lDvFilter_GroupBy) ? string.Empty : " AND ") + xGroupByField + (drTemp[xGroupByField] == DBNull.Value ? " IS NULL" : "='" + (drTemp[xGroupByField] + string.Empty).Replace("'", "''") + "'");
                }
                dvTemp.RowFilter = lDvFilter_GroupBy;
                // A group whose filter matches no rows writes nothing, and its columns stay DBNull
                // in every result row.
                if (dvTemp != null && dvTemp.Count > 0)
                {
                    // nColumnIndex is reused here as the row number within the group, so the i-th
                    // row of every group lands in row i of the result.
                    nColumnIndex = 0;
                    foreach (DataRowView xDrTemp in dvTemp)
                    {
                        DataRow drxx = null;
                        // Row i already exists when an earlier group had at least i+1 rows;
                        // otherwise a new row is made. The result has as many rows as the largest
                        // group. Example: groups of 3 and 1 rows give 3 result rows, and in rows 1
                        // and 2 the _1 columns stay DBNull.
                        if (nColumnIndex < lDt_Temp.Rows.Count)
                        {
                            drxx = lDt_Temp.Rows[nColumnIndex];
                        }
                        else
                        {
                            drxx = lDt_Temp.NewRow();
                        }
                        foreach (DataColumn dc in xColumn)
                        {
                            // nTableX counts groups in the same order in which step 2 walked
                            // lDt_Group, so the suffix written here matches the columns made for
                            // this group.
                            drxx[dc.ColumnName + "_" + nTableX] = xDrTemp[dc.ColumnName];
                        }
                        if (nColumnIndex >= lDt_Temp.Rows.Count)
                        {
                            // A new row is added only after its values are set, and only once.
                            lDt_Temp.Rows.Add(drxx);
                        }
                        nColumnIndex++;
                    }
                }
                nTableX++;
            }

            // Clearing the filter again leaves the source's DefaultView showing all rows; any
            // filter the caller had set was already cleared at the start.
            pDt.DefaultView.RowFilter = string.Empty;

            return lDt_Temp;
        }
        /// <summary>
        /// 依群組欄位轉換成具有群組欄位的DataSet(第二階資料普查)
        /// </summary>
        /// <param name="pDt">資料來源</param>
        /// <param name="pGroupByField">指定欄位</param>
        /// <returns>Dataset</returns>
        public static DataSet GroupByToDataSet(DataTable pDt, string[] pGroupByField)
        {
            //清除篩選條件
            pDt.DefaultView.RowFilter = string.Empty;

            //先取得群組欄位之資料，用以決定產生幾個 DataTable
            DataTable lDt_Group = pDt.DefaultView.ToTable(true, pGroupByField);
            // Here each group becomes a separate DataTable in the returned DataSet rather than a
            // set of suffixed columns.
            DataSet lDs_Temp = new DataSet();

            //0.先建立群組欄位資訊
            DataColumn[] xColumn = new DataColumn[pDt.Columns.Count];

            int nColumnIndex = 0;
            foreach (string xGroupByField in pGroupByField)
            {
                xColumn.SetValue(new DataColumn(pDt.Columns[xGroupByField].ColumnName, pDt.Columns[xGroupByField].DataType), nColumnIndex);
                nColumnIndex++;
            }

            //1.除了群組欄位資訊之外的欄位
            foreach (DataColumn dc in pDt.Columns)
            {
                if (!pGroupByField.Contains(dc.ColumnName))
                {
                    xColumn.SetValue(new DataColumn(dc.ColumnName, dc.DataType), nColumnIndex);
                    nColumnIndex++;
                }
            }

            //2.產生欄位型態
            nColumnIndex = 0;
            foreach (DataRow drTemp in lDt_Group.Rows)
            {
                // Tables are named by group position with at least two digits: table00, table01
                // and so on, with table100 following table99.
                DataTable dttemp = new DataTable("table" + nColumnIndex.ToString("00"));
                foreach (DataColumn dc in xColumn)
                {
                    // Each group table gets the reordered columns under their plain names, with no
                    // suffix.
                    dttemp.Columns.Add(dc.ColumnName, dc.DataType);
                }
                lDs_Temp.Tables.Add(dttemp);
                nColumnIndex++;
            }

            //3.依每個群組後放入DataSet
            nColumnIndex = 0;
            foreach (DataRow drTemp in lDt_Group.Rows)
            {
                // The lookup by name relies on this loop counting groups in the same order as the
                // creation loop above.
                DataTable dxx = lDs_Temp.Tables["table" + nColumnIndex.ToString("00")];

                // The same shared DefaultView as in GroupByToDataTable, with its RowFilter
                // overwritten per group.
                DataView dvTemp = pDt.DefaultView;
                string lDvFilter_GroupBy = string.Empty;

                foreach (string xGroupByField in pGroupByField)
                {
                    lDvFilter_GroupBy += (string.IsNullOrEmpty(lDvFilter_GroupBy) ? string.Empty : " AND ") + xGroupByField + (drTemp[xGroupByField] == DBNull.Value ? " IS NULL" : "='" + (drTemp[xGroupByField] + string.Empty).Replace("'", "''") + "'");
                }
                dvTemp.RowFilter = lDvFilter_GroupBy;
                if (dvTemp != null && dvTemp.Count > 0)
                {
                    foreach (DataRowView xDrTemp in dvTemp)
                    {
                        // Every filtered row becomes a new row in its group's table, in the order
                        // the view presents them.
                        DataRow drxx = dxx.NewRow();
                        foreach (DataColumn dc in xColumn)
                        {
                            drxx[dc.ColumnName] = xDrTemp[dc.ColumnName];
                        }
                        dxx.Rows.Add(drxx);
                    }
                }
                nColumnIndex++;
            }

            // Same reset of the shared filter as in GroupByToDataTable.
            pDt.DefaultView.RowFilter = string.Empty;

            return lDs_Temp;
        }

        /// <summary>
        /// 取得欄位型態，若系統本身沒有該型態，則將其設為 System.String
        /// </summary>
        /// <param name="pDataColumn">指定之DataColumn</param>
        /// <returns>Type</returns>
        public static Type GetTypeByDataColumn(this DataColumn pDataColumn)
        {
            Type lType = null;
            Type lType_Temp = pDataColumn.DataType;
            bool lIsAllowDBNull = pDataColumn.AllowDBNull;
            // Maps a column type to a CLR type. Long stays long, int and short widen to int,
            // decimal, double and float all map to decimal, and DateTime stays DateTime. Each of
            // these becomes Nullable when the column allows DBNull. Example: a double column with
            // AllowDBNull gives Nullable<decimal>.
            if (lType_Temp == typeof(long))
            {
                lType = lIsAllowDBNull ? typeof(Nullable<long>) : typeof(long);
            }
            else if ((lType_Temp == typeof(int) || lType_Temp == typeof(short)))
            {
                if (lIsAllowDBNull)
                {
                    lType = typeof(Nullable<int>);
                }
                else
                {
                    lType = typeof(int);
                }
            }
            else if ((lType_Temp == typeof(decimal) || lType_Temp == typeof(double) || lType_Temp == typeof(float)))
            {
                if (lIsAllowDBNull)
                {
                    lType = typeof(Nullable<decimal>);
                }
                else
                {
                    lType = typeof(decimal);
                }
            }
            else if ((lType_Temp == typeof(DateTime)))
            {
                if (lIsAllowDBNull)
                {
                    lType = typeof(Nullable<DateTime>);
                }
                else
                {
                    lType = typeof(DateTime);
                }
            }
            else
            {
                // Any other type, including bool, byte and Guid, maps to string whatever
                // AllowDBNull says.
                lType = typeof(string);
            }
            return lType;
        }

        /// <summary>
        /// 選取資料與排序
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pFilterExpression">Filter條件</param>
        /// <param name="pSort">Sort規則</param>
        /// <param name="pRecordStates">Data型態(AddNew、CurrentRows、Modify、...)</param>
        public static void SelectData(DataTable pDataTable, string pFilterExpression, string pSort, DataViewRowState pRecordStates)
        {
            //Sort若是：Select不具篩選功能，只有排序功能，以欄位名稱為依歸，加上 ASC(升冪) 或 DESC(降冪)

            if (pDataTable != null)
            {
                // The table is rebuilt from a snapshot, so rows that Select does not return are
                // gone from pDataTable afterwards, not merely hidden as a view filter would leave
                // them.
                DataTable lDt_Copy = pDataTable.Copy();
                pDataTable.Clear();
                // A null filter selects all rows in the given states, and a null sort keeps
                // Select's default order. The sort text takes column names, each with ASC or DESC.
                DataRow[] lArDr_Temp = lDt_Copy.Select(pFilterExpression, pSort, pRecordStates);
                // An empty selection leaves pDataTable with its columns but no rows.
                if (lArDr_Temp.Length > 0)
                {
                    foreach (DataRow dr in lArDr_Temp)
                    {
                        // Rows are re-imported in the order Select returned them.
                        pDataTable.ImportRow(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Data排序
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pSort">Sort規則</param>
        public static void SortData(DataTable pDataTable, string pSort)
        {
            // Reorders all current rows and keeps every one of them.
            SelectData(pDataTable, null, pSort, DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// Data篩選
        /// </summary>
        /// <param name="pDataTable">待處理之DataTable</param>
        /// <param name="pFilterExpression">Filter條件</param>
        public static void FilterData(DataTable pDataTable, string pFilterExpression)
        {
            // Keeps only the current rows that match the filter, in Select's default order.
            SelectData(pDataTable, pFilterExpression, null, DataViewRowState.CurrentRows);
        }

        private static void SetColumnValue(this DataTable pDataTable, string pExpression)
        {
            //參數檢核
            if (pDataTable == null)
            {
                throw new ArgumentNullException("pDataTable");
            }
            if (string.IsNullOrEmpty(pExpression))
            {
                throw new ArgumentNullException("pExpression");
            }
        }



    }
}
