using YAXLib;

///-------------------------------------------------------------------------------
/// <summary>YAXLib 之輔助工具</summary>
/// <remarks>相依性：YAXLib.dll</remarks>
///-------------------------------------------------------------------------------
namespace MyLibrary.Plugin
{
    /// <summary>YAXLib 擴充方法</summary>
    public static class YAXLibExt
    {
        /// <summary>以 YAXLib 進行反序列化，將 XML 變回指定的型別輸出</summary>
        /// <typeparam name="T">反序列化轉換之目標型別</typeparam>
        /// <param name="pData">[IN] 欲反序列化之資料內容；一般用於儲存 XML 的內容格式至 string 變數中</param>
        public static T GetDeserializeData<T>(string pData)
        {
            // The serializer is built for T, so XML written for another type may not map.
            YAXSerializer tYAXSerializer = new YAXSerializer(typeof(T)); // 指定類型

            object tObject = tYAXSerializer.Deserialize(pData);

            // The cast throws when the result is not a T.
            return (T)tObject;
        }

        /// <summary>以 YAXLib 進行序列化，將物件轉換為 XML</summary>
        /// <param name="pObj">[IN] 目標物件；一般為 Class 實體</param>
        public static string SetSerializeData(object pObj)
        {
            // Uses the runtime type, so a derived object keeps its own members; a null pObj throws
            // here.
            YAXSerializer tYAXSerializer = new YAXSerializer(pObj.GetType()); // 指定類型

            return tYAXSerializer.Serialize(pObj);
        }
    }
}
