using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MyLibrary
{
   /// <summary>
   /// Web Control 資料物件綁定 Class
   /// </summary>
   public static class BindDataExt
   {
        #region Binding List Control Data


        /// <summary>
        /// 綁定ListControl的Datasource， 適用於ListControl types（BulletedList, CheckBoxList, DropDownList, ListBox, RadioButtonList, etc).
        /// </summary>
        /// <param name="pCtl">要搜尋控制項的容器</param>
        /// <param name="pID">要綁定的ListControl ID</param>
        /// <param name="pDT">回傳要綁定的Datasouce</param>
        /// <param name="pValueField">value顯示欄位</param>
        /// <param name="pTextField">prompt顯示欄位</param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControl()", true)]
        public static void BindDLL(Control pCtl, string pID, DataTable pDT, string pValueField, string pTextField)
        {
            //設定顯示欄位
            pValueField = (!string.IsNullOrEmpty(pValueField) ? pValueField : "value");
            // Empty or null field names fall back to the literal column names "value" and "text".
            pTextField = (!string.IsNullOrEmpty(pTextField) ? pTextField : "text");

            // The catch only rethrows, so any exception still reaches the caller unchanged.
            try
            {
                //依控制項類型執行相應的程式
                if (pCtl.FindControlEx(pID) is DropDownList)
                {
                    DropDownList s_DLL = (DropDownList)pCtl.FindControlEx(pID); //找出ID所在位置
                    // The first column is used only when the table has more than one column; with
                    // a single column the name is left as given, and binding to a column that does
                    // not exist will fail.
                    pValueField = (!pDT.Columns.Contains(pValueField) && pDT.Columns.Count > 1 ? pDT.Columns[0].ColumnName : pValueField);
                    // The second column is used as the fallback text field under the same
                    // more-than-one-column rule.
                    pTextField = (!pDT.Columns.Contains(pTextField) && pDT.Columns.Count > 1 ? pDT.Columns[1].ColumnName : pTextField);
                    s_DLL.DataSource = pDT;                                    //設定資料集
                    s_DLL.DataValueField = pValueField;                        //搜尋欄位
                    s_DLL.DataTextField = pTextField;                          //顯示欄位
                    s_DLL.DataBind();                                            //執行資料繫結
                }
            }
            catch (Exception) //回傳例外錯誤訊息
            {
                throw;
            }
        }
        /// <summary>
        /// 綁定ListControl的Datasource， 適用於ListControl types（BulletedList, CheckBoxList, DropDownList, ListBox, RadioButtonList, etc).
        /// </summary>
        /// <param name="pCtl">要搜尋控制項的容器</param>
        /// <param name="pID">要綁定的ListControl ID</param>
        /// <param name="pDT">回傳要綁定的Datasouce</param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControl()", true)]
        public static void BindDLL(Control pCtl, string pID, DataTable pDT)
        {
            // Passing null sends the field names to the "value"/"text" defaults and the column
            // fallbacks.
            BindDLL(pCtl, pID, pDT, null, null);
        }

        /// <summary>
        /// 綁定ListControl的Datasource， 透過Page取得Control
        /// </summary>
        /// <param name="pID">要綁定的ListControl</param>
        /// <param name="pDT">回傳要綁定的Datasouce資料表</param>
        /// <param name="pValueField">value顯示欄位</param>
        /// <param name="pTextField">prompt顯示欄位</param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControl()", true)]
        public static void BindDLL(Control pID, DataTable pDT, string pValueField, string pTextField)
        {
            // The control is looked up again by its ID on the page of the current request, so a
            // control inside a naming container can only be found if FindControlEx searches nested
            // controls.
            var s_Page = HttpContext.Current.Handler as Page;
            BindDLL(s_Page, pID.ID, pDT, pValueField, pTextField);
        }
        /// <summary>
        /// 綁定ListControl的Datasource， 透過Page取得Control
        /// </summary>
        /// <param name="pID">要綁定的ListControl</param>
        /// <param name="pDT">回傳要綁定的Datasouce資料表</param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControl()", true)]
        public static void BindDLL(Control pID, DataTable pDT)
        {
            // Needs a current HttpContext whose handler is a Page; otherwise the page passed on is
            // null.
            var s_Page = HttpContext.Current.Handler as Page;
            BindDLL(s_Page, pID.ID, pDT, null, null);
        }

        #region 舊有版本相容函數

        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pId">要綁定的 ListControl Object</param>
        /// <param name="pDt">回傳要綁定的 DataTable Object</param>
        /// <param name="pValueField">此資料表 Value 顯示字段</param>
        /// <param name="pTextField">此資料表 Text 顯示字段</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControl(Control pId, DataTable pDt, string pValueField, string pTextField)
        {
            // Controls that are not ListControls are ignored without any error.
            var s_Tmplc = pId as ListControl;
            if (s_Tmplc != null)
            {
                BindListControl(s_Tmplc, pDt, pValueField, pTextField);
            }
        }
        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pId">要綁定的 ListControl Object</param>
        /// <param name="pDt">回傳要綁定的 DataTable Object</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControl(Control pId, DataTable pDt)
        {
            BindListControl(pId, pDt, null, null);
        }
        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pId">要綁定的 ListControl Object</param>
        /// <param name="pDty">回傳要綁定的鍵值組合 Dictionary Object</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControl(Control pId, Dictionary<string, string> pDty)
        {
            // Non-list controls are skipped without binding.
            var s_Tmplc = pId as ListControl;
            if (s_Tmplc != null)
            {
                BindListControl(s_Tmplc, pDty);
            }
        }
        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pId">要綁定的 ListControl Object</param>
        /// <param name="pList">回傳要綁定的 List 資料 Object</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControl(Control pId, List<string> pList)
        {
            // Non-list controls are skipped without binding.
            var s_Tmplc = pId as ListControl;
            if (s_Tmplc != null)
            {
                BindListControl(s_Tmplc, pList);
            }
        }

        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pId">要繫結的 ListControl Object</param>
        /// <param name="pInitYear">起始年份</param>
        /// <param name="pCount">年份筆數</param>
        /// <param name="pRangeType">年份顯示範圍方式</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControlDataOfYear(Control pId, Int32 pInitYear, Int32 pCount, EnumExt.BindDDLYearRangeType pRangeType)
        {
            // Non-list controls are skipped without binding.
            var s_Tmplc = pId as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlDataOfYear(s_Tmplc, pInitYear, pCount, pRangeType);
            }
        }
        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pCtrl">要繫結的 ListControl Object</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControlDataOfMonth(Control pCtrl)
        {
            // Non-list controls are skipped without binding.
            var s_Tmplc = pCtrl as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlDataOfMonth(s_Tmplc);
            }
        }

        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl Is Get 資料使用！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pId">要繫結的 ListControl Object</param>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        /// <param name="pPlaceHolder">要繫結 ListControl 開頭項目</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControlData(Control pId, EnumExt.ListControlDataType pListControlDataType, string pPlaceHolder)
        {
            // Non-list controls are skipped without binding.
            var s_Tmplc = pId as ListControl;
            if (s_Tmplc != null)
            {
                // The empty first item is added only when a text is passed; null means no extra
                // item.
                BindListControlData(s_Tmplc, pListControlDataType, pPlaceHolder != null, pPlaceHolder);
            }
        }
        /// <summary>
        /// 此方法僅為了和舊版程式相容！<br />
        /// 綁定 ListControl Is Get 資料使用！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pId">要繫結的 ListControl Object</param>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        [Obsolete("此方法僅為了和舊版程式相容！", true)]
        public static void BindListControlData(Control pId, EnumExt.ListControlDataType pListControlDataType)
        {
            BindListControlData(pId, pListControlDataType, null);
        }

        #endregion

        #region BindListControl 重要函數

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 BindListControlByDictData()
        /// </summary>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControlByDictData()", true)]
        public static void BindListControl(Control pCtl, string pId, Dictionary<string, string> pDty)
        {
            BindListControlByDictData(pCtl, pId, pDty);
        }
        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 BindListControlByDictData()
        /// </summary>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControlByDictData()", true)]
        public static void BindListControl(ListControl pListControl, Dictionary<string, string> pDty)
        {
            BindListControlByDictData(pListControl, pDty);
        }

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 BindListControlByListData()
        /// </summary>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControlByListData()", true)]
        public static void BindListControl(Control pCtl, string pId, List<string> pList)
        {
            BindListControlByListData(pCtl, pId, pList);
        }
        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 BindListControlByListData()
        /// </summary>
        [Obsolete("此函數已有替代函數並不再維護，請使用 BindListControlByListData()", true)]
        public static void BindListControl(ListControl pListControl, List<string> pList)
        {
            BindListControlByListData(pListControl, pList);
        }

        /// <summary>
        /// 綁定 ListControl Data 使用！
        /// </summary>
        /// <param name="pCtl">透過HttpContext的Page Object</param>
        /// <param name="pId">要繫結 ListControl 的 ID</param>
        /// <param name="pDt">資料集</param>
        /// <param name="pValueField">要 ListControl Value 綁定的資料欄位</param>
        /// <param name="pTextField">要 ListControl Text 綁定的資料欄位</param>
        /// <param name="pIsAddEmptyItem">是否新增空值</param>
        /// <param name="pEmptyItemText">要顯示 ListControl Text 開頭字串</param>
        /// <param name="pEmptyItemValue">要顯示 ListControl Value 開頭字串</param>
        public static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            // An ID that is not found, or that names a control other than a ListControl, binds
            // nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControl(s_Tmplc, pDt, pValueField, pTextField, pIsAddEmptyItem, pEmptyItemText, pEmptyItemValue);
            }
        }
        /// <summary>
        /// 綁定 ListControl Data 使用！<br />
        /// 此函數無需透過 ControlExt.FindControlEx 自動透過 HttpContext 執行當下的 Page 所有位置的 Control，
        /// 並於其他程式編寫中 Drag & Drop Create 並設定 Property ID。
        /// </summary>
        /// <param name="pListControl">要直接繫結的 ListControl</param>
        /// <param name="pDt">資料集</param>
        /// <param name="pValueField">要 ListControl Value 綁定的資料欄位</param>
        /// <param name="pTextField">要 ListControl Text 綁定的資料欄位</param>
        /// <param name="pIsAddEmptyItem">是否要新增空值</param>
        /// <param name="pEmptyItemText">預設顯示 ListControl Text 的開頭字串</param>
        /// <param name="pEmptyItemValue">預設顯示 ListControl Value 的開頭字串</param>
        public static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            // A null control is ignored without binding.
            if (pListControl != null)
            {
                //設定顯示欄位
                pValueField = (!string.IsNullOrEmpty(pValueField) ? pValueField.Trim() : "value");
                // Null or empty names become "value"/"text" and given names are trimmed, so "
                // Code " matches column "Code".
                pTextField = (!string.IsNullOrEmpty(pTextField) ? pTextField.Trim() : "text");

                try
                {
                    //依控制項類型執行相應的程式
                    if (pListControl != null)
                    {
                        //當此資料表中沒有傳入的欄位名稱，且欄位數存在時，會使用[0]預設
                        //當此資料表中沒有傳入的欄位名稱，但欄位數僅有1個以上時，會使用[0],[0]預設
                        if (!pDt.Columns.Contains(pValueField))
                            if (pDt != null && pDt.Columns.Count > 0)
                                pValueField = pDt.Columns[0].ColumnName;
                        // Missing text column: use the second column, or the first when there is
                        // only one column, so value and text can share a column.
                        if (!pDt.Columns.Contains(pTextField))
                            if (pDt != null && pDt.Columns.Count > 1)
                                pTextField = pDt.Columns[1].ColumnName;
                            else if (pDt != null && pDt.Columns.Count > 0)
                                pTextField = pDt.Columns[0].ColumnName;

                        //設定資料集
                        pListControl.DataSource = pDt;
                        //搜尋欄位
                        pListControl.DataValueField = pValueField;
                        //顯示欄位
                        pListControl.DataTextField = pTextField;
                        //執行資料繫結
                        pListControl.DataBind();

                        //下拉式清單初始指定為空
                        if (pIsAddEmptyItem)
                        {
                            // With no text given, the first item shows "請選擇..."; with no value
                            // given it has an empty value.
                            pEmptyItemText = (!string.IsNullOrEmpty(pEmptyItemText) ? pEmptyItemText : "請選擇...");
                            pEmptyItemValue = (!string.IsNullOrEmpty(pEmptyItemValue) ? pEmptyItemValue : string.Empty);
                            // Inserted after DataBind, because binding clears the items and would
                            // drop an item added earlier.
                            pListControl.Items.Insert(0, new ListItem(pEmptyItemText, pEmptyItemValue));
                        }
                    }
                }
                catch (Exception) //回傳例外錯誤訊息
                {
                    // Only rethrows, so failures reach the caller unchanged.
                    throw;
                }
            }
        }

        /// <summary>
        /// These private overloads are unreachable from outside; only the public ones below can be
        /// called.
        /// </summary>
        private static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControl(pCtl, pId, pDt, pValueField, pTextField, pIsAddEmptyItem, pEmptyItemText, null);
        }
        private static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControl(pListControl, pDt, pValueField, pTextField, pIsAddEmptyItem, pEmptyItemText, null);
        }
        private static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem)
        {
            BindListControl(pCtl, pId, pDt, pValueField, pTextField, pIsAddEmptyItem, null, null);
        }
        private static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, string pValueField, string pTextField, bool pIsAddEmptyItem)
        {
            BindListControl(pListControl, pDt, pValueField, pTextField, pIsAddEmptyItem, null, null);
        }
        /// <summary>
        /// No empty first item is added by this overload.
        /// </summary>
        public static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, string pValueField, string pTextField)
        {
            BindListControl(pCtl, pId, pDt, pValueField, pTextField, false, null, null);
        }
        public static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, string pValueField, string pTextField)
        {
            BindListControl(pListControl, pDt, pValueField, pTextField, false, null, null);
        }
        public static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt)
        {
            BindListControl(pCtl, pId, pDt, null, null, false, null, null);
        }
        public static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt)
        {
            BindListControl(pListControl, pDt, null, null, false, null, null);
        }
        public static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, bool pIsAddEmptyItem)
        {
            BindListControl(pCtl, pId, pDt, null, null, pIsAddEmptyItem, null, null);
        }
        public static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, bool pIsAddEmptyItem)
        {
            BindListControl(pListControl, pDt, null, null, pIsAddEmptyItem, null, null);
        }
        public static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControl(pCtl, pId, pDt, null, null, pIsAddEmptyItem, pEmptyItemText, null);
        }
        public static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControl(pListControl, pDt, null, null, pIsAddEmptyItem, pEmptyItemText, null);
        }
        private static void BindListControl(System.Web.UI.Control pCtl, string pId, System.Data.DataTable pDt, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            BindListControl(pCtl, pId, pDt, null, null, pIsAddEmptyItem, pEmptyItemText, pEmptyItemValue);
        }
        private static void BindListControl(System.Web.UI.WebControls.ListControl pListControl, System.Data.DataTable pDt, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            BindListControl(pListControl, pDt, null, null, pIsAddEmptyItem, pEmptyItemText, pEmptyItemValue);
        }

        /// <summary>
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pCtl">透過HttpContext的Page Object</param>
        /// <param name="pId">要綁定的ListControl ID</param>
        /// <param name="pDty">回傳集合資料表</param>
        public static void BindListControlByDictData(System.Web.UI.Control pCtl, string pId, System.Collections.Generic.Dictionary<string, string> pDty)
        {
            // An ID that is not found binds nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlByDictData(s_Tmplc, pDty);
            }
        }
        /// <summary>
        /// 綁定 ListControl 使用時不需找出其控制項 ID！
        /// </summary>
        /// <param name="pListControl">要綁定的ListControl Object</param>
        /// <param name="pDty">回傳集合資料表</param>
        public static void BindListControlByDictData(System.Web.UI.WebControls.ListControl pListControl, System.Collections.Generic.Dictionary<string, string> pDty)
        {
            // The catch only rethrows, so binding errors reach the caller.
            try
            {
                //依控制項類型執行相應的程式
                if (pListControl != null)
                {
                    //設定資料集
                    pListControl.DataSource = pDty;
                    //搜尋欄位
                    pListControl.DataValueField = "Key";
                    //顯示欄位
                    pListControl.DataTextField = "Value";
                    //執行資料繫結
                    pListControl.DataBind();
                }
            }
            catch (Exception) //回傳例外錯誤訊息
            {
                // Rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pCtl">透過HttpContext的Page Object</param>
        /// <param name="pId">要綁定的ListControl ID</param>
        /// <param name="pList">回傳集合資料表</param>
        public static void BindListControlByListData(System.Web.UI.Control pCtl, string pId, System.Collections.Generic.List<string> pList)
        {
            // An ID that is not found binds nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlByListData(s_Tmplc, pList);
            }
        }
        /// <summary>
        /// 綁定 ListControl 使用時不需找出其控制項 ID！
        /// </summary>
        /// <param name="pListControl">要綁定的ListControl Object</param>
        /// <param name="pList">回傳集合資料表</param>
        public static void BindListControlByListData(System.Web.UI.WebControls.ListControl pListControl, System.Collections.Generic.List<string> pList)
        {
            if (pListControl != null)
            {
                // Each string becomes both value and text. ToDictionary throws on duplicate
                // strings, and a null list throws before binding.
                BindListControlByDictData(pListControl, pList.ToDictionary(x => x, x => x));
            }
        }
        #endregion

        #region BindListControlDataOfYear

        /// <summary>
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pCtl">透過HttpContext的Page Object</param>
        /// <param name="pId">要綁定的ListControl ID</param>
        /// <param name="pInitYear">起始年份</param>
        /// <param name="pCount">年份筆數</param>
        /// <param name="pRangeType">年份顯示範圍方式</param>
        public static void BindListControlDataOfYear(System.Web.UI.Control pCtl, string pId, Int32 pInitYear, Int32 pCount, EnumExt.BindDDLYearRangeType pRangeType)
        {
            // An ID that is not found binds nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlDataOfYear(s_Tmplc, pInitYear, pCount, pRangeType);
            }
        }
        /// <summary>
        /// 綁定 ListControl 使用時不需找出其控制項 ID！
        /// </summary>
        /// <param name="pListControl">繫結的 ListControl Object</param>
        /// <param name="pInitYear">起始年份</param>
        /// <param name="pCount">年份筆數</param>
        /// <param name="pRangeType">年份顯示範圍方式</param>
        public static void BindListControlDataOfYear(System.Web.UI.WebControls.ListControl pListControl, Int32 pInitYear, Int32 pCount, EnumExt.BindDDLYearRangeType pRangeType)
        {
            // A null control is ignored.
            if (pListControl != null)
            {
                //設定參數預設值
                pInitYear = (pInitYear != 0 ? pInitYear : DateTime.Now.Year);
                // Zero means defaults: the current year and one entry. Negative counts are not
                // changed and produce no entries.
                pCount = (pCount != 0 ? pCount : 1);

                // When the configuration asks for the Taiwan calendar, years are shown as Minguo
                // years, which are the Gregorian year minus 1911.
                var s_IsTaiwanCalendar = ConfigExt.GetIsTaiwanCalendar();
                var s_Dty = new Dictionary<string, string>();
                // Example: 2024 becomes 113 under the Taiwan calendar.
                Int32 s_InitYear = (s_IsTaiwanCalendar ? pInitYear - 1911 : pInitYear);
                Int32 s_Count = pCount;
                // Minguo years are padded to three digits and Gregorian years to four, so 99 shows
                // as "099".
                string s_Format = (s_IsTaiwanCalendar ? "000" : "0000");

                //計算年份
                if (pRangeType == EnumExt.BindDDLYearRangeType.Before)
                {
                    // Before ends the range at the start year: start 2024, count 5 gives 2020 to
                    // 2024.
                    s_InitYear = s_InitYear - pCount + 1;
                }
                else if (pRangeType == EnumExt.BindDDLYearRangeType.Center)
                {
                    // Center puts the start year in the middle: 2024, count 5 gives 2022 to 2026;
                    // an even count 4 gives 2022 to 2025.
                    s_InitYear = s_InitYear - (pCount / 2);
                }
                else if (pRangeType == EnumExt.BindDDLYearRangeType.After)
                {
                }

                //產生下拉式資料集
                for (var i = s_InitYear; i < s_InitYear + s_Count; i++)
                {
                    // The key is unpadded and the text is padded, so the item value is "99" while
                    // "099" is shown.
                    s_Dty.Add(i.ToString(), i.ToString(s_Format));
                }

                BindListControlByDictData(pListControl, s_Dty);
            }
        }

        /// <summary>
        /// 綁定 ListControl 使用時需找出其控制項 ID！
        /// </summary>
        /// <param name="pCtl">透過HttpContext的Page Object</param>
        /// <param name="pId">要綁定的ListControl ID</param>
        public static void BindListControlDataOfMonth(System.Web.UI.Control pCtl, string pId)
        {
            // An ID that is not found binds nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlDataOfMonth(s_Tmplc);
            }
        }
        /// <summary>
        /// 綁定 ListControl 使用時不需找出其控制項 ID！
        /// </summary>
        /// <param name="pListControl">繫結的 ListControl Object</param>
        public static void BindListControlDataOfMonth(System.Web.UI.WebControls.ListControl pListControl)
        {
            if (pListControl != null)
            {
                var s_Dty = new Dictionary<string, string>();

                //產生下拉式資料集 
                for (var intMonth = 1; intMonth <= 12; intMonth++)
                {
                    // Values run "1" to "12" and the texts are padded "01" to "12".
                    s_Dty.Add(intMonth.ToString(), intMonth.ToString("00"));
                }

                BindListControlByDictData(pListControl, s_Dty);
            }
        }

       #endregion

        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.Control pCtl, string pId, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            // An ID that is not found binds nothing and raises no error.
            var s_Tmplc = pCtl.FindControlEx(pId) as ListControl;
            if (s_Tmplc != null)
            {
                BindListControlData(s_Tmplc, pListControlDataType, pIsAddEmptyItem, pEmptyItemText, pEmptyItemValue);
            }
        }
        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.WebControls.ListControl pListControl, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem, string pEmptyItemText, string pEmptyItemValue)
        {
            if (pListControl != null)
            {
                //執行程式
                switch (pListControlDataType)
                {
                    // Type values other than YesNo and MaleFemale bind no data, but an empty first
                    // item can still be added.
                    case EnumExt.ListControlDataType.YesNo:
                        BindListControlDataOfYesNo(pListControl);
                        break;
                    case EnumExt.ListControlDataType.MaleFemale:
                        BindListControlDataOfMaleFemale(pListControl);
                        break;
                }

                //下拉式清單初始指定為空
                if (pIsAddEmptyItem)
                {
                    pEmptyItemText = (!string.IsNullOrEmpty(pEmptyItemText) ? pEmptyItemText : "請選擇...");
                    pEmptyItemValue = (!string.IsNullOrEmpty(pEmptyItemValue) ? pEmptyItemValue : string.Empty);
                    // Inserted after the data is bound, so binding does not clear it.
                    pListControl.Items.Insert(0, new ListItem(pEmptyItemText, pEmptyItemValue));
                }
            }
        }

        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.Control pCtl, string pId, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControlData(pCtl, pId, pListControlDataType, pIsAddEmptyItem, pEmptyItemText, null);
        }
        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.WebControls.ListControl pListControl, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem, string pEmptyItemText)
        {
            BindListControlData(pListControl, pListControlDataType, pIsAddEmptyItem, pEmptyItemText, null);
        }

        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.Control pCtl, string pId, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem)
        {
            BindListControlData(pCtl, pId, pListControlDataType, pIsAddEmptyItem, null, null);
        }
        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.WebControls.ListControl pListControl, EnumExt.ListControlDataType pListControlDataType, bool pIsAddEmptyItem)
        {
            BindListControlData(pListControl, pListControlDataType, pIsAddEmptyItem, null, null);
        }

        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.Control pCtl, string pId, EnumExt.ListControlDataType pListControlDataType)
        {
            BindListControlData(pCtl, pId, pListControlDataType, false, null, null);
        }
        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// 此函數依照 EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControlDataType">要繫結的資料類型</param>
        public static void BindListControlData(System.Web.UI.WebControls.ListControl pListControl, EnumExt.ListControlDataType pListControlDataType)
        {
            BindListControlData(pListControl, pListControlDataType, false, null, null);
        }

        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// By <br />EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControl">繫結的 ListControl Object</param>
        private static void BindListControlDataOfYesNo(System.Web.UI.WebControls.ListControl pListControl)
        {
            if (pListControl != null)
            {
                //產生下拉式資料集
                var pDty = new Dictionary<string, string>();
                // The values are "0" for no and "1" for yes.
                pDty.Add("0", "否");
                pDty.Add("1", "是");

                //執行資料繫結
                BindListControlByDictData(pListControl, pDty);
            }
        }
        /// <summary>
        /// 綁定 ListControl Is Get 資料使用時不需找出其控制項 ID！<br />
        /// 因為相關用途類型資料無需要透過 SQLData or DataTable 進行較小型態的 ListControl，
        /// By <br />EnumExt.ListControlDataType 自動找出開頭並將其設定為 ListControl 資料，並進行綁定。
        /// </summary>
        /// <param name="pListControl">繫結的 ListControl Object</param>
        private static void BindListControlDataOfMaleFemale(System.Web.UI.WebControls.ListControl pListControl)
        {
            if (pListControl != null)
            {
                //產生下拉式資料集
                var pDty = new Dictionary<string, string>();
                // The values are "0" for female and "1" for male.
                pDty.Add("0", "女");
                pDty.Add("1", "男");

                //執行資料繫結
                BindListControlByDictData(pListControl, pDty);
            }
        }

        #endregion

   } //End Class
} //End Namespace
