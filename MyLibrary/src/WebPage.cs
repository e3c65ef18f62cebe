/*
 * Reads settings for the current ASP.NET request into a model. A guard gets the HTTP context or
 * throws, and the query string is copied into a dictionary. A new model instance is then filled
 * from menu data, that dictionary and a JSON file named by the caller, found in the requested
 * page's folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;

namespace MyLibrary
{
    /// <summary>
    /// 網頁處理
    /// </summary>
    public static class WebPage
    {
        /// <summary>
        /// 檢查目前執行是否為網頁
        /// </summary>
        public static HttpContext CheckWebPage()
        {
            if (HttpContext.Current == null)
            {
                // Both readers below call this first, so they fail at once outside a request
                // instead of working with a null context.
                throw new System.Exception("此方法無法用在非 HTTP Request 的狀況下！");
            }
            else
            {
                return HttpContext.Current;
            }
        }

        /// <summary>
        /// 取得參數，並透過 Dictionary 傳回
        /// </summary>
        public static Dictionary<string, string> GetQueryStringByDictData()
        {
            HttpContext context = WebPage.CheckWebPage();
            Dictionary<string, string> dict = new Dictionary<string, string>();
            var queryCol = context.Request.QueryString;
            if (queryCol.Count > 0)
            {
                string value;
                foreach (string qkey in queryCol.Keys)
                {
                    // Each value is used as the request already decoded it, so "%2541" in the raw
                    // URL arrives here as "%41".
                    value = queryCol[qkey];
                    dict.SetValue(qkey, value);
                }
            }
            return dict;
        }

        /// <summary>
        /// 取得頁面所設定的屬性值
        /// </summary>
        public static TModel GetPageSettingsByModel<TModel>(string pFileName)
        {
            HttpContext context = WebPage.CheckWebPage();
            // Activator.CreateInstance(Type) needs TModel to have a public parameterless
            // constructor.
            TModel instance = (TModel)System.Activator.CreateInstance(typeof(TModel));

            var mnuDict = DataBaseMellavel.GetMnuModeByDictData();
            var paraDict = WebPage.GetQueryStringByDictData();

            string jsonName = pFileName + ".json";
            string jsonFolder = Path.GetDirectoryName(context.Request.PhysicalPath);
            // For a request to folder\list.aspx with pFileName "list", this gives
            // folder\list.json.
            string jsonPath = Path.Combine(jsonFolder, jsonName);
            var jsonDict = ConfigExt.GetJsonConfigByDictData<TModel>(jsonPath);

            // The three sources are applied in this order: menu data, then query string, then the
            // JSON file.
            instance.SetValueByDictData(mnuDict, true);
            instance.SetValueByDictData(paraDict, true);
            instance.SetValueByDictData(jsonDict, true);

            return instance;
        }
    }
}
