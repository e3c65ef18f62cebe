using System;
using System.Web.UI;

namespace MyLibrary
{
    /// <summary>
    /// 控制項之延伸功能
    /// </summary>
    public static class ControlExt
    {
        /// <summary>
        /// 依 id 在 Control 中尋找控制項
        /// </summary>
        public static System.Web.UI.Control FindControlEx(this System.Web.UI.Control pParent, string pID)
        {
            System.Web.UI.Control tControl = null;
            // FindControl searches only the current naming container, so the recursion below
            // covers nested containers.
            tControl = pParent.FindControl(pID);
            // CheckBoxList and RadioButtonList (and their item control) answer FindControl with the
            // list, whatever the id: a found control counts only when it has the id asked for.
            if (tControl != null && !string.Equals(tControl.ID, pID, StringComparison.OrdinalIgnoreCase))
            {
                tControl = null;
            }

            if (tControl == null)
            {
                // Depth-first search; the first match wins, so duplicate IDs in different
                // containers give the earliest in tree order.
                foreach (System.Web.UI.Control tSubItem in pParent.Controls)
                {
                    tControl = tSubItem.FindControlEx(pID);
                    if (tControl != null)
                    {
                        break;
                    }
                }
            }

            return tControl;
        }

        /// <summary>
        /// 依 控制項類型 在 Control 中尋找控制項
        /// </summary>
        public static System.Web.UI.Control FindControlEx(this System.Web.UI.Control pParent, Type pType)
        {
            System.Web.UI.Control tControl = null;

            // Exact type match only; derived control types are not matched.
            if (pParent.GetType().Equals(pType))
            {
                tControl = pParent;
            }
            else
            {
                foreach (System.Web.UI.Control tSubItem in pParent.Controls)
                {
                    tControl = tSubItem.FindControlEx(pType);
                    if (tControl != null)
                    {
                        break;
                    }
                }
            }
            return tControl;
        }


        /// <summary>
        /// 依 id 在 Control 中尋找控制項是否存在
        /// </summary>
        public static bool IsExist(this System.Web.UI.Control pParent, string pID)
        {
            // Uses the recursive search, so controls inside nested naming containers count as
            // present.
            System.Web.UI.Control tControl = pParent.FindControlEx(pID);
            if (tControl == null)
            {
                return false;
            }

            return true;
        }
    }
}
