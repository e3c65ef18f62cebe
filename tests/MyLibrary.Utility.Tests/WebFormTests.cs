/*
 * Runs each job as a real GET against the in-process test site and reads the JSON the page wrote
 * into lblOut. Some facts also look at the raw HTML, the headers or the downloaded bytes. Together
 * they cover list binding, control values by id and by naming convention, views, base pages,
 * scripts, config reading, Big5 text and Excel downloads, and unknown or missing inputs.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using MyLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    // Each job runs in a real request to the test site (Site/Jobs.aspx, see SitePages.cs), hosted in process by
    // System.Web; the site's Web.config asks for the Taiwan calendar.
    public class WebFormTests : IClassFixture<TestSite>
    {
        /// <summary>
        /// xUnit builds a single TestSite through IClassFixture, passes it to the constructor for
        /// every fact in this class, and disposes it after the last one, so the site's application
        /// domain is created once.
        /// </summary>
        private readonly TestSite _site;

        public WebFormTests(TestSite pSite)
        {
            _site = pSite;
        }

        /// <summary>
        /// Every job gets the same title parameter. The 200 check fails the fact here when the page
        /// errors, before Output tries to parse a page that has no lblOut.
        /// </summary>
        private SiteReply Get(string pJob, string pPage = "Jobs.aspx")
        {
            // "%2527" is encoded twice: query parsing turns %25 into %, so the page receives
            // "Dune%27s", which the query assertion in the scripts fact expects.
            SiteReply reply = _site.Get(pPage, "job=" + pJob + "&title=Dune%2527s");
            Assert.Equal(200, reply.Status);
            return reply;
        }

        private static string Json(JToken pToken)
        {
            return pToken.ToString(Formatting.None);
        }

        [Fact]
        public void ListsAreBoundFromATableTheYearsAndFixedChoices()
        {
            JObject lists = Get("lists").Output;
            Assert.Equal("{\"\":\"請選擇...\",\"A\":\"Art\",\"S\":\"Science\"}", Json(lists["ddlShelf"]));
            // The keys are years in the Taiwan calendar (113 + 1911 = 2024), and each text equals
            // its value.
            Assert.Equal("{\"111\":\"111\",\"112\":\"112\",\"113\":\"113\"}", Json(lists["ddlYear"]));
            Assert.Equal("{\"0\":\"否\",\"1\":\"是\"}", Json(lists["rblRenew"]));
        }

        [Fact]
        public void ControlValuesAreSetAndReadByIdAndByNamingConvention()
        {
            JObject values = Get("values").Output;
            JToken read = values["read"];
            Assert.Equal("Dune", (string)read["Title"]);
            // Due is read back in the Taiwan calendar that the site asks for, while Loaned stays
            // Gregorian. The due field below shows that 113/03/05 converts to 2024/03/05.
            Assert.Equal("113/03/05", (string)read["Due"]);
            Assert.Equal("2024/02/20", (string)read["Loaned"]);
            Assert.Equal("True", (string)read["Renewed"]);
            Assert.Equal("S", (string)read["Shelf"]);
            Assert.Equal("[\"a\",\"c\"]", (string)read["Tags"]);
            Assert.Equal("7", (string)read["Id"]);
            // The row holds every read value as a string, including the tags' JSON array, escaped
            // once more. The model keeps typed values, so Id is a number, Renewed is a boolean and
            // Loaned is an ISO date.
            Assert.Equal("[\"7\",\"Dune\",\"2024/02/20\",\"True\",\"S\",\"[\\\"a\\\",\\\"c\\\"]\",\"113/03/05\"]", Json(values["row"]));
            Assert.Equal("{\"Id\":7,\"Title\":\"Dune\",\"Loaned\":\"2024-02-20T00:00:00\",\"Renewed\":true}", Json(values["model"]));
            Assert.Equal("2024/03/05", (string)values["due"]);
        }

        [Fact]
        public void GridFormAndListViewsAreBoundAndAnEmptyGridSaysSo()
        {
            SiteReply views = Get("views");
            // An empty grid renders its empty-data text in one cell spanning both columns. A
            // second grid is expected with an empty array as its cell text.
            Assert.Contains("<td colspan=\"2\">沒有資料！</td>", views.Html);
            Assert.Equal(1, (int)views.Output["rows"]);
            Assert.Contains("<td colspan=\"2\">[]</td>", views.Html);
            Assert.Contains("<ul><li>Dune</li><li>Emma</li></ul>", views.Html);
        }

        [Fact]
        public void BasePagesWriteNoCacheTagsAndShareTheirStatusWithUserControls()
        {
            SiteReply page = Get("base");
            Assert.Contains("<head><meta http-equiv=\"pragma\" content=\"no-cache\">", page.Html);
            Assert.Equal("Edit", (string)page.Output["status"]);

            SiteReply pageV02 = Get("base", "JobsV02.aspx");
            Assert.Contains("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />", pageV02.Html);
            Assert.Equal("View", (string)pageV02.Output["status"]);
        }

        [Fact]
        public void ScriptsQueryStringsUrlsAndDebugDataReachThePage()
        {
            // Both jobs must write the same scripts, query, URL and debug table. Only the "ajax"
            // page reports a script manager, and only it is expected to contain
            // Sys.Application.initialize().
            foreach (string job in new[] { "scripts", "ajax" })
            {
                SiteReply page = Get(job);
                Assert.Contains("<script src=\"shelves.js\" type=\"text/javascript\"></script>", page.Html);
                Assert.Contains("var shelf = 'S';", page.Html);
                Assert.Contains("document.forms[0].txtTitle.focus();", page.Html);
                Assert.Contains("alert('Dune\\'s due');", page.Html);
                Assert.Equal(job == "ajax", (bool)page.Output["manager"]);
                Assert.Equal("Dune%27s", (string)page.Output["query"]["title"]);
                // The URL carries Web.config's last-write time in ticks as its query, so the test
                // reads the same file's time to build the expected value.
                long ticks = File.GetLastWriteTime(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Site", "Web.config")).Ticks;
                Assert.Equal("Web.config?" + ticks, (string)page.Output["url"]);
                // A run of two spaces is written as two &nbsp; entities, so the HTML keeps both
                // spaces.
                Assert.Contains("two&nbsp;&nbsp;spaces", page.Html);
                Assert.Contains("<td>*</td><td>4</td><td>1.12</td>", page.Html);
            }
            Assert.Contains("Sys.Application.initialize();", Get("ajax").Html);
        }

        [Fact]
        public void ConfigIsReadFromTheSitesWebConfigInsideARequest()
        {
            JObject config = Get("config").Output;
            Assert.Equal("Branch library", (string)config["site"]);
            Assert.True((bool)config["taiwan"]);
            Assert.Contains("Database=Branch", (string)config["conn"]);
            Assert.Equal("System.Data.SqlClient", (string)config["provider"]);
        }

        [Fact]
        public void TextDownloadsAreSentInBig5()
        {
            SiteReply text = Get("text");
            Assert.Equal("attachment; filename=loans.txt", text.Headers["Content-Disposition"]);
            Assert.Equal("text/plain; charset=big5", text.Headers["Content-Type"]);
            // The body is decoded with the Big5 encoding that the Content-Type header declares;
            // UTF-8 would not read the Chinese label back.
            Assert.Equal("書名: Dune", Encoding.GetEncoding("big5").GetString(text.Body));
        }

        [Fact]
        public void ExcelDownloadsArriveWholeAndReadBack()
        {
            SiteReply excel = Get("excel");
            // The file name carries a timestamp with a date, a time and seven more digits, so only
            // its shape is matched.
            Assert.Matches(@"^attachment; filename=loans_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d_\d{7}\.xls$", excel.Headers["Content-Disposition"]);
            Assert.StartsWith("application/vnd.ms-excel", excel.Headers["Content-Type"]);
            // The bytes are read back through ExcelExt with the first row as header, so Rows[1] is
            // the second data row.
            DataTable sheet = ExcelExt.ToDataTable(new MemoryStream(excel.Body), 0, true);
            Assert.Equal(new object[] { "Emma", "2024/03/09" }, sheet.Rows[1].ItemArray);
        }

        [Fact]
        public void UnknownIdsEmptyTablesAndMissingSettingsChangeNothing()
        {
            JObject missing = Get("missing").Output;
            Assert.Equal("txtInner", (string)missing["inner"]);
            Assert.Equal("{\"0\":\"否\",\"1\":\"是\"}", Json(missing["renew"]));
            Assert.Equal("{\"\":\"請選擇...\"}", Json(missing["tags"]));
            Assert.Equal("", (string)missing["author"]);
            Assert.Equal(JTokenType.Null, missing["authors"].Type);
            Assert.Equal("[false,true]", Json(missing["exists"]));
            Assert.Equal("", (string)missing["site"]);
            Assert.Equal("", (string)missing["archive"]);
            Assert.Equal("pDs", (string)missing["download"]);

            // Outside a request.
            Assert.Equal("", UrlExt.GetRelativeUrl("~/Site.css"));
            // Assert.Throws requires the exact type, so CheckWebPage must throw Exception itself,
            // not a subclass, when there is no request.
            Assert.Throws<Exception>(() => WebPage.CheckWebPage());
        }
    }
}
