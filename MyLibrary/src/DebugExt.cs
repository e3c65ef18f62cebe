/*
 * Renders debug output directly onto the current ASP.NET page by inserting controls at the top of
 * its form. ShowData is the public entry. It sends a DataTable to a GridView renderer, whose row
 * handler marks DBNull cells with an asterisk, and sends anything else to a literal that shows the
 * value's text. Nothing happens when the current handler is not a Page. TestObject and the two
 * factory methods supply sample data for trying these renderers.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Data;

namespace MyLibrary
{
    /// <summary>
    /// 用在 Debug 模式
    /// </summary>
    public static class DebugExt
    {
        #region static method

        /// <summary>
        /// 在網頁最上方顯示 DataTable 結果
        /// </summary>
        /// <param name="pDt"></param>
        private static void ShowDtData(this DataTable pDt)
        {
            var page = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;

            if (page != null)
            {
                Panel panel = new Panel();


                GridView o = new GridView();

                o.Caption = pDt.TableName;
                o.ToolTip = "* 表示 DBNull";

                // The handler is attached before binding, so it runs for every row while
                // BindContainer binds the table.
                o.RowDataBound += new GridViewRowEventHandler(ShowDtData_oGridView_RowDataBound);


                panel.Controls.Add(o);
                panel.Controls.Add(new WebControl(HtmlTextWriterTag.Br));

                // Inserting at index 0 places the panel first in the form, so output from a later
                // call appears above output from an earlier one.
                page.Form.Controls.AddAt(0, panel);
                o.BindContainer(pDt);
            }
        }

        /// <summary>
        /// 用來顯示 DataTable 結果之 GridView 的 RowDataBound 函式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void ShowDtData_oGridView_RowDataBound(
            object sender, GridViewRowEventArgs e)
        {
            GridView gv = sender as GridView;

            // Only data rows carry a DataRowView; header and footer rows are skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = e.Row.DataItem as DataRowView;

                foreach (TableCell tc in e.Row.Cells)
                {
                    // The cell index is used as the column index. This holds while the grid
                    // auto-generates one column per table column in table order, as it does here
                    // with no columns defined.
                    int index = e.Row.Cells.GetCellIndex(tc);

                    // DBNull cells would otherwise render blank and look like empty strings; the
                    // asterisk matches the grid's tooltip.
                    if (drv[index] == DBNull.Value)
                    {
                        tc.Text = "*";
                    }
                }
            }
        }

        /// <summary>
        /// 快速顯示 DataTable 與其他變數
        /// </summary>
        /// <param name="pObject"></param>
        public static void ShowData(object pObject)
        {
            var page = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;

            if (page != null)
            {
                // A DataTable goes to the grid renderer; anything else, including null, is shown
                // as text.
                if (pObject is DataTable)
                {
                    ShowDtData(pObject as DataTable);
                }
                else
                {
                    ShowScalarData(pObject);
                }
            }
        }

        /// <summary>
        /// 快速顯示一般變數
        /// </summary>
        /// <param name="pObject"></param>
        private static void ShowScalarData(object pObject)
        {

            var page = System.Web.HttpContext.Current.Handler as System.Web.UI.Page;


            if (page != null)
            {

                Panel panel = new Panel();


                LiteralControl o = new LiteralControl();


                panel.Controls.Add(o);
                panel.Controls.Add(new WebControl(HtmlTextWriterTag.Br));

                page.Form.Controls.AddAt(0, panel);

                if (pObject != null)
                {

                    // Spaces become &nbsp; and newlines become <br /> so the text keeps its layout
                    // in HTML, which would otherwise collapse whitespace.
                    o.Text = pObject.ToString().ReplaceAll(" ", "&nbsp;").ReplaceAll(Environment.NewLine, "<br />");

                }
                else
                {
                    // A null value gets fixed text so it shows up rather than as an empty line.
                    o.Text = "null值";
                }
            }
        }

        #endregion

        /// <summary>
        /// 測試物件
        /// </summary>
        public class TestObject
        {
            /// <summary>
            /// Backing fields for the single-letter properties. The nullable trio e, f and g lets
            /// tests show how null values render.
            /// </summary>
            private string m_String;
            private int m_Int32;
            private decimal m_Decimal;
            private DateTime m_DateTime;

            private int? m_NullableInt32;
            private decimal? m_NullableDecimal;
            private DateTime? m_NullableDateTime;

            public string a { get => m_String; set => m_String = value; }
            public int b { get => m_Int32; set => m_Int32 = value; }
            public decimal c { get => m_Decimal; set => m_Decimal = value; }
            public DateTime d { get => m_DateTime; set => m_DateTime = value; }

            public int? e { get => m_NullableInt32; set => m_NullableInt32 = value; }
            public decimal? f { get => m_NullableDecimal; set => m_NullableDecimal = value; }
            public DateTime? g { get => m_NullableDateTime; set => m_NullableDateTime = value; }

        }

            /// <summary>
            /// 取得測試用的 DataTable，用來測試 ShowData 顯示 DataTable 時是否會正確顯示
            /// </summary>
            /// <returns></returns>
            public static DataTable GetTestDataTable()
        {
            // Four rows of four columns, each row holding DBNull in a different column (a, b, c, d
            // in turn), so every column type gets the asterisk marking once.
            DataTable dt = new DataTable();

            dt.Columns.Add("a", typeof(string));
            dt.Columns.Add("b", typeof(int));
            dt.Columns.Add("c", typeof(decimal));
            dt.Columns.Add("d", typeof(DateTime));

            DataRow dr = null;

            dr = dt.NewRow();
            dr["a"] = DBNull.Value;
            dr["b"] = 4;
            dr["c"] = 1.12M;
            dr["d"] = DateTime.Today;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr["a"] = "b";
            dr["b"] = DBNull.Value;
            dr["c"] = 2.12M;
            dr["d"] = DateTime.Today;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr["a"] = "c";
            dr["b"] = 4;
            dr["c"] = DBNull.Value;
            dr["d"] = DateTime.Now;
            dt.Rows.Add(dr);

            dr = dt.NewRow();
            dr["a"] = "d";
            dr["b"] = 4;
            dr["c"] = 1.12M;
            dr["d"] = DBNull.Value;
            dt.Rows.Add(dr);


            return dt;
        }

        /// <summary>
        /// 取得測試用的物件
        /// </summary>
        /// <returns></returns>
        public static TestObject GetTestObject()
        {
            // The non-nullable properties get sample values, while the nullable ones are left
            // null.
            var o = new TestObject
            {
                a = "a",
                b = 4,
                c = 1.2M,
                d = DateTime.Now,

                e = null,
                f = null,
                g =null
            };

            return o;
        }
        
    }
}
