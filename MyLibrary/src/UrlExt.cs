/*
 * Builds a client URL for a path on the current ASP.NET page. By default it appends a version
 * taken from the file's last write time, so the URL changes whenever the file changes.
 */
using System.Web;
using System.IO;
using System.Web.UI;

namespace MyLibrary
{
    /// <summary>
    ///  網址的擴充類別
    /// </summary>
    public static class UrlExt
    {
        /// <summary>
        /// 取得相對網址，並可附加檔案最後修改時間作為版本
        /// </summary>
        public static string GetRelativeUrl(string pPath, bool pIsNotAppendVersion)
        {
            string result = string.Empty;//字串起始值
            // Outside a request, or when the handler is not a Page, the method returns an empty
            // string.
            Page page = HttpContext.Current != null ? HttpContext.Current.Handler as Page : null;
            if (page != null)
            {
                string path = page.ResolveClientUrl(pPath);
                string serverPath = page.Server.MapPath(pPath);
                // The version is "?" followed by the raw tick count of the file's last write time.
                string version = pIsNotAppendVersion == false ? "?" + File.GetLastWriteTime(serverPath).Ticks : string.Empty;
                result = path + version;
            }
            return result;
        }
        /// <summary>
        ///  取得相對網址（附加版本）
        /// </summary>
        public static string GetRelativeUrl(string pPath)
        {
            return GetRelativeUrl(pPath, false);
        }
    }
}
