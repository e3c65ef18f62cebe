/*
 * Checks ExcelExt against .xls workbooks that NPOI builds in memory. The checks cover reading a
 * sheet, chosen by name or by index, into a DataTable with or without a header row, and converting
 * between zero-based row and column indexes and A1-style addresses. Workbook lays out one
 * three-row, two-column sheet at a chosen first column, so tests can see how empty leading columns
 * and repeated headers come out. Each test builds its own stream, so no test shares state with
 * another.
 */
using System;
using System.Data;
using System.IO;
using MyLibrary;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class ExcelTests
    {
        // An .xls made with NPOI: the sheet's cells start at the given column.
        private static MemoryStream Workbook(int pFirstColumn, string pSecondHeader = "Qty")
        {
            IWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Books");
            // Row 0 holds the headers. Passing "Title" as pSecondHeader makes the two header cells
            // the same.
            string[][] cells = { new[] { "Title", pSecondHeader }, new[] { "Dune", "3" }, new[] { "Emma", "1" } };
            for (int r = 0; r < cells.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < cells[r].Length; c++)
                {
                    // The offset leaves the columns before pFirstColumn with no cells: with 1, the
                    // data lands in B and C and A stays empty.
                    row.CreateCell(pFirstColumn + c).SetCellValue(cells[r][c]);
                }
            }
            // The bytes are copied into a new stream whose position is 0, so the reader starts at
            // the beginning and not at the end, where writing left the position.
            MemoryStream written = new MemoryStream();
            book.Write(written);
            return new MemoryStream(written.ToArray());
        }

        [Fact]
        public void SheetsAreReadBackAndCellsAddressed()
        {
            DataTable dt = ExcelExt.ToDataTable(Workbook(0), "Books", true);
            Assert.Equal(new[] { "Title", "Qty" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal("Emma", dt.Rows[1]["Title"]);
            Assert.Equal("3", dt.Rows[0]["Qty"]);

            // With no header flag, columns are expected to be named by letter, and all three sheet
            // rows, the header included, count as data.
            DataTable noHeader = ExcelExt.ToDataTable(Workbook(0));
            Assert.Equal("A", noHeader.Columns[0].ColumnName);
            Assert.Equal(3, noHeader.Rows.Count);

            // Both arguments are zero-based. Row 4 is the fifth row, and column 27 is the 28th
            // column, AB (26 + 2), giving AB5.
            Assert.Equal("B2", ExcelExt.GetCellPositionOfExcel(1, 1));
            Assert.Equal("AB5", ExcelExt.GetCellPositionOfExcel(4, 27));
            // The parse is expected to accept lower case and return zero-based values: "ab2" gives
            // row 1, column 27.
            ObjectExt.PositionOfRowCol position = ExcelExt.GetCellPositionOfIndex("ab2");
            Assert.Equal(1, position.Row);
            Assert.Equal(27, position.Column);
        }

        [Fact]
        public void ASheetStartingPastColumnAKeepsItsColumns()
        {
            // The empty column A is kept as column 0 holding DBNull, so "Title" is at index 1.
            DataTable dt = ExcelExt.ToDataTable(Workbook(1), 0, true);
            Assert.Equal("Title", dt.Columns[1].ColumnName);
            Assert.Equal("Dune", dt.Rows[0]["Title"]);
            Assert.Equal(DBNull.Value, dt.Rows[0][0]);
        }

        [Fact]
        public void ARepeatedHeaderNamesItsColumnByLetter()
        {
            DataTable dt = ExcelExt.ToDataTable(Workbook(0, "Title"), "Books", true);
            Assert.Equal(new[] { "Title", "B" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
            Assert.Equal("3", dt.Rows[0]["B"]);
        }

        [Fact]
        public void BadAddressesSheetsAndStreamsAreRefused()
        {
            // The letters have to come before the digits.
            Assert.Throws<Exception>(() => ExcelExt.GetCellPositionOfIndex("2B"));
            // The message is expected to name 65535 as the row limit that 70000 passes.
            Exception tooFar = Assert.Throws<Exception>(() => ExcelExt.GetCellPositionOfIndex("A70000"));
            Assert.Contains("65535", tooFar.Message);
            // An absent sheet name gives null instead of throwing.
            Assert.Null(ExcelExt.ToDataTable(Workbook(0), "Loans", true));
            Assert.ThrowsAny<Exception>(() => ExcelExt.ToDataSet(new MemoryStream(new byte[] { 1, 2, 3 })));
        }
    }
}
