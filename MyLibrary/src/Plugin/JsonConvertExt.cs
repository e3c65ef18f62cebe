using System;
using Newtonsoft.Json;

///-------------------------------------------------------------------------------
/// <summary>Json.NET 之輔助工具</summary>
/// <remarks>相依性：Newtonsoft.Json.dll</remarks>
///-------------------------------------------------------------------------------
namespace MyLibrary.Plugin
{
    /// <summary>JsonConvert 擴充方法</summary>
    public static class JsonConvertExt
    {
        /// <summary>以 Json.Convert 進行反序列化，將 Json 變回指定的型別輸出</summary>
        /// <typeparam name="T">反序列化轉換之目標型別</typeparam>
        /// <param name="pData">[IN] 欲反序列化之資料內容；一般用於儲存 Json 的內容格式至 string 變數中</param>
        public static T GetDeserializeData<T>(string pData)
        {
            // Json.NET's default settings are used; null or invalid JSON is not caught here.
            return JsonConvert.DeserializeObject<T>(pData);
        }

        /// <summary>以 Json.Convert 進行序列化，將物件轉換為 Json</summary>
        /// <param name="pObj">[IN] 目標物件；一般為 Class 實體</param>
        public static string SetSerializeData(object pObj)
        {
            // Serializes with default settings, so the output is not indented.
            return JsonConvert.SerializeObject(pObj);
        }
    }
}
