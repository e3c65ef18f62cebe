/*
 * Registers client script on the ASP.NET page that handles the current request, and shows browser
 * alerts through it. Each Register method checks whether the page has a ScriptManager; if it does,
 * registration goes through the ScriptManager so the script also reaches partial-page postbacks,
 * and otherwise through Page.ClientScript. Either way, a key already registered for the page type
 * is skipped. Alert escapes a message into a JavaScript string literal and registers it as startup
 * script.
 */
using System;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Web;

namespace MyLibrary
{
    /// <summary>
    /// JavaScriptExt
    /// </summary>
    public static class JavaScriptExt
    {
        /// <summary>
        /// 檢查目前是否有 ScriptManager
        /// </summary>
        /// <returns></returns>
        public static bool IsExistScriptManager()
        {
            // The current handler must be a Page; any other handler makes this cast throw.
            Page aPage = (Page)HttpContext.Current.Handler;
            var aCurrent = ScriptManager.GetCurrent(aPage);
            bool rVal = aCurrent != null;
            return rVal;
        }

        /// <summary>
        /// 註冊啟動 Java Script
        /// 依有無 ScriptManager 決定註冊方式。
        /// </summary>
        public static void RegisterStartupJS(string pRegisterKey, string pJavaScript)
        {
            Page aPage = (Page)HttpContext.Current.Handler;

            if (IsExistScriptManager())
            {
                // Keys are scoped by the page's type, and a repeated key keeps the first script
                // and ignores the new one.
                if (aPage.ClientScript.IsStartupScriptRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    ScriptManager.RegisterStartupScript(aPage, aPage.GetType(), pRegisterKey, pJavaScript, true);
                }
            }
            else
            {
                if (aPage.ClientScript.IsStartupScriptRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    // The final true makes ASP.NET add the surrounding script tags, so pJavaScript
                    // must be bare code.
                    aPage.ClientScript.RegisterStartupScript(aPage.GetType(), pRegisterKey, pJavaScript, true);
                }
            }
        }

        /// <summary>
        /// 註冊 Java Script
        /// 依有無 ScriptManager 決定註冊方式。
        /// </summary>
        public static void RegisterBlockJS(string pRegisterKey, string pJavaScript)
        {
            Page aPage = (Page)HttpContext.Current.Handler;

            if (IsExistScriptManager())
            {
                if (aPage.ClientScript.IsClientScriptBlockRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    ScriptManager.RegisterClientScriptBlock(aPage, aPage.GetType(), pRegisterKey, pJavaScript, true);
                }
            }
            else
            {
                if (aPage.ClientScript.IsClientScriptBlockRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    aPage.ClientScript.RegisterClientScriptBlock(aPage.GetType(), pRegisterKey, pJavaScript, true);
                }
            }
        }

        /// <summary>
        /// 註冊 JavaScript 連結
        /// 依有無 ScriptManager 決定註冊方式。
        /// </summary>
        public static void RegisterIncludeJS(string pRegisterKey, string pUrl)
        {
            Page aPage = (Page)HttpContext.Current.Handler;

            if (IsExistScriptManager())
            {
                if (aPage.ClientScript.IsClientScriptIncludeRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    // Includes take a URL and no tag flag; ASP.NET writes the script element with
                    // that URL as its source.
                    ScriptManager.RegisterClientScriptInclude(aPage, aPage.GetType(), pRegisterKey, pUrl);
                }
            }
            else
            {
                if (aPage.ClientScript.IsClientScriptIncludeRegistered(aPage.GetType(), pRegisterKey) == false)
                {
                    aPage.ClientScript.RegisterClientScriptInclude(aPage.GetType(), pRegisterKey, pUrl);
                }
            }
        }


        /// <summary>
        /// 跳出視窗
        /// </summary>
        /// <param name="pMsg"></param>
        public static void Alert(string pMsg)
        {
            pMsg = !string.IsNullOrEmpty(pMsg) ? pMsg : string.Empty;

            // http://msdn.microsoft.com/zh-tw/library/f2yw7sth.aspx
            Regex aRegex = new Regex(@"['""]|[\\][^ntrfb]");
            MatchEvaluator aMatchEvaluator = new MatchEvaluator((Match pMatch) => { return @"\" + pMatch.ToString(); });
            pMsg = aRegex.Replace(pMsg, aMatchEvaluator);
            // Real line breaks become \r and \n escapes so the literal stays on one line.
            pMsg = pMsg.Replace("\r", @"\r").Replace("\n", @"\n");

            // The alert waits for jQuery's document-ready; if $ is undefined, the catch shows the
            // alert at once.
            pMsg = @"
try {
    $(function(){
        alert('" + pMsg + @"');
    });
} catch (e) {
    alert('" + pMsg + @"');
}
";
            // Every alert uses the key Msg, so only the first Alert in a page request is
            // registered and later ones are dropped.
            JavaScriptExt.RegisterStartupJS("Msg", pMsg);
        }
    }
}
