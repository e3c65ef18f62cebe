/*
 * Exercises DataTableExt on a three-row Loans table rebuilt per test: inserting and removing rows,
 * copying a column, joining distinct values, grouping into tables or one wide table, and sorting
 * or filtering in place.
 */
using System;
using System.Data;
using System.Linq;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class DataTableTests
    {
        private static DataTable Loans()
        {
            DataTable dt = new DataTable("Loans");
            dt.Columns.Add("Shelf", typeof(string));
            dt.Columns.Add("Title", typeof(string));
            dt.Columns.Add("Qty", typeof(int));
            dt.Rows.Add("A", "Dune", 3);
            dt.Rows.Add("B", "Emma", 1);
            dt.Rows.Add("A", "Ulysses", 2);
            return dt;
        }

        private static string Titles(DataTable dt)
        {
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["Title"] + string.Empty));
        }

        [Fact]
        public void TablesAreReshapedAndQueried()
        {
            DataTable dt = Loans();
            // With true the row at index 1 is copied in at that position, giving Emma twice.
            dt.InsertRows(1, true);
            Assert.Equal("Dune,Emma,Emma,Ulysses", Titles(dt));
            dt.RemoveRows(1, 1);
            // After one row at index 1 is removed, an index past the end appends a blank row,
            // shown as an empty trailing title.
            dt.InsertRows(9, 1);
            Assert.Equal("Dune,Emma,Ulysses,", Titles(dt));
            dt.RemoveRows(3);

            dt.CopyColumn("Qty", "QtyCopy");
            Assert.Equal(typeof(int), dt.Columns["QtyCopy"].DataType);
            Assert.Equal(3, dt.Rows[0]["QtyCopy"]);

            // Each distinct row's fields are joined with a space, and the rows with the default
            // separator.
            Assert.Equal("A Dune、B Emma、A Ulysses", dt.GetDistinctFieldsValue(new[] { "Shelf", "Title" }));
            Assert.Equal("A|B", dt.GetDistinctFieldsValue(new[] { "Shelf" }, null, "|"));

            DataSet groups = DataTableExt.GroupByToDataSet(dt, new[] { "Shelf" });
            Assert.Equal(2, groups.Tables.Count);
            Assert.Equal("Dune,Ulysses", Titles(groups.Tables["table00"]));
            // Each group gets its own columns suffixed with its index (A 0, B 1) and rows are
            // positions within a group: row 0 holds Dune and Emma, row 1 Ulysses with DBNull for
            // B's shorter group.
            DataTable wide = DataTableExt.GroupByToDataTable(dt, new[] { "Shelf" });
            Assert.Equal(2, wide.Rows.Count);
            Assert.Equal("Emma", wide.Rows[0]["Title_1"]);
            Assert.Equal(DBNull.Value, wide.Rows[1]["Title_1"]);
            Assert.Equal(3, dt.DefaultView.Count);

            // Sorting and filtering change the table's own rows, since Titles reads Rows directly.
            DataTableExt.SortData(dt, "Qty DESC");
            Assert.Equal("Dune,Ulysses,Emma", Titles(dt));
            DataTableExt.FilterData(dt, "Shelf = 'A'");
            Assert.Equal("Dune,Ulysses", Titles(dt));
            Assert.Equal(typeof(int?), dt.Columns["Qty"].GetTypeByDataColumn());
        }

        [Fact]
        public void RowsWithoutAGroupKeyFormTheirOwnGroup()
        {
            DataTable dt = Loans();
            dt.Rows.Add(DBNull.Value, "Persuasion", 4);
            // A DBNull shelf forms a third group, table02 and the _2 columns.
            Assert.Equal("Persuasion", Titles(DataTableExt.GroupByToDataSet(dt, new[] { "Shelf" }).Tables["table02"]));
            Assert.Equal("Persuasion", DataTableExt.GroupByToDataTable(dt, new[] { "Shelf" }).Rows[0]["Title_2"]);
        }

        [Fact]
        public void OutOfRangeArgumentsAndUnknownFields()
        {
            DataTable dt = Loans();
            // Negative or out-of-range positions and counts leave the table unchanged, while on an
            // empty table any index inserts the given count.
            dt.InsertRows(-4, -1);
            dt.RemoveRows(7, 2);
            Assert.Equal("Dune,Emma,Ulysses", Titles(dt));

            DataTable empty = Loans().Clone();
            empty.InsertRows(5, 2);
            Assert.Equal(2, empty.Rows.Count);

            Assert.Equal(string.Empty, empty.Clone().GetDistinctFieldsValue(new[] { "Shelf" }));
            // An unknown field throws with its name in the message; an unknown filter column
            // throws EvaluateException.
            Exception ex = Assert.ThrowsAny<Exception>(() => dt.GetDistinctFieldsValue(new[] { "Author" }));
            Assert.Contains("Author", ex.Message);
            Assert.ThrowsAny<EvaluateException>(() => DataTableExt.FilterData(dt, "Author = 1"));
        }
    }
}
