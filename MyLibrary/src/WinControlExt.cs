/*
 * Copies values between WinForms controls and string dictionaries. SetControlValue and
 * GetControlValue convert a single control to and from text according to its type.
 * SetControlsValue and GetControlsValue walk a container recursively, strip a three-character
 * prefix from each leaf control's name and use the rest as the dictionary key. ListBox selections
 * go through SetListBoxValue and GetListBoxValue, which select items by their text and report the
 * selection as one value or a serialized list. The read and write formats line up, so a CheckBox
 * read as "True" is checked again when that value is written back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;


namespace MyLibrary
{
    /// <summary>
    /// 操作 Control物件的擴充類別
    /// </summary>
    public class WinControlExt
    {
        #region SetValue
        /// <summary>
        /// 將數值設定到指定的 Control 物件中
        /// </summary>
        public static void SetControlValue(Control pControl, string pValue)
        {
            string value = pValue;
            if (pControl != null)
            {
                if (pControl is TextBox)
                {
                    (pControl as TextBox).Text = value;
                }
                else if (pControl is ListBox)
                {//ListBox
                    // This test must stay ahead of the ListControl test because ListBox derives
                    // from ListControl; no separator is passed, so the whole value is matched as
                    // one item.
                    SetListBoxValue(pControl as ListBox, value, null, false);
                }
                else if (pControl is ListControl)
                {//ListControl：除了 ListBox 以外，還有 ComboBox、ChecklistBox、DataGridBox...。
                    (pControl as ListControl).Text = value;
                }
                else if (pControl is CheckBox)
                {
                    // "1", "Y" or "y", and "true" in any letter case check the box; anything else,
                    // including the "False" that GetControlValue produces, clears it.
                    if (value == "1" || value.ToUpper() == "Y" || value.ToLower() == "true")
                    {
                        (pControl as CheckBox).Checked = true;
                    }
                    else
                    {
                        (pControl as CheckBox).Checked = false;
                    }
                }
                else if (pControl is RadioButton)
                {
                    // RadioButtons follow the same rule as CheckBoxes.
                    if (value == "1" || value.ToUpper() == "Y" || value.ToLower() == "true")
                    {
                        (pControl as RadioButton).Checked = true;
                    }
                    else
                    {
                        (pControl as RadioButton).Checked = false;
                    }
                }
                else if (pControl is Label)
                {
                    (pControl as Label).Text = value;
                }
            }
        }
        /// <summary>
        /// 將數值設定到指定的 Control 物件中（遞迴）
        /// </summary>
        private static void SetControlsValue(Control pParent, Control pCtrl, Dictionary<string, string> pDict)
        {
            // Control names carry a three-character prefix in front of the field name, e.g.
            // "txtName" maps to the key "Name".
            int index = 3;
            string fieldName = string.Empty;
            // A control that has children is only recursed into and never receives a value itself;
            // only leaf controls are set.
            if (pCtrl.HasChildren)
            {
                foreach (Control item in pCtrl.Controls)
                {
                    SetControlsValue(pCtrl, item, pDict);
                }
            }
            else
            {
                // Hidden controls and Labels are skipped here, even though SetControlValue can
                // handle Labels.
                if (pCtrl.Visible == true && !(pCtrl is Label))
                {
                    if (pCtrl.Name != null && pCtrl.Name.Length >= index)
                    {//需為 3碼以上
                        fieldName = pCtrl.Name.Substring(index, pCtrl.Name.Length - index);//取得後端的欄位名稱
                        // A key missing from the dictionary leaves the control unchanged; key
                        // matching uses whatever comparer the caller's dictionary was built with.
                        if (pDict.ContainsKey(fieldName) == true)
                        {
                            SetControlValue(pCtrl, pDict[fieldName]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 將數值設定到指定的 Control 物件中（入口點）
        /// </summary>
        public static void SetControlsValue(Control pCtrl, Dictionary<string, string> pDict)
        {
            // The container is passed as both parent and current control, so the walk starts at
            // pCtrl itself.
            WinControlExt.SetControlsValue(pCtrl, pCtrl, pDict);
        }
        #endregion
        #region GetValue
        /// <summary>
        /// 取得指定 Control 物件的數值
        /// </summary>
        public static string GetControlValue(Control pControl)
        {
            string result = string.Empty; ;//面型起始值
            if (pControl != null)
            {
                if (pControl is TextBox)
                {
                    // TextBox text is trimmed when read, but SetControlValue writes it back
                    // untrimmed.
                    string value = (pControl as TextBox).Text.Trim();
                    result = value;
                }
                else if (pControl is ListBox)
                {
                    result = WinControlExt.GetListBoxValue(pControl as ListBox);
                }
                else if (pControl is ListControl)
                {//ListControl：除了 ListBox 以外，還有 ComboBox、ChecklistBox、DataGridBox...。
                    result = (pControl as ListControl).Text;
                }
                else if (pControl is CheckBox)
                {
                    // bool.ToString gives "True" or "False", which SetControlValue reads back
                    // through its case-insensitive "true" test.
                    result = (pControl as CheckBox).Checked.ToString();
                }
                else if (pControl is RadioButton)
                {
                    result = (pControl as RadioButton).Checked.ToString();
                }
                else if (pControl is Label)
                {
                    result = (pControl as Label).Text.Trim();
                }
            }
            return result;
        }
        /// <summary>
        /// 取得指定容器內，所有 Control物件的數值（遞迴）
        /// </summary>
        private static void GetControlsValue(Control pParent, Control pCtrl, Dictionary<string, string> pDict)
        {
            int index = 3;
            string fieldName = string.Empty;
            if (pCtrl.HasChildren)
            {
                foreach (Control item in pCtrl.Controls)
                {
                    GetControlsValue(pCtrl, item, pDict);
                }
            }
            else
            {
                // The same leaf, visibility, Label and name-prefix rules as the set walk decide
                // which controls are read.
                if (pCtrl.Visible == true && !(pCtrl is Label))
                {
                    if (pCtrl.Name != null && pCtrl.Name.Length >= index)
                    {//需為 3碼以上
                        fieldName = pCtrl.Name.Substring(index, pCtrl.Name.Length - index);//取得後端的欄位名稱
                        if (pDict.ContainsKey(fieldName) == true)
                        {
                            // An existing key is overwritten, so when two leaf controls share a
                            // field name, the one visited later in Controls order wins.
                            pDict[fieldName] = WinControlExt.GetControlValue(pCtrl);
                        }
                        else
                        {
                            pDict.Add(fieldName, WinControlExt.GetControlValue(pCtrl));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 取得指定容器內，所有 Control物件的數值（入口點）
        /// </summary>
        public static void GetControlsValue(Control pCtrl, Dictionary<string, string> pDict)
        {
            // The container is passed as both parent and current control, and entries are added to
            // or overwritten in the caller's dictionary.
            WinControlExt.GetControlsValue(pCtrl, pCtrl, pDict);
        }
        /// <summary>
        /// 設置 ListBox 物件內可供選擇內容
        /// </summary>
        public static void SetListBoxValue(ListBox pListBox, string pValue, string pSeparator, bool pIsMustAdd)
        {
            // A null value leaves the current selection untouched.
            if (pValue == null)
            {
                return;
            }
            List<string> listValue = new List<string>();
            if (!string.IsNullOrEmpty(pSeparator))
            {//有所設定的分隔符號
                // With separator "," the value "A,B" becomes the items "A" and "B";
                // StringSplitOptions.None keeps empty pieces, and these match nothing unless an
                // empty item exists.
                string[] arrayValue = pValue.Split(new string[] { pSeparator }, StringSplitOptions.None);
                listValue = arrayValue.ToList();
            }
            else
            {//無分隔符號
                // Without a separator, a value containing both "[" and "]" returns with the
                // selection unchanged; any other value is matched as a single item.
                if (pValue.Contains("[") && pValue.Contains("]"))
                {
                    return;
                }
                else
                {
                    listValue.Add(pValue);
                }
            }
            if (listValue != null && listValue.Count > 0)
            {
                // The old selection is cleared before matching, so items not named in the value
                // end up unselected, and names not found in Items are ignored.
                pListBox.SelectedItems.Clear();
                int index;
                object obj;
                foreach (string item in listValue)
                {
                    // IndexOf returns the first item equal to the string, so when several items
                    // share the same text only the first is selected.
                    index = pListBox.Items.IndexOf(item);
                    if (index > -1)
                    {//有可供選擇的項目
                        obj = pListBox.Items[index];
                        if (obj != null)
                        {
                            pListBox.SelectedItems.Add(obj);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 取得 ListBox 選擇的項目
        /// </summary>
        public static List<object> GetListBoxValueByListData(ListBox pListBox)
        {
            if (pListBox != null)
            {
                // The selected items are copied into a new list, so later selection changes do not
                // alter the returned list.
                List<object> listValue = new List<object>();
                foreach (var item in pListBox.SelectedItems)
                {
                    listValue.Add(item);
                }
                return listValue;
            }
            else
            {
                // A null ListBox gives null rather than an empty list.
                return null;
            }
        }
        /// <summary>
        /// 取得 ListBox 選擇的項目
        /// </summary>
        public static string GetListBoxValue(ListBox pListBox)
        {
            if (pListBox != null)
            {
                string value = string.Empty;
                List<object> listValue = WinControlExt.GetListBoxValueByListData(pListBox);
                // As on the web side: a single-select list gives the bare value, a multi-select list a JSON array.
                if (listValue.Count > 0)
                {
                    // With no selection the result stays an empty string; in single-select mode
                    // the first selected item is converted with Convert.ToString.
                    value = pListBox.SelectionMode == SelectionMode.One ? Convert.ToString(listValue[0]) : Plugin.JsonConvertExt.SetSerializeData(listValue);
                }
                return value;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
