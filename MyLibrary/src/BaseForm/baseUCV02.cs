using NLog;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace MyLibrary.BaseForm
{
    /// <summary>
    /// 集合各種 Web Server Control 格式與Function 的Base Class
    /// </summary>
    public class baseUCV02 : System.Web.UI.UserControl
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
        #endregion

        #region NLog物件
        /// <summary>
        /// Nlog物件
        /// </summary>
        protected Logger gLogger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Flag物件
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

        #region Page Events

        /// <summary>
        /// Web User Control 建構子
        /// </summary>
        public baseUCV02()
        {
            // 指派 User Control Event Handlers
            this.Init += new System.EventHandler(this.baseUC_Init);
            // Attached in the constructor, so the trace logging runs for every derived control.
            this.Load += new System.EventHandler(this.baseUC_Load);
            this.PreRender += new System.EventHandler(this.baseUC_PreRender);
        }

        /// <summary>
        /// 判斷 Page 繼續性
        /// </summary>
        public basePage.PageFormStatus formStatus
        {
            // Reads from a basePageV02 host; on a plain basePage the cast fails and the local
            // ViewState copy is used instead.
            get
            {
                // Only basePageV02 hosts are shared; under any other page this control keeps its
                // own status in its ViewState.
                try { return ((basePageV02)this.Page).formStatus; }
                catch (Exception) { return (this.ViewState["formStatus"] == null ? basePage.PageFormStatus.Normal : (basePage.PageFormStatus)this.ViewState["formStatus"]); }
            }

            // Writes to the basePageV02 host when present, otherwise only to this control's
            // ViewState.
            set
            {
                // A failed cast sends the value to local ViewState, so on other hosts the page and
                // its controls can hold different statuses.
                try { ((basePageV02)this.Page).formStatus = value; }
                catch (Exception) { this.ViewState["formStatus"] = value; }
            }
        }

        /// <summary>
        /// UserControl Load前啟動
        /// </summary>
        private void baseUC_Init(object sender, System.EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }
        /// <summary>
        /// UserControl 載入
        /// </summary>
        private void baseUC_Load(System.Object sender, System.EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }
        /// <summary>
        /// UserControl 輸出Html Tag 前啟動
        /// </summary>
        private void baseUC_PreRender(System.Object sender, System.EventArgs e)
        {
            //寫入Log
            gLogger.Trace("sender：{0}！" + Environment.NewLine + "e:{1}！", sender.ToString(), e.ToString());
        }
        #endregion
    }
}
