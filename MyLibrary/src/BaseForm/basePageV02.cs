using NLog;
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MyLibrary.BaseForm
{
    /// <summary>
    /// 所有 Web Form Class 最上層 Class，集大成各種格式Function。
    /// </summary>
    public class basePageV02 : System.Web.UI.Page
    {
        #region 程式區域變數宣告

        #region Web Form元件

        /// <summary>
        /// DataTable物件
        /// </summary>
        protected DataTable gDt = null;
        /// <summary>
        /// PlaceHolder物件
        /// </summary>
        protected PlaceHolder gPlaceHolder = null;
        /// <summary>
        /// Label物件
        /// </summary>
        protected Label gLabel = null;
        /// <summary>
        /// TextBox物件
        /// </summary>
        protected TextBox gTextBox = null;
        /// <summary>
        /// Button物件
        /// </summary>
        protected Button gButton = null;
        /// <summary>
        /// DropDownList物件
        /// </summary>
        protected DropDownList gDropDownList = null;
        /// <summary>
        /// CheckBox物件
        /// </summary>
        protected CheckBox gCheckBox = null;
        /// <summary>
        /// GridView物件
        /// </summary>
        protected GridView gGridView = null;
        /// <summary>
        /// FormView物件
        /// </summary>
        protected FormView gFormView = null;
        /// <summary>
        /// ListView物件
        /// </summary>
        protected ListView gListView = null;
        #endregion

        #region NLog物件
        /// <summary>
        /// Nlog物件
        /// </summary>
        protected Logger gLogger = LogManager.GetCurrentClassLogger();
        #endregion

        #region 暫存值變數
        /// <summary>
        /// String 暫存資料欄位
        /// </summary>
        protected String gsTemp = null;
        /// <summary>
        /// Int 暫存資料欄位
        /// </summary>
        protected Int32? giTemp = null;
        /// <summary>
        /// Decimal 暫存資料欄位
        /// </summary>
        protected Decimal? gdTemp = null;
        /// <summary>
        /// Boolean 暫存資料欄位
        /// </summary>
        protected Boolean? gbTemp = null;
        /// <summary>
        /// DateTime 暫存資料欄位
        /// </summary>
        protected DateTime? gdeTemp = null;
        #endregion
        #endregion

        #region 頁面建構

        /// <summary>
        /// Page 建構式
        /// </summary>
        public basePageV02()
        {
            // 手動指派 Page Event Handlers
            this.Page.Init += new EventHandler(this.Page_Init);
            // Handlers are attached in the constructor, so every derived page gets the trace
            // logging without calling base methods.
            this.Page.Load += new EventHandler(this.Page_Load);
            this.Page.PreRender += new EventHandler(this.Page_PreRender);
            this.Page.PreRenderComplete += new EventHandler(this.Page_PreRenderComplete);

        }

        /// <summary>
        /// Form狀態設定
        /// </summary>
        public basePage.PageFormStatus formStatus
        {
            // The status type is the one declared on basePage, so basePageV02 and basePage pages
            // share one set of values and ViewState key.
            get { return (this.ViewState["formStatus"] == null ? basePage.PageFormStatus.Normal : (basePage.PageFormStatus)this.ViewState["formStatus"]); }
            // Stored under the same "formStatus" key as basePage, so user controls reading that
            // key see the same value.
            set { this.ViewState["formStatus"] = value; }
        }

        /// <summary>
        /// Page Load 前啟動
        /// </summary>
        private void Page_Init(System.Object sender, EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }
        /// <summary>
        /// Page 載入
        /// </summary>
        private void Page_Load(System.Object sender, EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());

            //回發時保持 Scroll 位置
            this.MaintainScrollPositionOnPostBack = true;

            //增加網頁不做Cache，並強制使用IE最新模式顯示
            var s_Sb = new System.Text.StringBuilder();
            // Same no-cache meta tags as basePage, asking the browser not to reuse a cached copy
            // of the page.
            s_Sb.AppendLine("<meta http-equiv=\"pragma\" content=\"no-cache\">");
            s_Sb.AppendLine("<meta http-equiv=\"cache-Control\" content=\"no-cache\">");
            // X-UA-Compatible IE=edge makes Internet Explorer render in its newest mode instead of
            // a compatibility mode.
            s_Sb.AppendLine("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />");
            // The combined tags go to the header control keyed "ltrHead", so the page header must
            // provide it.
            this.Page.Header.SetControlValue("ltrHead", s_Sb.ToString());
        }

        /// <summary>
        /// Initial Tag 生成前啟動
        /// </summary>
        private void Page_PreRender(System.Object sender, EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }


        /// <summary>
        /// 輸出 Html Tags 前啟動
        /// </summary>
        private void Page_PreRenderComplete(object sender, System.EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }

        #endregion

    }
}
