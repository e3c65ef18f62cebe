using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using TM.ServerControl;


namespace MyLibrary.BaseForm
{
    /// <summary>
    /// 所有 Web Form Class 最上層 Class，集大成各種格式Function。
    /// </summary>
    public class basePage : System.Web.UI.Page
    {
        #region 程式區域變數宣告

        /// <summary>
        /// 頁面狀態
        /// </summary>
        public enum PageFormStatus
        {
            /// <summary>
            /// Values are stored in ViewState and cast back by number, so renumbering members
            /// changes how state saved by a previous postback is read.
            /// </summary>
            Normal = 0,
            New = 1,
            Edit = 2,
            View = 3,
            DetailNew = 4,
            DetailEdit = 5,
        };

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
        /// <summary>
        /// DatePickerTextBox物件
        /// </summary>
        protected DatePickerTextBox gDatePickerTextBox = null;
        #endregion

        #region 暫存值變數
        /// <summary>
        /// String 暫存資料欄位
        /// </summary>
        protected String gsTemp = null;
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
        protected DateTime? gdtTemp = null;
        #endregion
        #endregion

        #region 頁面建構

        /// <summary>
        /// Page 建構式
        /// </summary>
        public basePage()
        {
            // 手動指派 Page Event Handlers
            this.Page.Init += new EventHandler(this.Page_Init);
            // These handlers are added in the constructor, so they run in addition to any
            // Page_Load a derived page wires up, and they run before it.
            this.Page.Load += new EventHandler(this.Page_Load);
            this.Page.PreRender += new EventHandler(this.Page_PreRender);
            this.Page.PreRenderComplete += new EventHandler(this.Page_PreRenderComplete);
        }

        /// <summary>
        /// Kept in ViewState, so the status survives postbacks of this page only; a new request or
        /// a redirect starts again at Normal.
        /// </summary>
        public PageFormStatus formStatus
        {
            // An unset key reads as Normal rather than failing, so pages never have to set it
            // first.
            get { return (this.ViewState["formStatus"] == null ? PageFormStatus.Normal : (PageFormStatus)this.ViewState["formStatus"]); }
            set { this.ViewState["formStatus"] = value; }
        }

        /// <summary>
        /// Page Load 前啟動
        /// </summary>
        private void Page_Init(System.Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Page 載入
        /// </summary>
        private void Page_Load(System.Object sender, EventArgs e)
        {
            // Makes the page return to the same scroll position after a postback instead of
            // jumping to the top.
            this.MaintainScrollPositionOnPostBack = true;

            //增加網頁不做Cache
            var s_Sb = new System.Text.StringBuilder();
            s_Sb.AppendLine("<meta http-equiv=\"pragma\" content=\"no-cache\">");
            s_Sb.AppendLine("<meta http-equiv=\"cache-Control\" content=\"no-cache\">");

            // The tags are passed to SetControlValue with the key "ltrHead", so the page header is
            // expected to hold a control with that ID; what happens when it is missing depends on
            // that helper.
            this.Page.Header.SetControlValue("ltrHead", s_Sb.ToString());

        }

        /// <summary>
        /// Initial Tag 生成前啟動
        /// </summary>
        private void Page_PreRender(System.Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 輸出 Html Tags 前啟動
        /// </summary>
        private void Page_PreRenderComplete(System.Object sender, EventArgs e)
        {
        }
        #endregion

    }
}
