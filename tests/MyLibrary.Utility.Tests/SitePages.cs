/*
 * Code-behind for the test site's pages and the types they use. Both page classes run SiteJobs.Run
 * after their base class's OnLoad, so each job can be compared on basePage and on basePageV02. Run
 * builds small tables where every column is a string, and uses the job from the query string to
 * pick one group of calls: binding, reading and setting control values, registering scripts,
 * reading config, or downloading. It collects the results in one dictionary. Loan mirrors four of
 * the columns of the "values" job, so that reading controls into an object can be checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using MyLibrary.BaseForm;
using MyLibrary.Plugin;

namespace MyLibrary.Utility.Tests
{
    // The test site's pages (Site/Jobs.aspx, Site/JobsV02.aspx) and user controls. A request runs the job named by
    // ?job= on the page's controls, as a page of the library's callers would, and writes what it reads back into the
    // label lblOut as JSON.
    public class JobsPage : basePage
    {
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, so anything it prepares is in place before the job touches
            // the controls.
            base.OnLoad(e);
            SiteJobs.Run(this);
        }
    }

    public class JobsPageV02 : basePageV02
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SiteJobs.Run(this);
        }
    }

    /// <summary>
    /// These empty subclasses give the base user controls a concrete type that the jobs can create
    /// in code.
    /// </summary>
    public class LoanControl : baseUC
    {
    }

    public class LoanControlV02 : baseUCV02
    {
    }

    /// <summary>
    /// Id, Title, Loaned and Renewed match columns of the "values" job. Shelf, Tags and Due have no
    /// property to land in.
    /// </summary>
    public class Loan
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime? Loaned { get; set; }
        public bool Renewed { get; set; }
    }

    public static class SiteJobs
    {
        /// <summary>
        /// Columns get no type, so they hold strings. Each row is one comma-separated string, and
        /// DataRowCollection.Add throws if a row has more fields than there are columns. With no
        /// rows the result is just the schema.
        /// </summary>
        private static DataTable Table(string pColumns, params string[] pRows)
        {
            DataTable dt = new DataTable("Loans");
            foreach (string column in pColumns.Split(','))
            {
                dt.Columns.Add(column);
            }
            foreach (string row in pRows)
            {
                dt.Rows.Add(row.Split(','));
            }
            return dt;
        }

        public static void Run(Page pPage)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            DataTable shelves = Table("Code,Name", "A,Art", "S,Science");
            // An absent or unknown job matches no case, so the output stays empty and an empty
            // dictionary is serialized.
            switch (pPage.Request.QueryString["job"])
            {
                case "lists":
                    BindDataExt.BindListControl(pPage, "ddlShelf", shelves, true);
                    BindDataExt.BindListControlDataOfYear(pPage, "ddlYear", 2024, 3, EnumExt.BindDDLYearRangeType.Before);
                    BindDataExt.BindListControlData(pPage, "rblRenew", EnumExt.ListControlDataType.YesNo);
                    foreach (string id in new[] { "ddlShelf", "ddlYear", "rblRenew" })
                    {
                        // Each list is read back into a dictionary, stored in the output under its
                        // control id.
                        output[id] = WebControlExt.GetListControlValueByDictData(pPage, id, true);
                    }
                    break;

                case "values":
                    BindDataExt.BindListControl(pPage, "ddlShelf", shelves);
                    BindDataExt.BindListControlByListData(pPage, "lstTags", new List<string> { "a", "b", "c" });
                    // The row fills the controls inside pnlLoan. The same panel is then read three
                    // ways, into a string dictionary, a new row of the same table and a Loan, so
                    // the three results can be compared.
                    Control panel = pPage.FindControlEx("pnlLoan");
                    DataTable loans = Table("Id,Title,Loaned,Renewed,Shelf,Tags,Due");
                    // Tags holds a JSON array naming two of the three bound tags. Due is left
                    // empty here and set later through txtDue with the Date value type.
                    loans.Rows.Add("7", "Dune", "2024/02/20", "Y", "S", "[\"a\",\"c\"]", "");
                    WebControlExt.SetControlsValue(panel, loans.Rows[0]);
                    WebControlExt.SetControlValue(pPage, "txtDue", "2024-03-05", EnumExt.ControlValueType.Date);
                    Dictionary<string, string> read = new Dictionary<string, string>();
                    WebControlExt.GetControlsValue(panel, read);
                    // NewRow gives the table's columns without adding the row, so loans keeps
                    // exactly one row.
                    DataRow back = loans.NewRow();
                    WebControlExt.GetControlsValue(panel, back);
                    Loan loan = new Loan();
                    WebControlExt.GetControlsValue(panel, loan);
                    output["read"] = read;
                    output["row"] = back.ItemArray;
                    output["model"] = loan;
                    output["due"] = WebControlExt.GetControlValue(pPage, "txtDue", EnumExt.ControlValueType.Date);
                    break;

                case "missing":
                    // A CheckBoxList and its item control answer FindControl with the list, whatever the id; a naming
                    // container follows it.
                    LoanControl container = new LoanControl();
                    // Both controls are inserted at index 0, so they come before the markup's
                    // controls, and the CheckBoxList, added last, ends up first of all.
                    container.Controls.Add(new TextBox { ID = "txtInner" });
                    pPage.Form.Controls.AddAt(0, container);
                    pPage.Form.Controls.AddAt(0, new CheckBoxList { ID = "cblX" });
                    output["inner"] = pPage.FindControlEx("txtInner").ID;
                    BindDataExt.BindListControlData(pPage, "rblRenew", EnumExt.ListControlDataType.YesNo);
                    BindDataExt.BindListControl(pPage, "ddlBranch", shelves, true);
                    // Clone copies the columns without the rows, so lstTags is bound to an empty
                    // source.
                    BindDataExt.BindListControl(pPage, "lstTags", shelves.Clone(), true);
                    pPage.SetControlValue("txtAuthor", "Herbert");
                    output["renew"] = WebControlExt.GetListControlValueByDictData(pPage, "rblRenew", true);
                    output["tags"] = WebControlExt.GetListControlValueByDictData(pPage, "lstTags", true);
                    output["author"] = WebControlExt.GetControlValue(pPage, "txtAuthor");
                    output["authors"] = WebControlExt.GetListControlValue(pPage, "lstAuthor");
                    output["exists"] = new[] { pPage.IsExist("txtAuthor"), pPage.IsExist("txtTitle") };
                    output["site"] = ConfigExt.GetAppConfig("Branch");
                    output["archive"] = ConfigExt.GetConnectionString("Archive") + ConfigExt.GetConnectionProviderName("Archive");
                    try
                    {
                        // Only ArgumentException is caught, and its ParamName is recorded. Any
                        // other exception leaves Run.
                        ExcelExt.Download(new DataSet(), "loans.xls");
                    }
                    catch (ArgumentException ex)
                    {
                        output["download"] = ex.ParamName;
                    }
                    break;

                case "views":
                    DataTable none = Table("Title,Due");
                    WebControlExt.BindContainer((GridView)pPage.FindControlEx("gvLoans"), none);
                    // The count is read after binding, so it shows whether BindContainer left the
                    // empty table as it was.
                    output["rows"] = none.Rows.Count;
                    WebControlExt.BindContainer((FormView)pPage.FindControlEx("fvLoan"), Table("Title,Due"));
                    // The ListView gets two rows, unlike the empty GridView and FormView sources
                    // above.
                    WebControlExt.BindContainer((ListView)pPage.FindControlEx("lvLoans"), Table("Title,Due", "Dune,2024/03/05", "Emma,2024/03/09"));
                    break;

                case "base":
                    // A user control shares its status with the base page it sits on.
                    if (pPage is basePage)
                    {
                        LoanControl control = new LoanControl();
                        pPage.Form.Controls.Add(control);
                        // The status is set on the control and read from the page, so the output
                        // shows what the page reports after the control was set.
                        control.formStatus = basePage.PageFormStatus.Edit;
                        output["status"] = ((basePage)pPage).formStatus.ToString();
                    }
                    else
                    {
                        LoanControlV02 control = new LoanControlV02();
                        pPage.Form.Controls.Add(control);
                        // A basePage.PageFormStatus value is used here too, on the V02 control.
                        control.formStatus = basePage.PageFormStatus.View;
                        output["status"] = ((basePageV02)pPage).formStatus.ToString();
                    }
                    break;

                case "ajax":
                    // The ScriptManager added here and the fall-through mean "ajax" differs from
                    // "scripts" only by its presence, which IsExistScriptManager reports in the
                    // output.
                    pPage.Form.Controls.AddAt(0, new ScriptManager());
                    goto case "scripts";

                case "scripts":
                    JavaScriptExt.RegisterIncludeJS("shelves", "shelves.js");
                    JavaScriptExt.RegisterBlockJS("shelf", "var shelf = 'S';");
                    JavaScriptExt.RegisterStartupJS("focus", "document.forms[0].txtTitle.focus();");
                    JavaScriptExt.Alert("Dune's due");
                    output["manager"] = JavaScriptExt.IsExistScriptManager();
                    // The query dictionary includes the job parameter itself.
                    output["query"] = WebPage.GetQueryStringByDictData();
                    output["url"] = UrlExt.GetRelativeUrl("~/Web.config");
                    DebugExt.ShowData(DebugExt.GetTestDataTable());
                    DebugExt.ShowData("two  spaces");
                    break;

                case "config":
                    output["site"] = ConfigExt.GetAppConfig("SiteName");
                    output["taiwan"] = ConfigExt.GetIsTaiwanCalendar();
                    output["conn"] = ConfigExt.GetConnectionString(EnumExt.ConfigEnum.SqlDbConnStr);
                    output["provider"] = ConfigExt.GetConnectionProviderName(EnumExt.ConfigEnum.SqlDbConnStr);
                    break;

                case "text":
                    // This job writes a text file download and adds nothing to the output.
                    FileExt.OutputFile("loans.txt", "書名: Dune");
                    break;

                case "excel":
                    // A table filled into a DataSet, as an adapter leaves it.
                    ExcelExt.Download(new DataSet { Tables = { Table("Title,Due", "Dune,2024/03/05", "Emma,2024/03/09") } }.Tables[0], "loans.xls", true);
                    break;
            }
            ((Label)pPage.FindControlEx("lblOut")).Text = JsonConvertExt.SetSerializeData(output);
        }
    }
}
