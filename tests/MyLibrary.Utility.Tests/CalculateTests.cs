/*
 * AssignTotalValue writes whole shares of a total into a new Qty_Adj column: each value's whole
 * part, plus the remainder handed out in the chosen order.
 */
using System.Data;
using System.Linq;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class CalculateTests
    {
        private static DataView Shares(params decimal[] values)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Qty", typeof(decimal));
            for (int i = 0; i < values.Length; i++)
            {
                dt.Rows.Add(i, values[i]);
            }
            return dt.DefaultView;
        }

        private static decimal[] Adjusted(DataView dv)
        {
            return dv.Table.Rows.Cast<DataRow>().Select(r => (decimal)r["Qty_Adj"]).ToArray();
        }

        [Fact]
        public void TheRemainderGoesToTheLargestFractionsFirst()
        {
            DataView dv = Shares(1.2m, 2.7m, 3.5m);
            // Whole parts 1, 2, 3 sum to 6, so 8 leaves 2; by fraction descending, .7 and .5 get
            // one each: 1, 3, 4. The view's Sort is left empty.
            CalculateExt.AssignTotalValue(dv, "Qty", 8, EnumExt.AssignValueOrderEnum.Column_Dec__DESC, EnumExt.AssignValueItemEnum.All, null);
            Assert.Equal(new[] { 1m, 3m, 4m }, Adjusted(dv));
            Assert.Equal(string.Empty, dv.Sort);
        }

        [Fact]
        public void OrderingAndItemRules()
        {
            DataView dv = Shares(1.2m, 2.7m, 3.5m);
            // Total 4 gives a remainder of −2, taken one each from the largest values 3.5 and 2.7:
            // 1, 1, 2.
            CalculateExt.AssignTotalValue(dv, "Qty", 4, EnumExt.AssignValueOrderEnum.Column__DESC, EnumExt.AssignValueItemEnum.All, null);
            Assert.Equal(new[] { 1m, 1m, 2m }, Adjusted(dv));

            dv = Shares(1.7m, 2.2m, 3.5m);
            // OnlyOne gives the whole remainder 9 − 6 = 3 to the first row by ascending fraction,
            // 2.2 with .2: 1, 5, 3.
            CalculateExt.AssignTotalValue(dv, "Qty", 9, EnumExt.AssignValueOrderEnum.Column_Dec__ASC, EnumExt.AssignValueItemEnum.OnlyOne, "Id DESC");
            Assert.Equal(new[] { 1m, 5m, 3m }, Adjusted(dv));
        }
    }
}
