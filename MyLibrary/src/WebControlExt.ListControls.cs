using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MyLibrary.Plugin;
using ToolsFun;

namespace MyLibrary
{
    public static partial class WebControlExt
    {
        /// <summary>
        /// 設定控制項的值
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        [Obsolete("SetControlValue 無法擴充為強型別，有誤用的風險！", true)]
        public static void SetControlValue(Control pID, string pValue)
        {
            Page cPage = HttpContext.Current.Handler as Page;
            // This looks the control up again on the current page by its ID. HttpContext.Current
            // must exist and its handler must be a Page, and controls inside naming containers may
            // not be found this way.
            SetControlValue(cPage, pID.ID, pValue, null, null);
        }

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 SetListControlValueByListData()
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="lstValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlValueByListData()", true)]
        public static void SetListControlValue(Control pParent, string pID, List<string> lstValue)
        {
            SetListControlValueByListData(pParent, pID, lstValue);
        }

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 SetListControlValueByListData()
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="lstValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlValueByListData()", true)]
        public static void SetListControlValue(ListControl pListControl, List<string> lstValue)
        {
            SetListControlValueByListData(pListControl, lstValue);
        }

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 SetListControlListItem()
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pText"></param>
        /// <param name="pValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlListItem()", true)]
        public static void SetDropDownListItem(Control pParent, string pID, string pText, string pValue, bool pIsClearAll)
        {
            DropDownList cDDL = ControlExt.FindControlEx(pParent, pID) as DropDownList;

            if (cDDL != null)
            {
                ListItem cLI = new ListItem();
                cLI.Text = pText;
                cLI.Value = pValue;

                if (pIsClearAll)
                {
                    cDDL.Items.Clear();
                }

                cDDL.Items.Add(cLI);
            }
        }

        /// <summary>
        /// 此函數已有替代函數並不再維護，請使用 SetListControlListItem()
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pText"></param>
        /// <param name="pValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlListItem()", true)]
        public static void SetDropDownListItem(Control pParent, string pID, string pText, string pValue)
        {
            SetDropDownListItem(pParent, pID, pText, pValue,false);
        }

        /// <summary>
        /// 設定 DropDownList 項目
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pText"></param>
        /// <param name="pValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlListItem()", true)]
        public static void SetDropDownListItem(DropDownList pID, string pText, string pValue, bool pIsClearAll)
        {
            Page cPage = HttpContext.Current.Handler as Page;
            // The same page-level lookup by ID is used here. The DropDownList instance passed in
            // is used only for its ID.
            SetDropDownListItem(cPage, pID.ID, pText, pValue, pIsClearAll);
        }

        /// <summary>
        /// 設定 DropDownList 項目
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pText"></param>
        /// <param name="pValue"></param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 SetListControlListItem()", true)]
        public static void SetDropDownListItem(DropDownList pID, string pText, string pValue)
        {
            SetDropDownListItem(pID, pText, pValue, false);
        }
        
        /// <summary>
        /// 設定 Control 的值(直接給定值，若值為資料日期時可指定格式，會轉換日期格式或數值)
        /// 請盡量使用 pType 型別為 MyLibrary.EnumExt.ControlValueType 的函式
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pType">Control</param>
        /// <param name="pFormat"></param>
        [Obsolete("請盡量使用 pType 型別為 MyLibrary.EnumExt.ControlValueType 的函式！", true)]
        public static void SetControlValue(Control pParent, string pID, string pValue, string pType, string pFormat)
        {
            EnumExt.ControlValueType cType = EnumExt.ControlValueType.None;

            // "D" and "N" (any case) map to Date and Numeric. Any other code falls back to None,
            // with no formatting.
            if (string.Compare(pType, "D", true) == 0)
            {
                cType = EnumExt.ControlValueType.Date;
            }
            else if (string.Compare(pType, "N", true) == 0)
            {
                cType = EnumExt.ControlValueType.Numeric;
            }

            SetControlValue(pParent, pID, pValue, cType, pFormat);
        }

        /// <summary>
        /// 設定 Control 的值(直接給定值，若值為資料日期時可指定格式，會轉換日期格式或數值)
        /// 請盡量使用 pType 型別為 MyLibrary.EnumExt.ControlValueType 的函式
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pType">Control</param>
        [Obsolete("請盡量使用 pType 型別為 MyLibrary.EnumExt.ControlValueType 的函式！", true)]
        public static void SetControlValue(Control pParent, string pID, string pValue, string pType)
        {
            SetControlValue(pParent, pID, pValue, pType, null);
        }

        #region FOR VISION 1.2 ..
        /// <summary>
        /// 指定控制項是否為具多選值的 ListControl 類別
        /// </summary>
        /// <param name="pCtl"></param>
        /// <param name="pId"></param>
        /// <returns></returns>
        public static bool IsMultiListControl(Control pCtl, string pId)
        {
            ListControl cCtrl = pCtl.FindControlEx(pId) as ListControl;
            if (cCtrl != null)
            {
                return IsMultiListControl(cCtrl);
            }

            return false;
        }

        /// <summary>
        /// 指定 ListControl 是否為具多選值的 ListControl 類別        
        /// </summary>
        /// <param name="pListControl"></param>
        /// <returns></returns>
        public static bool IsMultiListControl(ListControl pListControl)
        {
            // This cast is done before the null check. It yields null for non-ListBox controls,
            // but is used only after `is ListBox` succeeds.
            ListBox cListBox = pListControl as ListBox;

            if (pListControl != null)
            {
                // Only CheckBoxList, multi-mode ListBox and other ListControl types count as
                // multi-select.
                if (pListControl is DropDownList || pListControl is RadioButtonList || (pListControl is ListBox && cListBox.SelectionMode == ListSelectionMode.Single))
                {
                    return false;
                }
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pSeparator">因為是具多選值，所以指定項目的間隔符號</param>
        /// <param name="pIsMustAdd">當值不存在 ListControl 的 Item 強制加入</param>
        public static void SetListControlValue(Control pParent, string pID, string pValue, string pSeparator, bool pIsMustAdd)
        {
            ListControl cCtrl = pParent.FindControlEx(pID) as ListControl;
            if (cCtrl != null)
            {
                SetListControlValue(cCtrl, pValue, pSeparator, pIsMustAdd);
            }
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        /// <param name="pSeparator">因為是具多選值，所以指定項目的間隔符號</param>
        /// <param name="pIsMustAdd">當值不存在 ListControl 的 Item 強制加入</param>
        public static void SetListControlValue(ListControl pListControl, string pValue, string pSeparator, bool pIsMustAdd)
        {
            // A null value leaves the current selection untouched. An empty string instead becomes
            // a one-item list and clears the selection.
            if (pValue == null) { return; }

            List<string> lstValue = new List<string>();
            if (!string.IsNullOrEmpty(pSeparator))
            {
                // StringSplitOptions.None keeps empty entries. For example, "A,,B" split on ","
                // gives "A", "", "B"; the empty entry selects an item with an empty value if one
                // exists.
                string[] arrValue = pValue.Split(new String[] { pSeparator }, StringSplitOptions.None);
                lstValue = arrValue.ToList();
            }
            else
            {
                //不是多選值的 lstValue Json 值，又目前系統所取的值為 Json 字串值，改為 Array [] 已相容
                if (pValue.Contains("[") && pValue.Contains("]"))
                {
                    lstValue = JsonConvertExt.GetDeserializeData<List<string>>(pValue);
                }
                else
                {
                    lstValue.Add(pValue);
                }
            }

            // If the JSON parses to null or to an empty list, the existing selection is kept.
            if (lstValue != null && lstValue.Count > 0)
            {
                // The selection is cleared first, so only the given values end up selected.
                pListControl.ClearSelection();

                //先找指定 lstValue 的 Value 是否存在於 ListControl.Items 中
                //如有則指定為選取項目，反之加入 ListControl.Items 中
                foreach (String value in lstValue)
                {
                    ListItem cLItem = pListControl.Items.FindByValue(value);
                    if (cLItem != null)
                    {
                        // On a single-select control, only the last matching value stays selected.
                        if (!IsMultiListControl(pListControl)) { pListControl.ClearSelection(); }
                        cLItem.Selected = true;
                    }
                    else
                    {
                        if (pIsMustAdd)
                        {
                            // Values not in the list are added only when pIsMustAdd is true and
                            // the value is not empty. The added item's text carries a "*" prefix
                            // to mark it as forced.
                            if (!string.IsNullOrEmpty(value))
                            {
                                if (!IsMultiListControl(pListControl)) { pListControl.ClearSelection(); }
                                cLItem = new ListItem()
                                {
                                    Selected = true,
                                    Text = "*" + value,
                                    Value = value,
                                };

                                pListControl.Items.Insert(pListControl.Items.Count, cLItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pSeparator">因為是具多選值，所以指定項目的間隔符號</param>
        public static void SetListControlValue(Control pParent, string pID, string pValue, string pSeparator)
        {
            SetListControlValue(pParent, pID, pValue, pSeparator, false);
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        /// <param name="pSeparator">因為是具多選值，所以指定項目的間隔符號</param>
        public static void SetListControlValue(ListControl pListControl, string pValue, string pSeparator)
        {
            SetListControlValue(pListControl, pValue, pSeparator, false);
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pIsMustAdd"></param>
        public static void SetListControlValue(Control pParent, string pID, string pValue, bool pIsMustAdd)
        {
           SetListControlValue(pParent, pID, pValue, string.Empty, pIsMustAdd);
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        /// <param name="pIsMustAdd"></param>
        public static void SetListControlValue(ListControl pListControl, string pValue, bool pIsMustAdd)
        {
            SetListControlValue(pListControl, pValue, string.Empty, pIsMustAdd);
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        public static void SetListControlValue(Control pParent, string pID, string pValue)
        {
            SetListControlValue(pParent, pID, pValue, string.Empty, false);
        }

        /// <summary>
        /// 設定 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        public static void SetListControlValue(ListControl pListControl, string pValue)
        {
            SetListControlValue(pListControl, pValue, string.Empty, false);
        }

        #region FOR NST 2.0.2 ..

        /// <summary>
        /// 設定 ListControl 的值(以 List<String> 資料指定項目資料)
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="lstValue"></param>
        public static void SetListControlValueByListData(Control pParent, string pID, List<string> lstValue)
        {
            ListControl cCtrl = pParent.FindControlEx(pID) as ListControl;
            if (cCtrl != null)
            {
                SetListControlValueByListData(cCtrl, lstValue);
            }
        }

        /// <summary>
        /// 設定 ListControl 的值(以 List<String> 資料指定項目資料)
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="lstValue"></param>
        public static void SetListControlValueByListData(ListControl pListControl, List<string> lstValue)
        {
            if (pListControl != null)
            {
                //為了符合 Web_Ext_SetListControlValue 的第三參數，固定服用 ", " 來當作 pForSplit 的參數值
                string mForSplit = ", ";
                // A null list throws here. Values that themselves contain ", " are split apart
                // when parsed.
                string mValue = string.Join(mForSplit, lstValue.ToArray());
                SetListControlValue(pListControl, mValue, mForSplit);
            }
        }
        
        /// <summary>
        /// 取得 ListControl 的集合值(以 Dictionary (KeyValuePair<String,String>) 資料取得項目資料)        
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pIsAllListItem"></param>
        /// <returns></returns>
        public static Dictionary<String, String> GetListControlValueByDictData(Control pParent, string pID, bool pIsAllListItem)
        {
            ListControl cCtrl = pParent.FindControlEx(pID) as ListControl;
            if (cCtrl != null)
            {
                return GetListControlValueByDictData(cCtrl, pIsAllListItem);
            }

            return null;
        }

        /// <summary>
        /// 取得 ListControl 的集合值(以 Dictionary (KeyValuePair<String,String>) 資料取得項目資料)
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pIsAllListItem"></param>
        /// <returns></returns>
        public static Dictionary<String, String> GetListControlValueByDictData(ListControl pListControl, bool pIsAllListItem)
        {
            if (pListControl != null)
            {
                Dictionary<String, String> pDictData = new Dictionary<String, String>();

                foreach (ListItem item in pListControl.Items)
                {
                    if (!pIsAllListItem)
                    {
                        if (item.Selected)
                        {
                            // Item values become dictionary keys, so items with the same value
                            // collapse into one entry. A null value throws as well.
                            pDictData[item.Value] = item.Text;
                        }
                    }
                    else
                    {
                        pDictData[item.Value] = item.Text;
                    }
                }

                return pDictData;
            }
            return null;
        }

        /// <summary>
        /// 取得 ListControl 的集合值(以 Dictionary (KeyValuePair<String,String>) 資料取得項目資料)
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static Dictionary<String, String> GetListControlValueByDictData(Control pParent, string pID)
        {
            return GetListControlValueByDictData(pParent, pID, false);
        }

        /// <summary>
        /// 取得 ListControl 的集合值(以 Dictionary (KeyValuePair<String,String>) 資料取得項目資料)
        /// </summary>
        /// <param name="pListControl"></param>
        /// <returns></returns>
        public static Dictionary<String, String> GetListControlValueByDictData(ListControl pListControl)
        {
            return GetListControlValueByDictData(pListControl, false);
        }

        /// <summary>
        /// 取得 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pIsOnlySelected"></param>
        /// <returns></returns>
        public static string GetListControlValue(Control pParent, string pID, bool pIsOnlySelected)
        {
            ListControl cCtrl = pParent.FindControlEx(pID) as ListControl;
            if (cCtrl != null)
            {
                return GetListControlValue(cCtrl, pIsOnlySelected);
            }

            return null;
        }

        /// <summary>
        /// 取得 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pIsOnlySelected"></param>
        /// <returns></returns>
        public static string GetListControlValue(ListControl pListControl, bool pIsOnlySelected)
        {
            if (pListControl != null)
            {
                string mValue = string.Empty;
                // The flag is inverted because the dictionary call asks for all items, while this
                // one asks for selected items only.
                Dictionary<String, String> cDictValue = GetListControlValueByDictData(pListControl, !pIsOnlySelected);

                if (cDictValue != null && cDictValue.Count > 0)
                {
                    // The text "null" in any case is turned into a real null, matching
                    // GetListItemCollectionValue.
                    var cLstValue = cDictValue.Select(xKvp => string.Compare(xKvp.Key, "null", true) == 0 ? null : xKvp.Key).ToList();

                    //假如是多選值，則多傳 pSeparator 值以分隔多個選個值
                    if (pIsOnlySelected)
                    {
                        if (IsMultiListControl(pListControl))
                        {
                            mValue = JsonConvertExt.SetSerializeData(cLstValue);
                        }
                        else
                        {
                            // A single-select list returns a bare value. With nothing selected the
                            // dictionary is empty, so the result is "".
                            mValue = cLstValue[0];
                        }
                    }
                    else
                    {
                        // Reading all items always gives a JSON array, whatever the selection
                        // mode.
                        mValue = JsonConvertExt.SetSerializeData(cLstValue);
                    }
                }

                return mValue;
            }

            return null;
        }

        /// <summary>
        /// 取得 ListControl 的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetListControlValue(Control pParent, string pID)
        {
            return GetListControlValue(pParent, pID, false);
        }

        /// <summary>
        /// 取得 ListControl 的值
        /// </summary>
        /// <param name="pListControl"></param>
        /// <returns></returns>
        public static string GetListControlValue(ListControl pListControl)
        {
            return GetListControlValue(pListControl, false);
        }

        /// <summary>
        /// 設定 ListControl 項目
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pText"></param>
        public static void SetListControlListItem(Control pCtl, string pID, string pValue, string pText, bool pIsClearAll)
        {
            ListControl cCtl = pCtl.FindControlEx(pID) as ListControl;
            if (cCtl != null)
            {
                SetListControlListItem(cCtl, pValue, pText, pIsClearAll);
            }
        }

        /// <summary>
        /// 設定 ListControl 項目
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        /// <param name="pText"></param>
        public static void SetListControlListItem(ListControl pListControl, string pValue, string pText, bool pIsClearAll)
        {
            if (pListControl != null)
            {
                ListItem cItem = new ListItem();
                cItem.Text = pText;
                cItem.Value = pValue;

                if (pIsClearAll)
                {
                    // Clearing happens before the add, so pIsClearAll leaves exactly this one
                    // item.
                    pListControl.Items.Clear();
                }
                pListControl.Items.Add(cItem);
            }
        }

        /// <summary>
        /// 設定 ListControl 項目
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pText"></param>
        public static void SetListControlListItem(Control pCtl, string pID, string pValue, string pText)
        {
            SetListControlListItem(pCtl, pID, pValue, pText, false);
        }

        /// <summary>
        /// 設定 ListControl
        /// </summary>
        /// <param name="pListControl"></param>
        /// <param name="pValue"></param>
        /// <param name="pText"></param>
        public static void SetListControlListItem(ListControl pListControl, string pValue, string pText)
        {
            SetListControlListItem(pListControl, pValue, pText, false);
        }

        #endregion

    }
}
