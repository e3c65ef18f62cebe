/*
 * Tests ObjectExt, DataRowExt and the dictionary extensions, which copy values by name between
 * objects, DataRows and string-keyed dictionaries and convert types on the way. Book's property
 * types differ from BookTable's column types (short against int, double against decimal), so every
 * copy between them needs a conversion. Loan adds an enum, a Guid and a getter-only property, to
 * check that types are kept and that unsettable members are passed over.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class MappingTests
    {
        public class Book
        {
            public long Id { get; set; }
            public string Title { get; set; }
            public short Copies { get; set; }
            public double Price { get; set; }
            public DateTime? Due { get; set; }
        }

        public class Loan
        {
            public DayOfWeek Day { get; set; }
            public Guid Key { get; set; }
            public string Title { get; set; }
            public int Letters => Title.Length;
        }

        private static DataTable BookTable()
        {
            DataTable dt = new DataTable("Book");
            dt.Columns.Add("Id", typeof(long));
            dt.Columns.Add("Title", typeof(string));
            dt.Columns.Add("Copies", typeof(int));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("Due", typeof(DateTime));
            return dt;
        }

        [Fact]
        public void ObjectsDataRowsAndDictionariesMapIntoEachOther()
        {
            // 5000000000 is beyond the int range, so Id has to travel as a long without being
            // narrowed.
            Book source = new Book { Id = 5000000000L, Title = "Dune", Copies = 3, Price = 9.5, Due = new DateTime(2024, 3, 5) };

            Book copy = new Book();
            // The map limits the copy to Title and Copies, so Due keeps its null.
            ObjectExt.SetValue(copy, source, new Dictionary<string, string> { { "Title", "Title" }, { "Copies", "Copies" } });
            Assert.Equal("Dune", copy.Title);
            Assert.Equal((short)3, copy.Copies);
            Assert.Null(copy.Due);

            // The column for the DateTime? property is expected to take the underlying DateTime
            // type.
            DataTable dt = new[] { source }.ToDataTable();
            Assert.Equal(typeof(DateTime), dt.Columns["Due"].DataType);

            DataRow row = BookTable().NewRow();
            // The double Price lands in a decimal column as 9.5m, and the long Id lands unchanged.
            ObjectExt.SetValue(row, source);
            Assert.Equal(9.5m, row["Price"]);
            Assert.Equal(5000000000L, row["Id"]);

            Book fromRow = new Book();
            // The last dictionary gives Copies as the string "4". It is expected to win over the
            // row's 3 and become a short, while Price goes back from decimal to double.
            ObjectExt.SetValueByDataRowData(fromRow, row, null, new Dictionary<string, string> { { "Copies", "4" } });
            Assert.Equal(9.5, fromRow.Price);
            Assert.Equal((short)4, fromRow.Copies);
            Assert.Equal(new DateTime(2024, 3, 5), fromRow.Due);

            Book fromDict = new Book();
            // These keys differ from the property names in case. With true they are expected to
            // match, and "12.25" is parsed to a double.
            fromDict.SetValueByDictData(new Dictionary<string, object> { { "title", "Emma" }, { "price", "12.25" } }, true);
            Assert.Equal("Emma", fromDict.Title);
            Assert.Equal(12.25, fromDict.Price);

            Dictionary<string, object> dict = new Dictionary<string, object> { { "Title", null } };
            // Only keys already present get filled: the dictionary keeps its single Title entry,
            // and GetValue with true finds it under "title".
            dict.SetValueOfStringKeyObjectValue(source, true);
            Assert.Single(dict);
            Assert.Equal("Dune", dict.GetValue("title", true));
        }

        [Fact]
        public void ObjectsCopiedByNameKeepTheirTypesAndSkipReadOnlyProperties()
        {
            // A new Guid can't equal the default, so matching Key values show the copy took place.
            Loan source = new Loan { Day = DayOfWeek.Friday, Key = Guid.NewGuid(), Title = "Dune" };
            Loan copy = new Loan();

            // Letters has only a getter, so the copy has to skip it and not throw.
            ObjectExt.SetValue(copy, source);

            Assert.Equal((source.Day, source.Key, "Dune"), (copy.Day, copy.Key, copy.Title));
        }

        [Fact]
        public void DataRowCopyKeepsNullsWhereTheColumnAllowsThem()
        {
            DataTable dt = BookTable();
            DataRow source = dt.Rows.Add(1L, "Dune", DBNull.Value, 1m, DBNull.Value);
            DataRow target = dt.NewRow();
            target["Copies"] = 8;

            // The source's DBNull values are expected to overwrite the preset 8 and to fill Due,
            // because both columns allow nulls. The override gives Price as "2.5", stored as 2.5m.
            DataRowExt.SetValue(target, source, new Dictionary<string, object> { { "Price", "2.5" } });

            Assert.Equal("Dune", target["Title"]);
            Assert.Equal(DBNull.Value, target["Copies"]);
            Assert.Equal(DBNull.Value, target["Due"]);
            Assert.Equal(2.5m, target["Price"]);
        }

        [Fact]
        public void MissingSourcesAreRejected()
        {
            // The cast to object selects the object-source overload.
            Assert.Throws<ArgumentNullException>(() => ObjectExt.SetValue(new Book(), (object)null, null, null));
            Assert.Throws<ArgumentException>(() => DataRowExt.SetValue(BookTable().NewRow(), null));
            Assert.Throws<ArgumentException>(() => new Dictionary<string, object>().SetValueOfStringKeyObjectValue(null));
            // A case-insensitive lookup is refused for keys that aren't strings.
            Assert.Throws<ArgumentException>(() => new Dictionary<int, string> { { 1, "a" } }.GetValue(1, true));
            // An empty array gives a table with no columns.
            Assert.Empty(new Book[0].ToDataTable().Columns);
        }
    }
}
