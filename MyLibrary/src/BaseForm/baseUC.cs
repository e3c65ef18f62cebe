using System;
using System.Data;
using System.Web.UI.WebControls;
using TM.ServerControl;


namespace MyLibrary.BaseForm
{
    /// <summary>
    /// 集合各種 Web Server Control 格式與Function 的Base Class
    /// </summary>
    public class baseUC : System.Web.UI.UserControl
    {
        #region 程式區域變數宣告

        #region Web元件

        /// <summary>
        /// DataTable 物件
        /// </summary>
        protected DataTable gDt = null;
        /// <summary>
        /// PlaceHolder 物件
        /// </summary>
        protected PlaceHolder gPlaceHolder = null;
        /// <summary>
        /// Label 物件
        /// </summary>
        protected Label gLabel = null;
        /// <summary>
        /// TextBox 物件
        /// </summary>
        protected TextBox gTextBox = null;
        /// <summary>
        /// Button 物件
        /// </summary>
        protected Button gButton = null;
        /// <summary>
        /// DropDwonList 物件
        /// </summary>
        protected DropDownList gDropDownList = null;
        /// <summary>
        /// CheckBox 物件
        /// </summary>
        protected CheckBox gCheckBox = null;
        /// <summary>
        /// GridView 物件
        /// </summary>
        protected GridView gGridView = null;
        /// <summary>
        /// FormView 物件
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

        #region Flag物件
        /// <summary>
        /// 接受多變數
        /// </summary>
        protected string gsTemp = null;
        /// <summary>
        /// 接受多變數
        /// </summary>
        protected decimal? gdTemp = null;
        /// <summary>
        /// 接受多變數
        /// </summary>
        protected bool? gbTemp = null;
        /// <summary>
        /// 接受多變數DateTime型別
        /// </summary>
        protected DateTime? gdtTemp = null;
        #endregion
        #endregion

        #region Page Events

        /// <summary>
        /// Web User Control 建構子
        /// </summary>
        public baseUC()
        {
            // 指派 User Control Event Handlers
            this.Init += new System.EventHandler(this.baseUC_Init);
            // Wired in the constructor, so the handlers run for every derived control without it
            // calling base methods.
            this.Load += new System.EventHandler(this.baseUC_Load);
            this.PreRender += new System.EventHandler(this.baseUC_PreRender);
        }

        /// <summary>
        /// 判斷 Page 繼續性
        /// </summary>
        public basePage.PageFormStatus formStatus
        {
            // Prefers the status kept by the hosting basePage, so the page and all its user
            // controls share one value.
            get
            {
                // The cast throws when the control sits on a page not derived from basePage; the
                // catch then falls back to this control's own ViewState.
                try { return ((basePage)this.Page).formStatus; }
                catch (Exception) { return (this.ViewState["formStatus"] == null ? basePage.PageFormStatus.Normal : (basePage.PageFormStatus)this.ViewState["formStatus"]); }
            }

            // Same rule as the getter: write to the hosting basePage when there is one, otherwise
            // to this control's ViewState.
            set
            {
                // On a page that is not a basePage the value stays local to this control, so other
                // controls on that page will not see it.
                try { ((basePage)this.Page).formStatus = value; }
                catch (Exception) { this.ViewState["formStatus"] = value; }
            }
        }

        /// <summary>
        /// UserControl Load前啟動
        /// </summary>
        private void baseUC_Init(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// UserControl 載入
        /// </summary>
        private void baseUC_Load(System.Object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// UserControl 輸出Html Tag 前啟動
        /// </summary>
        private void baseUC_PreRender(System.Object sender, System.EventArgs e)
        {
        }
        #endregion
    }
}
