/*
 * Reads and writes the values, enabled state, read-only flag, visibility and tooltips of ASP.NET
 * server controls found by ID under a parent, and copies values between a control tree and a
 * DataRow, a string dictionary or a model object. Single-control methods pick a branch from the
 * control's runtime type, converting dates and numbers on the way in and out. Tree-walking methods
 * recurse through child controls and act only on leaves whose ID, minus a three-character prefix,
 * names a field. Look-ups by ID go through FindControlEx, and list controls reuse the
 * SetListControlValue and GetListControlValue members of this partial class. The BindContainer
 * overloads bind a DataTable and, for a GridView, draw a one-cell message row when the table is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using TM.ServerControl;
using MyLibrary;
using MyLibrary.Plugin;
using ToolsFun;

namespace MyLibrary
{
    /// <summary>
    /// Web Server 控制項的擴充函式
    /// </summary>
    public static partial class WebControlExt
    {
        /// <summary>
        /// 指定控制項是否存在
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static bool IsExist(this WebControl pParent, string pID)
        {
            // An extension method can be called on a null receiver, so this null check turns that
            // case into false instead of calling ControlExt.IsExist.
            Control ctrl = pParent;
            if (ctrl != null)
            {
                return ControlExt.IsExist(ctrl, pID);
            }

            return false;
        }

        /// <summary>
        /// 指定 WebControl 的 Enabled 是否可用
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pEnable">當為 true 時 Control 物件為可用，反之 Control 物件為不可用</param>
        public static void SetControlsEnable(this WebControl pCtrl, bool pEnable)
        {
            // A ListControl is treated as a leaf even if it has children, so its own Enabled flag
            // is set. Any other container is only recursed into and never has its own Enabled flag
            // changed.
            if (pCtrl.HasControls() && !(pCtrl is ListControl))
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    // Each child goes by type: a WebControl back into this overload, an
                    // HtmlControl to SetHtmlControlEnable, anything else to the Control overload,
                    // which only recurses further.
                    if (ctls is WebControl)
                    {
                        WebControl cCtl = (WebControl)ctls;
                        SetControlsEnable(cCtl, pEnable);
                    }
                    else if (ctls is HtmlControl)
                    {
                        HtmlControl cCtl = (HtmlControl)ctls;
                        SetHtmlControlEnable(cCtl, pEnable);
                    }
                    else if (ctls != null)
                    {
                        // ctls has static type Control here, so this call binds to
                        // SetControlsEnable(Control, bool), not back to this extension.
                        SetControlsEnable(ctls, pEnable);
                    }
                }
            }
            else
            {
                if (pCtrl is ListControl)
                {
                    pCtrl.Enabled = pEnable;
                }
                else
                {
                    // A leaf is skipped when hidden, when it is a naming container, or when it is
                    // a Label or TableCell, so those keep their current Enabled value.
                    if (pCtrl.Visible == true &&
                        !(pCtrl is INamingContainer) && !(pCtrl is Label) && !(pCtrl is TableCell))
                    {
                        pCtrl.Enabled = pEnable;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other overloads this one does not recurse. It sets Enabled on the single
        /// control found by ID and does nothing when the match is missing or is not a WebControl.
        /// </summary>
        public static void SetControlsEnable(this Control pCtrl, string pID, bool pEnable)
        {
            Control ctrl = pCtrl.FindControlEx(pID);

            if (ctrl is WebControl)
            {
                ((WebControl)ctrl).Enabled = pEnable;
            }
        }

        /// <summary>
        /// 指定 Control 的 Enabled 是否可用
        /// </summary>
        /// <param name="pControl"></param>
        /// <param name="pEnable">當為 true 時 Control 物件為可用，反之 Control 物件為不可用</param>
        public static void SetControlsEnable(Control pControl, bool pEnable)
        {
            // This overload has no leaf case of its own, so a non-WebControl leaf is left
            // untouched. An HtmlControl reached here is only recursed into and never gets Disabled
            // set, because only the WebControl overload calls SetHtmlControlEnable.
            if (pControl.HasControls())
            {
                foreach (Control ctls in pControl.Controls)
                {
                    if (ctls is WebControl)
                    {
                        WebControl cCtl = (WebControl)ctls;
                        // cCtl is typed WebControl, so overload resolution picks the more specific
                        // WebControl version, which applies the leaf rules.
                        SetControlsEnable(cCtl, pEnable);
                    }
                    else
                    {
                        SetControlsEnable(ctls, pEnable);
                    }
                }
            }
        }

        /// <summary>
        /// 指定 WebControl 的 Enabled 是否可用
        /// </summary>
        /// <param name="pBaseUC"></param>
        /// <param name="pEnable">當為 true 時 Control 物件為可用，反之 Control 物件為不可用</param>
        public static void SetControlsEnable(BaseForm.baseUC pBaseUC, bool pEnable)
        {
            // Only the direct children are dispatched; the user control object itself is not
            // changed here.
            foreach (Control ctls in pBaseUC.Controls)
            {
                if (ctls is WebControl)
                {
                    WebControl cCtl = (WebControl)ctls;
                    SetControlsEnable(cCtl, pEnable);
                }
                else
                {
                    SetControlsEnable(ctls, pEnable);
                }
            }
        }

        /// <summary>
        /// 指定 HtmlControl 的 Disabled 是否可用
        /// </summary>
        /// <param name="pHtmlControl"></param>
        /// <param name="pEnable">當為 true 時 HtmlControl 物件為可用，反之 HtmlControl 物件為不可用</param>
        public static void SetHtmlControlEnable(this HtmlControl pHtmlControl, bool pEnable)
        {
            // Disabled is the inverse of the requested state, so pEnable true clears Disabled.
            pHtmlControl.Disabled = !pEnable;
        }

        /// <summary>
        /// 設定 Control 的值(直接給定值，若值為資料日期時可指定格式，會轉換日期格式或數值)
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        /// <param name="pType">Control</param>
        /// <param name="pFormat"></param>
        public static void SetControlValue(Control pParent, string pID, string pValue, EnumExt.ControlValueType pType, string pFormat)
        {
            // A control that is not found is ignored without an error.
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                SetControlValue(ctrl, pValue, pType, pFormat);
            }
        }

        /// <summary>
        /// Converts pValue as pType and pFormat say, then writes the result into the property that
        /// the control's runtime type exposes; control types not handled below are left unchanged.
        /// </summary>
        public static void SetControlValue(Control pID, string pValue, EnumExt.ControlValueType pType, string pFormat)
        {
            Control ctrl = pID;
            String sValue = pValue;

            if (ctrl is TextBox)
            {
                //使用 DatePickerTextBox TM.ServerControl & TM.ServerControl.dll 顯示日期 (台曆)
                if (ctrl is DatePickerTextBox)
                {
                    // A DatePickerTextBox always takes the Date path, whatever pType the caller
                    // passed, so it never receives raw or numeric text.
                    pType = EnumExt.ControlValueType.Date;
                }
            }

            if (ctrl != null)
            {
                DateTime cDate;

                // None, and any value with no case below, falls through the switch, so the value
                // is written unconverted.
                switch (pType)
                {
                    case EnumExt.ControlValueType.Date:
                        // Null or empty input skips conversion and is written as it is.
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            cDate = new DateTime();
                            // Text that does not parse as a date is replaced by an empty string,
                            // so the control is cleared rather than left showing the unparsed
                            // text.
                            if (DateTimeExt.IsValidDateTime(sValue, out cDate))
                            {
                                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : "yyyy/MM/dd";
                                // When the configured DateCulture equals zh-TW, ignoring case, a
                                // plain text control gets the result of
                                // DateTimeExt.ToTaiwanCalendar, while a DatePickerTextBox still
                                // gets cDate.ToString(pFormat). Any other culture setting uses
                                // cDate.ToString for every control.
                                if (string.Compare(ConfigExt.GetAppConfig(EnumExt.ConfigEnum.DateCulture), "zh-TW", true) == 0)
                                {
                                    if (ctrl is DatePickerTextBox)
                                    {
                                        sValue = cDate.ToString(pFormat);
                                    }
                                    else
                                    {
                                        sValue = DateTimeExt.ToTaiwanCalendar(cDate, pFormat); 
                                    }
                                }
                                else
                                {
                                    sValue = cDate.ToString(pFormat);
                                }
                            }
                            else
                            {
                                sValue = string.Empty;
                            }
                        }
                        break;

                    case EnumExt.ControlValueType.DateTime:
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            cDate = new DateTime();
                            if (DateTimeExt.IsValidDateTime(sValue, out cDate))
                            {
                                // Same as Date, but the default format adds 24-hour time, and
                                // there is no separate DatePickerTextBox branch.
                                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : "yyyy/MM/dd HH:mm:ss";
                                if (string.Compare(ConfigExt.GetAppConfig(EnumExt.ConfigEnum.DateCulture), "zh-TW", true) == 0)
                                {
                                    // A DatePickerTextBox never reaches this branch, because pType
                                    // was forced to Date above.
                                    sValue = DateTimeExt.ToTaiwanCalendar(cDate, pFormat); 
                                }
                                else
                                {
                                    sValue = cDate.ToString(pFormat);
                                }
                            }
                            else
                            {
                                sValue = string.Empty;
                            }
                        }
                        break;

                    case EnumExt.ControlValueType.Time:
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            cDate = new DateTime();
                            if (DateTimeExt.IsValidDateTime(sValue, out cDate))
                            {
                                // Time ignores the DateCulture setting; with the default format
                                // the date part of the parsed value is dropped.
                                pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : "HH:mm:ss";
                                sValue = cDate.ToString(pFormat);
                            }
                            else
                            {
                                sValue = string.Empty;
                            }
                        }
                        break;

                    case EnumExt.ControlValueType.Numeric:
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            decimal dValue = 0;
                            // The result of TryParse is ignored, so text that does not parse
                            // leaves dValue at 0, and "abc" is written as "0".
                            decimal.TryParse(sValue, out dValue);
                            pFormat = !string.IsNullOrEmpty(pFormat) ? pFormat : "#,0";
                            // pFormat is spliced into a composite format item. With the default
                            // "#,0", the input 12345.4 becomes "12,345" in a culture that groups
                            // digits with commas, since #,0 keeps no decimals.
                            sValue = string.Format("{0:" + pFormat + "}", dValue);
                        }
                        break;            
                }

                // The order of these tests matters. TextBox comes before ITextControl, which
                // TextBox also implements, and CheckBox comes before the generic branches.
                if (ctrl is TextBox)
                {
                    //使用 DatePickerTextBox TM.ServerControl & TM.ServerControl.dll 顯示日期 (台曆)
                    if (ctrl is DatePickerTextBox)
                    {
                        ((DatePickerTextBox)ctrl).Text = sValue;
                    }
                    else
                    {
                        ((TextBox)ctrl).Text = sValue;
                    }
                }
                else if (ctrl is ListControl)
                {
                    // No separator is passed, so SetListControlValue treats a value that contains
                    // both "[" and "]" as a JSON string list and anything else as one value.
                    // Values that no item has are not added.
                    SetListControlValue((ListControl)ctrl, sValue);
                }
                else if (ctrl is CheckBox)
                {
                    // "1", "Y" or "y", and "true" in any letter case check the box; any other
                    // value unchecks it.
                    if (sValue == "1" || sValue.ToUpper() == "Y" || sValue.ToLower() == "true")
                    {
                        ((CheckBox)ctrl).Checked = true;
                    }
                    else
                    {
                        ((CheckBox)ctrl).Checked = false;
                    }
                }
                else if (ctrl is ITextControl)
                {
                    ((ctrl) as ITextControl).Text = sValue;
                }
                else if (ctrl is LinkButton)
                {
                    ((LinkButton)ctrl).Text = sValue;
                }
                else if (ctrl is HiddenField)
                {
                    ((HiddenField)ctrl).Value = sValue;
                }
                else if (ctrl is HtmlInputControl)
                {
                    ((ctrl) as HtmlInputControl).Value = sValue;
                }
            }

        }

        public static void SetControlValue(Control pParent, string pID, string pValue, EnumExt.ControlValueType pType)
        {
            SetControlValue(pParent, pID, pValue, pType, null);
        }

        /// <summary>
        /// Shorthand using ControlValueType.None, so text is written unconverted, except for a
        /// DatePickerTextBox, which still gets Date conversion.
        /// </summary>
        public static void SetControlValue(this Control pParent, string pID, string pValue)
        {
            SetControlValue(pParent, pID, pValue, EnumExt.ControlValueType.None, null);
        }

        /// <summary>
        /// 填充 ControlCollection 的值
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDr"></param>
        private static void SetControlsValue(Control pParent, Control pCtrl, DataRow pDr)
        {
            // Only leaves are written: a control with children is recursed into and never set
            // itself.
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    // The immediate container is passed as the parent, so each leaf is looked up
                    // by ID inside the control that holds it directly.
                    SetControlsValue(pCtrl, ctls, pDr);
                }
            }
            else
            {
                if (pCtrl.Visible == true &&
                       !(pCtrl is INamingContainer) && !(pCtrl is Label))
                {
                    // The first three characters of the ID are dropped to get the field name, so
                    // ID "txtAmount" maps to column "Amount", and an ID of exactly three
                    // characters maps to an empty name.
                    int iPrefixLength = 3;
                    if (pCtrl.ID != null && pCtrl.ID.Length >= iPrefixLength)
                    {
                        string FieldName = pCtrl.ID.Substring(iPrefixLength, pCtrl.ID.Length - iPrefixLength);
                        // A leaf whose field has no column is skipped. The cell is turned into
                        // text with ToString, so DBNull becomes an empty string, and it is written
                        // with no type conversion.
                        if (pDr.Table.Columns.IndexOf(FieldName) > -1)
                        {
                            SetControlValue(pParent, pCtrl.ID, pDr[FieldName].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The root control serves as its own first parent.
        /// </summary>
        public static void SetControlsValue(Control pCtrl, DataRow pDr)
        {
             SetControlsValue(pCtrl, pCtrl, pDr);
        }

        /// <summary>
        /// 填充 ControlCollection 的值
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDict"></param>
        private static void SetControlsValue(Control pParent, Control pCtrl, Dictionary<string, string> pDict)
        {
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    SetControlsValue(pCtrl, ctls, pDict);
                }
            }
            else
            {
                if (pCtrl.Visible == true &&
                       !(pCtrl is INamingContainer) && !(pCtrl is Label))
                {
                    int iPrefixLength = 3;
                    if (pCtrl.ID != null && pCtrl.ID.Length >= iPrefixLength)
                    {
                        string FieldName = pCtrl.ID.Substring(iPrefixLength, pCtrl.ID.Length - iPrefixLength);
                        // Same walk as the DataRow version, but the field name must be a key of
                        // pDict under that dictionary's comparer; a missing key leaves the control
                        // unchanged.
                        if (pDict.ContainsKey(FieldName))
                        {
                            SetControlValue(pParent, pCtrl.ID, pDict[FieldName]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 填充 ControlCollection 的值
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDict"></param>
        public static void SetControlsValue(Control pCtrl, Dictionary<string, string> pDict)
        {
            SetControlsValue(pCtrl, pCtrl, pDict);
        }


        /// <summary>
        /// 取得控制項的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pType">MyLibrary.EnumExt.ControlValueType</param>
        /// <returns></returns>
        public static string GetControlValue(Control pParent, string pID, EnumExt.ControlValueType pType)
        {
            // Returns an empty string, not null, when the ID is not found.
            string sValue = string.Empty;
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                sValue = GetControlValue(ctrl, pType);
            }
            return sValue;
        }

        /// <summary>
        /// pIsNumerical 已不可用，請改用此函式 Instance::GetControlValue(Control pID, EnumExt.ControlValueType pType)
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pType">MyLibrary.EnumExt.ControlValueType</param>
        /// <returns></returns>
        public static string GetControlValue(Control pID, EnumExt.ControlValueType pType)
        {
            // Reads the control's current content as a string according to its runtime type; a
            // null control, or a type not handled below, gives an empty string.
            string sValue = string.Empty; 
            Control ctrl = pID;
            if (ctrl != null)
            {
                if (ctrl is TextBox)
                {
                    //使用 DatePickerTextBox TM.ServerControl & TM.ServerControl.dll 顯示日期 (台曆)
                    if (ctrl is DatePickerTextBox)
                    {
                        // A DatePickerTextBox ignores pType; its trimmed text goes to
                        // WebDateFun.StrToDate with 0 as the second argument.
                        sValue = ToolsFun.WebDateFun.StrToDate(((TextBox)ctrl).Text.Trim(), 0);
                    }
                    else
                    {
                        string str = ((TextBox)ctrl).Text.Trim();

                        // The text is trimmed before any conversion, and the Date, DateTime and
                        // Time cases hand checking and formatting to string extension methods.
                        switch (pType)
                        {
                            case EnumExt.ControlValueType.Date:
                                sValue = str.GetValidDateString(); 
                                break;

                            case EnumExt.ControlValueType.DateTime:
                                sValue = str.GetValidDateTimeString();
                                break;

                            case EnumExt.ControlValueType.Time:
                                sValue = str.GetValidTimeString();
                                break;

                            case EnumExt.ControlValueType.Numeric:
                                // Commas are removed before parsing, so "1,234.50" becomes
                                // "1234.50". Empty text gives null rather than "0", and text that
                                // does not parse gives "0" because the TryParse result is ignored.
                                if (!string.IsNullOrEmpty(str))
                                {
                                    decimal dValue = 0;
                                    decimal.TryParse(str.Replace(",", string.Empty), out dValue);
                                    sValue = dValue.ToString();
                                }
                                else
                                {
                                    sValue = null;
                                }
                                break;

                            default:
                                sValue = str;  
                                break;
                        }
                    }
                }
                else if (ctrl is ListControl)
                {
                    // Only selected items count. A multi-select control gives a JSON array of the
                    // selected values, a single-select control gives the first selected value,
                    // nothing selected gives an empty string, and an item value of "null" in any
                    // case becomes null.
                    sValue = GetListControlValue((ListControl)ctrl, true);
                }
                else if (ctrl is CheckBox)
                {
                    // bool.ToString gives "True" or "False", unlike GetControlValueV2, which gives
                    // "1" or "0".
                    sValue = ((CheckBox)ctrl).Checked.ToString();
                }
                else if (ctrl is ITextControl)
                {
                    // Reached by ITextControl types that are not TextBox, such as Label, since
                    // TextBox was handled above.
                    sValue = ((ctrl) as ITextControl).Text.Trim();
                }
                else if (ctrl is HiddenField)
                {
                    sValue = ((HiddenField)ctrl).Value.Trim();
                }
                else if (ctrl is HtmlInputControl)
                {
                    sValue = ((ctrl) as HtmlInputControl).Value.Trim();
                }
            }
            return sValue;
        }

        /// <summary>
        /// pIsNumerical 已不可用，請改用此函式 Instance::GetControlValue(Control pParent, string pID, EnumExt.ControlValueType pType)
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pIsNumerical"></param>
        /// <returns></returns>
        public static string GetControlValue(Control pParent, string pID, bool pIsNumerical)
        {
            // Maps the old flag onto the enum: true means Numeric, false means None.
            if (pIsNumerical)
            {
                return GetControlValue(pParent, pID, EnumExt.ControlValueType.Numeric);
            }
            else
            {
                return GetControlValue(pParent, pID, EnumExt.ControlValueType.None);
            }
        }

        /// <summary>
        ///  pIsNumerical 已不可用，請改用此函式 Instance::GetControlValue(Control pID, EnumExt.ControlValueType pType)
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pIsNumerical"></param>
        /// <returns></returns>
        public static string GetControlValue(Control pID, bool pIsNumerical)
        {
            if (pIsNumerical)
            {
                return GetControlValue(pID, EnumExt.ControlValueType.Numeric);
            }
            else
            {
                return GetControlValue(pID, EnumExt.ControlValueType.None);
            }
        }


        /// <summary>
        /// 取得控制項的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlValue(Control pParent, string pID)
        {
            // Defaults to no conversion, so a TextBox returns its trimmed text.
            return GetControlValue(pParent, pID, false);
        }

        /// <summary>
        /// 取得控制項的值
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlValue(Control pID)
        {
            return GetControlValue(pID, false);
        }

        /// <summary>
        /// 取得控制項的值
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlValueV2(Control pParent, string pID)
        {
            String sValue = string.Empty;
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                // An ID that is not found gives an empty string.
                sValue = GetControlValueV2(ctrl);
            }
            return sValue;
        }

        /// <summary>
        /// 取得控制項的值
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlValueV2(Control pID)
        {
            // Only DropDownList and CheckBox are handled; any other control type, or a null
            // control, gives an empty string.
            String sValue = string.Empty;
            Control ctrl = pID;
            if (ctrl != null)
            {
                if (ctrl is DropDownList)
                {
                    DropDownList cDDL = ctrl as DropDownList;
                    // A DropDownList whose selected item is the first one and has an empty value
                    // gives null, such as a blank leading item. With no items SelectedIndex is -1,
                    // so the empty SelectedValue comes back as "" instead.
                    if (string.IsNullOrEmpty(cDDL.SelectedValue) && cDDL.SelectedIndex == 0)
                        sValue = null;
                    else
                        sValue = cDDL.SelectedValue;
                }
                else if (ctrl is CheckBox)
                {
                    CheckBox cChk = ctrl as CheckBox;
                    // Checked becomes "True" or "False", which is compared ignoring case, so the
                    // result is "1" or "0".
                    sValue = string.Compare(cChk.Checked.ToString(), "true", true) == 0 ? "1" : "0";
                }
            }
            return sValue;
        }

        /// <summary>
        /// 取得 ControlCollection 的值
        /// 由資料表取得設定為 TextBox Control 的正確內容，要符合 Control = "txt" + Table Field
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDr"></param>
        private static void GetControlsValue(Control pParent, Control pCtrl, DataRow pDr, bool pIsIgnoreVisible)
        {
            // Only leaves are read: a control with children is recursed into and never read
            // itself.
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    // Unlike the setter walks, the original root stays the lookup parent at every
                    // depth.
                    GetControlsValue(pParent, ctls, pDr, pIsIgnoreVisible);
                }
            }
            else
            {
                // With pIsIgnoreVisible set, hidden leaves are read too; otherwise a leaf's own
                // Visible value decides.
                bool bIsVie = false;
                if (pIsIgnoreVisible)
                {
                    bIsVie = true;
                }
                else
                {
                    bIsVie = pCtrl.Visible;
                }

                if (bIsVie &&
                   !(pCtrl is INamingContainer) && !(pCtrl is Label))
                {
                    int iPrefixLength = 3;
                    if (pCtrl.ID != null && pCtrl.ID.Length >= iPrefixLength)
                    {
                        string FieldName = pCtrl.ID.Substring(iPrefixLength, pCtrl.ID.Length - iPrefixLength);
                        if (pDr.Table.Columns.IndexOf(FieldName) > -1)
                        {
                            // Each matched leaf writes the string from GetControlValue, with no
                            // ControlValueType conversion, into the row. When two leaves map to
                            // the same column, such as txtName and ddlName, the one later in tree
                            // order wins.
                            pDr[FieldName] = GetControlValue(pParent, pCtrl.ID);
                        }
                    }
                }
            }
        }

         public static void GetControlsValue(Control pCtrl, DataRow pDr, bool pIsIgnoreVisible)
        {
            GetControlsValue(pCtrl, pCtrl, pDr, pIsIgnoreVisible);         
        }

        /// <summary>
        /// By default hidden leaves are not read.
        /// </summary>
        public static void GetControlsValue(Control pCtrl, DataRow pDr)
        {
            GetControlsValue(pCtrl, pCtrl, pDr, false);
        }

        /// <summary>
        /// 取得 ControlCollection 的值
        /// 由資料表取得設定為 TextBox Control 的正確內容，要符合 Control = "txt" + Table Field
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDict"></param>
        private static void GetControlsValue(Control pParent, Control pCtrl, Dictionary<string, string> pDict, bool pIsIgnoreVisible)
        {
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    // Here the child's immediate container, not the root, is passed as the lookup
                    // parent, as in the setter walks and unlike the DataRow and model readers.
                    GetControlsValue(pCtrl, ctls, pDict, pIsIgnoreVisible);
                }
            }
            else
            {
                bool bIsVie = false;
                if (pIsIgnoreVisible)
                {
                    bIsVie = true;
                }
                else
                {
                    bIsVie = pCtrl.Visible;
                }

                if (bIsVie &&
                       !(pCtrl is INamingContainer) && !(pCtrl is Label))
                {
                    int iPrefixLength = 3;
                    if (pCtrl.ID != null && pCtrl.ID.Length >= iPrefixLength)
                    {
                        string FieldName = pCtrl.ID.Substring(iPrefixLength, pCtrl.ID.Length - iPrefixLength);
                        // A key is added when absent and overwritten when present, so pDict gains
                        // an entry for every matched leaf, and a later leaf wins when two share a
                        // field name.
                        if (pDict.ContainsKey(FieldName))
                        {
                            pDict[FieldName] = GetControlValue(pParent, pCtrl.ID);
                        }
                        else
                        {
                            pDict.Add(FieldName, GetControlValue(pParent, pCtrl.ID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取得 ControlCollection 的值
        /// 由資料表取得設定為 TextBox Control 的正確內容，要符合 Control = "txt" + Table Field
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDict"></param>
        public static void GetControlsValue(Control pCtrl, Dictionary<string, string> pDict, bool pIsIgnoreVisible)
        {
            GetControlsValue(pCtrl, pCtrl, pDict, pIsIgnoreVisible);
        }

        /// <summary>
        /// 取得 ControlCollection 的值
        /// 由資料表取得設定為 TextBox Control 的正確內容，要符合 Control = "txt" + Table Field
        /// </summary>
        /// <param name="pCtrl"></param>
        /// <param name="pDict"></param>
        public static void GetControlsValue(Control pCtrl, Dictionary<string, string> pDict)
        {
            GetControlsValue(pCtrl, pCtrl, pDict, false);
        }

        /// <summary>
        /// Fills the public properties of pDataModel by reflection. The field name after the
        /// three-character prefix must match a property name as GetProperty resolves it, which is
        /// case-sensitive by default.
        /// </summary>
        private static void GetControlsValue<T>(Control pParent, Control pCtrl, T pDataModel, bool pIsIgnoreVisible)
        {
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    GetControlsValue<T>(pParent, ctls, pDataModel, pIsIgnoreVisible);
                }
            }
            else
            {
                bool bIsVie = false;
                if (pIsIgnoreVisible)
                {
                    bIsVie = true;
                }
                else
                {
                    bIsVie = pCtrl.Visible;
                }

                if (bIsVie && !(pCtrl is INamingContainer) && !(pCtrl is Label))
                {
                    int iPrefixLength = 3;
                    if (pCtrl.ID != null && pCtrl.ID.Length >= iPrefixLength)
                    {
                        string sFieldName = pCtrl.ID.Substring(iPrefixLength, pCtrl.ID.Length - iPrefixLength);

                        // GetType returns the runtime type, so properties of a derived model are
                        // found even when T is a base type.
                        var cPropInfo = pDataModel.GetType().GetProperty(sFieldName);
                        if (cPropInfo != null)
                        {
                            string sValue = GetControlValue(pParent, pCtrl.ID);
                            // GetDataByType converts the control's string to the property's type
                            // before it is assigned.
                            var oData = sValue.GetDataByType(cPropInfo.PropertyType); 
                            cPropInfo.SetValue(pDataModel, oData, null);
                        }
                    }
                }
            }
        }

        public static void GetControlsValue<T>(Control pCtrl, T pDataModel, bool pIsIgnoreVisible)
        {
            GetControlsValue<T>(pCtrl, pCtrl, pDataModel, pIsIgnoreVisible);
        }

        public static void GetControlsValue<T>(Control pCtrl, T pDataModel)
        {
            GetControlsValue<T>(pCtrl, pCtrl, pDataModel, false);
        }

        #region GetListItemCollectionValue

        /// <summary>
        /// 取得 WebControl ListItemCollection 的集合值
        /// </summary>
        /// <param name="pListItemCollection"></param>
        /// <param name="pIsOnlySelected"></param>
        /// <returns></returns>
        public static string GetListItemCollectionValue(ListItemCollection pListItemCollection, bool pIsOnlySelected)
        {
            // Unlike GetListControlValue, this keeps every item in order, duplicates included,
            // because values go into a list and not a dictionary.
            string sValue = string.Empty;

            if (pListItemCollection == null)
            {
                // A null collection raises ArgumentException instead of returning a value.
                throw new ArgumentException("請指定 ListItemCollection！", "pListItemCollection");
            }

            List<string> lstValue = new List<string>();
            foreach (ListItem item in pListItemCollection)
            {
                if (pIsOnlySelected)
                {
                    if (item.Selected)
                    {
                        // An item value of "null" in any case is added as a null entry, not as the
                        // string.
                        if (string.Compare(item.Value, "null", true) == 0)
                        {
                            lstValue.Add(null);
                        }
                        else
                        {
                            lstValue.Add(item.Value);
                        }
                    }
                }
                else
                {
                    if (string.Compare(item.Value, "null", true) == 0)
                    {
                        lstValue.Add(null);
                    }
                    else
                    {
                        lstValue.Add(item.Value);
                    }
                }
            }

            // The list is serialized even when empty, so callers always get JsonConvertExt's form
            // of a list.
            sValue = JsonConvertExt.SetSerializeData(lstValue);

            return sValue;
        }

        /// <summary>
        /// 取得 WebControl ListItemCollection 的集合值
        /// </summary>
        /// <param name="pListItemCollection"></param>
        /// <returns></returns>
        public static string GetListItemCollectionValue(ListItemCollection pListItemCollection)
        {
            return GetListItemCollectionValue(pListItemCollection, false);
        }

        #endregion

        /// <summary>
        /// 取得控制項的文字
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlText(Control pParent, string pID)
        {
            // Returns null, not an empty string, when the ID is not found.
            String sValue = null;
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                sValue = GetControlText(ctrl);
            }
            return sValue;
        }

        /// <summary>
        /// 取得控制項的文字
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlText(Control pID)
        {
            String sValue = null;
            Control ctrl = pID;
            // Only a DropDownList gives text; any other control gives null.
            if (ctrl is DropDownList)
            {
                DropDownList cDDL = ctrl as DropDownList;
                // SelectedIndex is -1 when nothing is selected or there are no items, and
                // SelectedItem is then null, so text is read only when an item is selected.
                if (cDDL.SelectedIndex > -1)
                {
                    sValue = cDDL.SelectedItem.Text.Trim();
                }
            }

            return sValue;
        }

        /// <summary>
        /// 設定控制項的提示
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        public static void SetControlToolTip(Control pParent, string pID, string pValue)
        {
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                SetControlToolTip(ctrl, pValue);
            }
        }

        /// <summary>
        /// 設定控制項的提示
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pValue"></param>
        public static void SetControlToolTip(Control pID, string pValue)
        {
            if (pID != null)
            {
                // Controls that are not WebControls have no ToolTip property and are skipped.
                WebControl ctrl = (pID) as WebControl;
                if (ctrl != null)
                {
                    ctrl.ToolTip = pValue;
                }
            }
        }

        /// <summary>
        /// 取得控制項的提示
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlToolTip(Control pParent, string pID)
        {
            String sValue = null;
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                sValue = GetControlToolTip(ctrl);
            }
            return sValue;
        }

        /// <summary>
        /// 取得控制項的提示
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public static string GetControlToolTip(Control pID)
        {
            String sValue = null;
            // Returns null for a null argument or one that is not a WebControl.
            WebControl ctrl = (pID) as WebControl;
            if (ctrl != null)
            {
                sValue = ctrl.ToolTip;
            }
            return sValue;
        }

        /// <summary>
        /// 設定控制項是否為唯讀
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        /// <param name="pReadOnly"></param>
        public static void SetControlReadOnly(Control pParent, string pID, bool pReadOnly)
        {
            Control ctrl = pParent.FindControlEx(pID);
            if (ctrl != null)
            {
                SetControlReadOnly(ctrl, pReadOnly);
            }
        }

        /// <summary>
        /// 設定控制項為唯讀
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pID"></param>
        public static void SetControlReadOnly(Control pParent, string pID)
        {
            SetControlReadOnly(pParent, pID, true);
        }

        /// <summary>
        /// 設定控制項是否為唯讀
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pReadOnly"></param>
        public static void SetControlReadOnly(Control pID, bool pReadOnly)
        {
            // Only TextBox is affected. The HTML attribute ReadOnly is added or removed instead of
            // setting TextBox.ReadOnly, so the server-side ReadOnly property keeps its current
            // value.
            if (pID is TextBox)
            {
                TextBox ctrl = (pID) as TextBox;
                if (pReadOnly)
                {
                    ctrl.Attributes.Add("ReadOnly", "ReadOnly");
                }
                else
                {
                    ctrl.Attributes.Remove("ReadOnly");
                }
            }
        }

        /// <summary>
        /// 設定控制項為唯讀
        /// </summary>
        /// <param name="pID"></param>
        public static void SetControlReadOnly(Control pID)
        {
            SetControlReadOnly(pID, true);
        }

        /// <summary>
        /// 設定控制項是否為可視
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pId">為 Form 控制的 ID，不為 Grid 控制的 ID</param>
        /// <param name="pVisible"></param>
        public static void SetControlVisible(Control pParent, string pId, bool pVisible)
        {
            // When the parent is a GridView, the ID is taken as a template control ID and applied
            // in every data row, the header and the footer, instead of in one lookup.
            GridView cGridView = pParent as GridView;
            Control ctrl;
            if (cGridView != null)
            {
                foreach (GridViewRow cGridViewRow in cGridView.Rows)
                {
                    // A row without the control yields null, which the two-argument overload
                    // ignores.
                    ctrl = ControlExt.FindControlEx(cGridViewRow, pId);
                    SetControlVisible(ctrl, pVisible);
                }

                if (cGridView.ShowHeader && cGridView.HeaderRow != null)
                {
                    // With ShowHeader on, HeaderRow can still be null before binding or when there
                    // are no rows, so it is skipped then. The same applies to the footer.
                    ctrl = cGridView.HeaderRow.FindControlEx(pId);
                    SetControlVisible(ctrl, pVisible);
                }

                if (cGridView.ShowFooter && cGridView.FooterRow != null)
                {
                    ctrl = cGridView.FooterRow.FindControlEx(pId);
                    SetControlVisible(ctrl, pVisible);
                }
            }
            else
            {
                ctrl = pParent.FindControlEx(pId);
                if (ctrl != null)
                {
                    SetControlVisible(ctrl, pVisible);
                }
            }
        }

        public static void SetControlVisible(Control pId, bool pVisible)
        {
            // A null argument is allowed, so callers can pass FindControlEx results straight in.
            if (pId != null)
            {
                pId.Visible = pVisible;
            }
        }

        /// <summary>
        /// 重設 WebControl 的值
        /// </summary>
        /// <param name="pCtrl"></param>
        public static void SetControlsEmptyValue(this WebControl pCtrl)
        {
            // Only WebControl children are recursed into, so a child of another type, such as an
            // HtmlControl, keeps its content.
            if (pCtrl.HasControls())
            {
                foreach (Control ctls in pCtrl.Controls)
                {
                    if (ctls is WebControl)
                    {
                        WebControl cCtl = (WebControl)ctls;
                        SetControlsEmptyValue(cCtl);
                    }
                }
            }
            else
            {
                // Only visible leaves that are not naming containers are reset: TextBox text is
                // emptied, the DropDownList selection is cleared by index -1, and a CheckBox is
                // unchecked; other leaf types keep their values.
                if (pCtrl.Visible == true && !(pCtrl is INamingContainer))
                {
                    if (pCtrl is TextBox)
                    {
                        (pCtrl as TextBox).Text = string.Empty;
                    }
                    else if (pCtrl is DropDownList)
                    {
                        (pCtrl as DropDownList).SelectedIndex = -1;
                    }
                    else if (pCtrl is CheckBox)
                    {
                        (pCtrl as CheckBox).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// 接收 DataTable 傳來的 NoResult        
        /// 範例：        
        /// DataTable MerGerData = ...          
        /// WebControlExt.BindContainer(this._GridView, MerGerData);    
        /// </summary>
        /// <param name="pGridView"></param>
        /// <param name="pDataTable"></param>
        public static void BindContainer(this GridView pGridView, DataTable pDataTable)
        {
            // With rows, binding is direct, and row alignment is reset to NotSet, undoing the
            // centring set by an earlier empty bind on the same grid.
            if (pDataTable.Rows.Count > 0)
            {
                pGridView.DataSource = pDataTable;
                pGridView.DataBind();
                pGridView.RowStyle.HorizontalAlign = HorizontalAlign.NotSet;
            }
            else
            {
                // An empty table gets one blank row added so the grid draws a body row to hold the
                // message; the row stays in the caller's DataTable after return.
                pDataTable.Rows.Add(pDataTable.NewRow());
                pGridView.DataSource = pDataTable;
                pGridView.DataBind();
                int iColumnCount = 0;
                foreach (DataControlField cField in pGridView.Columns)
                {
                    if (!cField.Visible || cField.HeaderStyle.CssClass.ToUpper().IndexOf("NotVisible".ToUpper()) > -1)
                    {
                        continue;
                    }
                    else
                    {
                        iColumnCount++;
                    }
                }
                TableCell cTableCell = new TableCell
                {
                    ColumnSpan = iColumnCount,
                    Text = string.IsNullOrEmpty(pGridView.EmptyDataText) ? "沒有資料！" : pGridView.EmptyDataText
                };
                // The blank row's cells are replaced by the single spanning cell, which shows
                // EmptyDataText or, when that is empty, the built-in message.
                pGridView.Rows[0].Cells.Clear();
                pGridView.Rows[0].Cells.Add(cTableCell);
                // Centring is set on RowStyle, so it stays on the grid until a later bind with
                // rows resets it.
                pGridView.RowStyle.HorizontalAlign = HorizontalAlign.Center;
            }
        }

        /// <summary>
        /// 接收 DataTable 傳來的 NoResult        
        /// 範例：        
        /// DataTable MerGerData = ...          
        /// WebControlExt.BindContainer(this._GridView, MerGerData);    
        /// </summary>
        /// <param name="pFormView"></param>
        /// <param name="pDataTable"></param>
        public static void BindContainer(FormView pFormView, DataTable pDataTable)
        {
            if (pDataTable.Rows.Count > 0)
            {
                pFormView.DataSource = pDataTable;
                pFormView.DataBind();
            }
            else
            {
                // As with GridView, an empty table gets one blank row so the FormView binds one
                // empty record; the row stays in the caller's table.
                pDataTable.Rows.Add(pDataTable.NewRow());
                pFormView.DataSource = pDataTable;
                pFormView.DataBind();
            }
        }

        /// <summary>
        /// 接收 DataTable 傳來的 NoResult        
        /// 範例：        
        /// DataTable MerGerData = ...          
        /// WebControlExt.BindContainer(this._GridView, MerGerData);    
        /// </summary>
        /// <param name="pListView"></param>
        /// <param name="pDataTable"></param>
        public static void BindContainer(ListView pListView, DataTable pDataTable)
        {
            // No blank row is added here, so an empty table is bound as it is.
            pListView.DataSource = pDataTable;
            pListView.DataBind();
        }
    }
}
