/*
 * Puts the library's utility extensions through one small loans table. Its rows feed a Loan
 * object, a grouping by shelf and a share-out of whole copies. That Loan then goes through an INI
 * file and into JSON and XML text. The last step runs an external program and prints what it
 * returns.
 */
using System;
using System.Data;
using System.IO;
using MyLibrary;
using MyLibrary.Plugin;

namespace UtilityExample
{
    public class Loan
    {
        public string Title { get; set; }
        public string Shelf { get; set; }
        public decimal Share { get; set; }
        public DateTime Due { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            DataTable loans = new DataTable("Loans");
            loans.Columns.Add("Title", typeof(string));
            loans.Columns.Add("Shelf", typeof(string));
            loans.Columns.Add("Share", typeof(decimal));
            // Due holds the strings returned by GetValidDateString, while Loan.Due is a DateTime.
            loans.Columns.Add("Due", typeof(string));
            // Due dates typed in the Taiwan calendar are kept as ordinary dates.
            loans.Rows.Add("Dune", "A", 1.2m, "113/03/05".GetValidDateString());
            // Taiwan-calendar years are Gregorian years minus 1911, and this date gives month and
            // day without leading zeros.
            loans.Rows.Add("Emma", "B", 2.7m, "113/4/1".GetValidDateString());
            // This date is already Gregorian, but it goes through the same call as the two rows
            // above.
            loans.Rows.Add("Ulysses", "A", 3.5m, "2024-04-20".GetValidDateString());

            Console.WriteLine("Taiwan calendar in config: " + ConfigExt.GetIsTaiwanCalendar());
            Loan first = new Loan();
            ObjectExt.SetValueByDataRowData(first, loans.Rows[0]);
            Console.WriteLine("First loan: {0} on shelf {1}, due {2:yyyy-MM-dd}", first.Title, first.Shelf, first.Due);

            // Group the loans by shelf, and list the distinct shelves.
            DataSet byShelf = DataTableExt.GroupByToDataSet(loans, new[] { "Shelf" });
            foreach (DataTable shelf in byShelf.Tables)
            {
                Console.WriteLine("{0}: {1}", shelf.TableName, shelf.GetDistinctFieldsValue(new[] { "Shelf", "Title" }, ":", ", "));
            }

            // Spread 8 whole copies over the shares, largest fractions first.
            CalculateExt.AssignTotalValue(loans.DefaultView, "Share", 8, EnumExt.AssignValueOrderEnum.Column_Dec__DESC, EnumExt.AssignValueItemEnum.All, null);
            // The shares total 7.4, so the 8 copies exceed them by 0.6.
            foreach (DataRow row in loans.Rows)
            {
                // Share_Adj, read from each row, holds the result of AssignTotalValue.
                Console.WriteLine("{0}: share {1} -> {2} copies", row["Title"], row["Share"], row["Share_Adj"]);
            }

            // Keep a loan in an INI file and read it back; show it as JSON and XML.
            string ini = Path.Combine(Path.GetTempPath(), "UtilityExample-" + Guid.NewGuid().ToString("N") + ".ini");
            IniParser.Model.IniData data = new IniParser.Model.IniData();
            IniParserExt.SetSectionByModel(data, "Loan", first);
            IniParserExt.SetIniDataToFile(ini, data);
            // A new Loan is read from the file, so the lines below show what survived the round
            // trip.
            Loan back = IniParserExt.GetSectionByModel<Loan>(IniParserExt.GetIniDataByFile(ini), "Loan");
            File.Delete(ini);
            // The format string uses a three-digit year, as Taiwan years have.
            Console.WriteLine("From INI: {0}, due {1} (Taiwan calendar)", back.Title, back.Due.ToTaiwanCalendar("yyy/MM/dd"));
            Console.WriteLine("JSON: " + JsonConvertExt.SetSerializeData(back));
            // Line breaks and double spaces are removed so the XML prints on one line.
            Console.WriteLine("XML:  " + YAXLibExt.SetSerializeData(back).Replace(Environment.NewLine, string.Empty).Replace("  ", string.Empty));

            // Run a program and take its output.
            Console.Write("Process says: " + BatchExt.Execute("/bin/echo", "done", true, false, true));
        }
    }
}
