using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using YAXLib;

namespace MyLibrary
{
    /// <summary>
    /// 處理 Excel 的函數
    /// </summary>
    public static class ExcelExt
    {
        #region *** 輸出函數 ***

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDs">來源資料</param>
        /// <param name="pFileName">回傳檔名（需含副檔名）</param>
        /// <param name="pIsShowHeader">是否要顯示欄位名稱</param>
        /// <param name="pIsNativeFileName">是否直接使用 FileName（true：使用 pFileName；false：pFileName_yyyy-MM-dd_HH-mm-ss_fffffff）</param>
        public static void Download(DataSet pDs, string pFileName, bool pIsShowHeader, bool pIsNativeFileName)
        {
            // HSSFWorkbook writes the legacy .xls (BIFF) format, which matches the MIME type used
            // below.
            IWorkbook workbook = new HSSFWorkbook();

            // Validation runs after the workbook is created, but nothing is written or sent until
            // every check passes.
            if (pDs == null || pDs.Tables.Count == 0)
            {
                throw new ArgumentException("沒有傳入來源資料，無法繼續作業！", "pDs");
            }
            else if (string.IsNullOrEmpty(pFileName))
            {
                throw new ArgumentException("沒有傳入下載檔名，無法繼續作業！", "pFileName");
            }

            ISheet sheet = null;
            int rowIndex = 0;
            IRow row = null;
            ICell cell = null;

            foreach (DataTable dt in pDs.Tables)
            {
                // Each DataTable becomes one sheet, named after the table.
                sheet = workbook.CreateSheet(dt.TableName);
                rowIndex = 0;

                if (pIsShowHeader)
                {
                    row = sheet.CreateRow(rowIndex);

                    foreach (DataColumn dc in dt.Columns)
                    {
                        // The cell position comes from the column's Ordinal, so header cells and
                        // data cells line up by column.
                        cell = row.CreateCell(dc.Ordinal);
                        cell.SetCellValue(dc.ColumnName);
                    }

                    rowIndex++;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    row = sheet.CreateRow(rowIndex);
                    foreach (DataColumn dc in dt.Columns)
                    {
                        // DBNull is not null, so null cells still get a cell holding DBNull's
                        // ToString(), an empty string. Every value is written as text.
                        if (dr[dc] != null)
                        {
                            cell = row.CreateCell(dc.Ordinal);

                            cell.SetCellValue(dr[dc].ToString());
                        }
                    }

                    rowIndex++;
                }
            }

            MemoryStream ms = new MemoryStream();
            workbook.Write(ms);

            string newFileName = pFileName;
            if (!pIsNativeFileName)
            {
                // The timestamp is appended to the part before the first dot. "report.xls" becomes
                // "report_<timestamp>.xls", and "a.b.xls" becomes "a_<timestamp>.b.xls". With no
                // dot, the timestamp goes at the end.
                string[] strPart = pFileName.Split(new string[] { "." }, StringSplitOptions.None);
                strPart[0] += "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_fffffff");
                newFileName = string.Join(".", strPart);
                //xxxx.xls
                //xxxx_yyyy-MM-dd_HH-mm-ss_fffffff.xls   xxxx_2013-07-23_16-56-22_0046250.xls
            }
            FileExt.OutputFile(newFileName, ms, null, "application/vnd.ms-excel");
        }

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDs">來源資料</param>
        /// <param name="pFileName">回傳檔名（需含副檔名）</param>
        /// <param name="pIsShowHeader">是否要顯示欄位名稱</param>
        public static void Download(DataSet pDs, string pFileName, bool pIsShowHeader)
        {
            Download(pDs, pFileName, pIsShowHeader, false);
        }

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDs">來源資料</param>
        /// <param name="pFileName">回傳檔名（需含副檔名）</param>
        public static void Download(DataSet pDs, string pFileName)
        {
            Download(pDs, pFileName, false);
        }

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDt">來源資料</param>
        /// <param name="pFileName">回傳檔名</param>
        /// <param name="pIsShowHeader">是否要顯示欄位名稱</param>
        /// <param name="pIsNativeFileName">是否直接使用 FileName（true：使用 pFileName；false：pFileName_yyyy-MM-dd_HH-mm-ss_fffffff）</param>
        public static void Download(DataTable pDt, string pFileName, bool pIsShowHeader, bool pIsNativeFileName)
        {
            // A copy of the table is wrapped in a new DataSet, since a table that already belongs to
            // another DataSet cannot be added to it.
            Download(new DataSet() { Tables = { pDt.Copy() } }, pFileName, pIsShowHeader, pIsNativeFileName);
        }

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDt">來源資料</param>
        /// <param name="pFileName">回傳檔名</param>
        /// <param name="pIsShowHeader">是否要顯示欄位名稱</param>
        public static void Download(DataTable pDt, string pFileName, bool pIsShowHeader)
        {
            Download(pDt, pFileName, pIsShowHeader, false);
        }

        /// <summary>
        /// 回傳使用者一個 Excel 檔
        /// </summary>
        /// <param name="pDt">來源資料</param>
        /// <param name="pFileName">回傳檔名</param>
        public static void Download(DataTable pDt, string pFileName)
        {
            Download(pDt, pFileName, false);
        }

        #endregion

        #region *** 讀取函數 ***

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pIsHasHeader">是否要將第一個 Row 視為 Header（此參數會影響 Column headers 是否為讀取自 Excel 物件 - 已實測可用）</param>
        /// <returns>轉換後的 DataSet（一個 Sheet 一個 Table，Table 名稱就是 Sheet 名稱）</returns>
        public static DataSet ToDataSet(MemoryStream pMemoryStream, bool pIsHasHeader)
        {
            // Only .xls (HSSF) content can be parsed here.
            IWorkbook book = new HSSFWorkbook(pMemoryStream);
            DataSet ds = new DataSet();
            DataTable dt = null;

            for (int i = 0; i < book.NumberOfSheets; i++)
            {
                ISheet sheet = book.GetSheetAt(i);
                dt = new DataTable(sheet.SheetName);

                #region *** 處理欄位數 ***

                // The column count is the widest row on the sheet. LastCellNum is one past the
                // last cell index, so it works directly as an exclusive bound.
                int xMax = 0;
                System.Collections.IEnumerator xRows = sheet.GetRowEnumerator();
                while (xRows.MoveNext())
                {
                    IRow row = xRows.Current as IRow;
                    xMax = row.LastCellNum > xMax ? row.LastCellNum : xMax;
                }
                // The enumerator is rewound so the data pass starts from the first physical row
                // again.
                xRows.Reset();

                #endregion

                #region *** 處理 Table 的 Columns 格式 ***

                // The header is the first physical row, which is not necessarily sheet row 0.
                IRow rowOfHeader = sheet.GetRow(sheet.FirstRowNum);

                if (pIsHasHeader)
                {
                    for (int x = 0; x < xMax; x++)
                    {
                        ICell cellHeader = rowOfHeader.GetCell(x);

                        // A header text already taken names its column by letter, as a missing cell does.
                        if (cellHeader != null && !dt.Columns.Contains(cellHeader.ToString())) { dt.Columns.Add(cellHeader.ToString()); }
                        else { dt.Columns.Add(Convert.ToChar(65 + x).ToString()); }
                    }
                    // This moves past the header row so that it is not read again as data.
                    xRows.MoveNext();
                }
                else
                {
                    for (int x = 0; x < xMax; x++)
                    {
                        dt.Columns.Add(Convert.ToChar(65 + x).ToString());
                    }
                }

                #endregion

                #region *** 處理 Table 的 Rows （程式碼看起來有一點複雜） ***

                while (xRows.MoveNext())
                {
                    IRow row = xRows.Current as IRow;

                    DataRow drTemp = dt.NewRow();
                    // Values are placed by cell index j, so row and column positions stay aligned.
                    // Missing cells stay DBNull, and every value is stored as a string.
                    for (int j = row.FirstCellNum; j < xMax; j++)
                    {
                        if (row.GetCell(j) != null)
                        {
                            drTemp[j] = row.GetCell(j).ToString();
                        }
                    }
                    dt.Rows.Add(drTemp);
                }

                #endregion

                ds.Tables.Add(dt);
            }

            return ds;
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，且第一個 Row 「不會被視為 Header」！由於不需要指定 Header Row，所以需要再自行挑選要的 Table）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataSet ToDataSet(MemoryStream pMemoryStream)
        {
            return ToDataSet(pMemoryStream, false);
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「挑選要的 Sheet」）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pSheetName">要挑選的 Sheet（使用名稱）</param>
        /// <param name="pIsHasHeader">是否要將第一個 Row 視為 Header</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream, string pSheetName, bool pIsHasHeader)
        {
            // A sheet name that is not found gives null, not an exception.
            return ToDataSet(pMemoryStream, pIsHasHeader).Tables[pSheetName];
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「挑選要的 Sheet」且第一個 Row 「不會被視為 Header」！）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pSheetName">要挑選的 Sheet（使用名稱）</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream, string pSheetName)
        {
            return ToDataTable(pMemoryStream, pSheetName, false);
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「挑選要的 Sheet」）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pSheetIndex">要挑選的 Sheet（使用索引值）</param>
        /// <param name="pIsHasHeader">是否要將第一個 Row 視為 Header</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream, int pSheetIndex, bool pIsHasHeader)
        {
            // An index past the last sheet throws IndexOutOfRangeException.
            return ToDataSet(pMemoryStream, pIsHasHeader).Tables[pSheetIndex];
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「挑選要的 Sheet」且第一個 Row 「不會被視為 Header」！）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pSheetIndex">要挑選的 Sheet（使用索引值）</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream, int pSheetIndex)
        {
            return ToDataTable(pMemoryStream, pSheetIndex, false);
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「直接挑選第 1 個 Sheet」且第一個 Row 「不會被視為 Header」！）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream)
        {
            return ToDataTable(pMemoryStream, 0, false);
        }

        /// <summary>
        /// 讀取使用者上傳的 Excel 檔（轉成 DataTable 格式，「直接挑選第 1 個 Sheet」）
        /// </summary>
        /// <param name="pMemoryStream">执行 CtlUploadAttachment1.SaveAttachment() 實的回覆值（Stream 格式）</param>
        /// <param name="pIsHasHeader">是否要將第一個 Row 視為 Header</param>
        /// <returns>轉換後的 DataTable</returns>
        public static DataTable ToDataTable(MemoryStream pMemoryStream, bool pIsHasHeader)
        {
            return ToDataTable(pMemoryStream, 0, pIsHasHeader);
        }

        #endregion

        /// <summary>
        /// 顯示給的 Excel Row/Col 索引值，要求輸出存取位置（從 0 開始！入：1, 1 出：B2、入：4, 2 出：C5）
        /// </summary>
        /// <param name="pRowIndex">Row 索引值（入：1）</param>
        /// <param name="pColumnIndex">Column 索引值（入：4）</param>
        /// <returns>存取位置（出：B2）</returns>
        public static string GetCellPositionOfExcel(int pRowIndex, int pColumnIndex)
        {
            // Both inputs are zero-based. Column 27 gives 27 / 26 = 1, which maps to 'A', and 27 %
            // 26 = 1, which maps to 'B', so the column is "AB". Row 0 prints as 1. At most two
            // letters are produced.
            int ceilValue = pColumnIndex / 26;
            int remainValue = pColumnIndex % 26;

            ceilValue = Convert.ToInt32('A') + ceilValue - 1;
            remainValue = Convert.ToInt32('A') + remainValue;
            pRowIndex++;

            // When the quotient is 0, ceilValue is 64, below 'A', so a single letter is used. For
            // example, (1, 1) gives "B2".
            if (ceilValue >= 65) { return ((char)ceilValue).ToString() + ((char)remainValue).ToString() + pRowIndex.ToString(); }
            else { return ((char)remainValue).ToString() + pRowIndex.ToString(); }
        }

        /// <summary>
        /// 取得 ExcelRow/Col 的存取值
        /// </summary>
        /// <param name="pExpress">要求輸出存取位置（入：A1、AC34、…）</param>
        /// <returns>顯示給的 Excel Row/Col 索引值（出：0, 0 或是 2, 1）</returns>
        public static ObjectExt.PositionOfRowCol GetCellPositionOfIndex(string pExpress)
        {
            ObjectExt.PositionOfRowCol data = new ObjectExt.PositionOfRowCol();

            // This accepts one or two letters, in either case, followed by a row number from 1 to
            // 99999 with no leading zero.
            Regex rx = new Regex(@"^([a-zA-Z]{1,2})([1-9][0-9]{0,4})$");
            Match mc = rx.Match(pExpress);
            if (mc.Success)
            {
                string strColumn = mc.Groups[1].Value;
                int row = mc.Groups[2].Value.GetInt();
                // 65535 is the row limit checked here, and it is enforced after the pattern has
                // matched.
                if (row > 65535) { throw new Exception("錯誤，列的個數超過 65535！"); }

                // The returned row index is zero-based, so "A1" gives row 0.
                data.Row = row - 1;

                char[] chars = strColumn.ToUpper().ToCharArray();
                Array.Reverse(chars);
                for (int i = 0; i < chars.Length; i++)
                {
                    data.Column = data.Column + (chars[i] - 65 + i) * Math.Pow(26, i).ToString().GetInt();
                }
            }
            else
            {
                throw new Exception("格式不正確，請輸入類似 A2、AC34、… 之類的格式！");
            }

            return data;
        }
    }
}
