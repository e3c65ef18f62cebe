using System;
using System.Text;
using System.Reflection;
using System.IO;

///-------------------------------------------------------------------------------
/// <summary>組態檔 (ini) 輔助工具；提供設定、讀取、轉換 ini 組態檔內容之功能</summary>
/// <remarks>相依性：IniParser.dll</remarks>
///-------------------------------------------------------------------------------
namespace MyLibrary.Plugin
{
    /// <summary>IniParser.IniData 擴充方法</summary>
    public static class IniParserExt
    {
        /// <summary>讀取 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pEncoding">[IN] Ini 檔使用編碼；若為 Null，則預設編碼為 UTF8</param>
        public static IniParser.Model.IniData GetIniDataByFile(string pIniFileFullName, Encoding pEncoding)
        {
            // A null encoding falls back to UTF-8 here, so every overload that passes null reads
            // and writes UTF-8.
            if (pEncoding == null)
            {
                pEncoding = Encoding.UTF8;
            }

            // Stays null when the path is empty or the file does not exist; callers get null, not
            // an exception, for a missing file.
            IniParser.Model.IniData tIniData = null;

            if (!string.IsNullOrEmpty(pIniFileFullName) && File.Exists(pIniFileFullName))
            {
                IniParser.FileIniDataParser tParser = new IniParser.FileIniDataParser();
                tIniData = tParser.ReadFile(pIniFileFullName, pEncoding);
            }

            return tIniData;
        }

        /// <summary>讀取 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>       
        public static IniParser.Model.IniData GetIniDataByFile(string pIniFileFullName)
        {
            // Delegates with a null encoding, which the overload above turns into UTF-8.
            return GetIniDataByFile(pIniFileFullName, null);
        }

        /// <summary>讀取 Ini 檔，需加入樣本檔中皆有的組態項目、素節</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniTemplateFileFullName">[IN] 包含所有 Ini 組態項目的 Ini 範本檔案之全名(含路徑)</param>
        /// <param name="pEncoding">[IN] Ini 檔使用編碼；若為 Null，則預設編碼為 UTF8</param>
        public static IniParser.Model.IniData GetIniDataByTemplateFile(string pIniFileFullName, string pIniTemplateFileFullName,Encoding pEncoding)
        {
            if (pEncoding == null)
            {
                pEncoding = Encoding.UTF8;
            }

            IniParser.Model.IniData tResultIniData = null;

            // Four cases by which files exist: template only, config only, both (merged), neither
            // (throws). The template is not written back to disk in any branch.
            if (!File.Exists(pIniFileFullName) && File.Exists(pIniTemplateFileFullName))
            {
                // 沒有 Ini config，使用範本檔
                tResultIniData = GetIniDataByFile(pIniTemplateFileFullName, pEncoding);
            }
            else if (File.Exists(pIniFileFullName) && !File.Exists(pIniTemplateFileFullName))
            {
                tResultIniData = GetIniDataByFile(pIniFileFullName, pEncoding);
            }
            else if (File.Exists(pIniFileFullName) && File.Exists(pIniTemplateFileFullName))
            {
                IniParser.Model.IniData tIniDataTmp = GetIniDataByFile(pIniFileFullName, pEncoding);
                IniParser.Model.IniData tIniTemplateData = GetIniDataByFile(pIniTemplateFileFullName, pEncoding);

                // The template is the main side and the config values are laid over it, so
                // template-only keys and sections are kept while every value in the config wins.
                tResultIniData = SetKeyDataValue(tIniTemplateData, tIniDataTmp);
            }
            else
            {
                // Reached only when neither file exists.
                throw new Exception("找不到組態檔！");
            }
            
            return tResultIniData;
        }

        /// <summary>讀取 Ini 檔，需加入樣本檔中皆有的組態項目、素節</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniTemplateFileFullName">[IN] 包含所有 Ini 組態項目的 Ini 範本檔案之全名(含路徑)</param>
        public static IniParser.Model.IniData GetIniDataByTemplateFile(string pIniFileFullName, string pIniTemplateFileFullName)
        {
            return GetIniDataByTemplateFile(pIniFileFullName, pIniTemplateFileFullName, null);
        }

        /// <summary>寫入 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pEncoding">[IN] Ini 檔使用編碼；若為 Null，則預設編碼為 UTF8</param>
        public static void SetIniDataToFile(string pIniFileFullName, IniParser.Model.IniData pIniData, Encoding pEncoding)
        {
            if (pEncoding == null)
            {
                pEncoding = Encoding.UTF8;
            }

            // A null data object or empty path writes nothing and raises no error.
            if (!string.IsNullOrEmpty(pIniFileFullName) && pIniData != null)
            {
                string tParent = Path.GetDirectoryName(pIniFileFullName);
                // A bare file name has no directory part, so creation is skipped and the file goes
                // to the working directory.
                if (!string.IsNullOrEmpty(tParent) && !Directory.Exists(tParent))
                {
                    Directory.CreateDirectory(tParent);
                }
                IniParser.FileIniDataParser tParser = new IniParser.FileIniDataParser();
                tParser.WriteFile(pIniFileFullName, pIniData, pEncoding);
            }
        }

        /// <summary>寫入 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        public static void SetIniDataToFile(string pIniFileFullName, IniParser.Model.IniData pIniData)
        {
            SetIniDataToFile(pIniFileFullName, pIniData, null);
        }

        /// <summary>依傳入之型別，轉換 IniData 之資料為指定型別的物件資料</summary>
        /// <typeparam name="TModel">轉換出物件的型別</typeparam>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pIniSectionName">[IN] Ini 檔中的素節名稱</param>
        public static TModel GetSectionByModel<TModel>(IniParser.Model.IniData pIniData, string pIniSectionName)
        {
            // TModel needs a public parameterless constructor; with no matching section, the
            // caller gets this default instance unchanged.
            TModel tTModel = Activator.CreateInstance<TModel>();

            IniParser.Model.KeyDataCollection tKeyDatas = GetSectionKeyDatas(pIniData, pIniSectionName);

            if (tKeyDatas != null)
            {
                // 依類別，轉換型別賦予 IniData 之資料屬性
                foreach (PropertyInfo tPropertyInfo in tTModel.GetType().GetProperties())
                {
                    // Property names are matched to key names; properties with no matching key
                    // keep their default value.
                    string pPropertyName = tPropertyInfo.Name;
                    Type pPropertyType = tPropertyInfo.PropertyType;

                    // 取得 Ini key 值
                    string tKeyValue = GetKey(tKeyDatas, pPropertyName);
                    object tNewValue = null;
                    if (tKeyValue != null)
                    {
                        // Conversion goes through the GetDataByType extension; whether a value
                        // that fails to convert throws depends on that helper.
                        tNewValue = tKeyValue.GetDataByType(pPropertyType);
                        tPropertyInfo.SetValue(tTModel, tNewValue, null);
                    }
                }
            }
            return tTModel;
        }

        /// <summary>依傳入之物件資料型別，將 Model 之資料寫入 IniParser.Model.IniData 中</summary>
        /// <typeparam name="TModel">Model 型別</typeparam>
        /// <param name="pIniData">[OUT] IniParser.Model.IniData 物件</param>
        /// <param name="pIniSectionName">[IN] 素節名稱</param>
        /// <param name="pTModel">[IN] Model 資料</param>
        public static void SetSectionByModel<TModel>(IniParser.Model.IniData pIniData, string pIniSectionName, TModel pTModel)
        {
            // Nothing is written when the data, section name or model is missing.
            if (pIniData != null && !string.IsNullOrEmpty(pIniSectionName) && pTModel != null)
            {
                // Creates the section first so the indexer below always finds it.
                SetSectionName(pIniData, pIniSectionName);

                // 依類別以反射方式取得 get 資料
                foreach (PropertyInfo tPropertyInfo in pTModel.GetType().GetProperties())
                {
                    string pPropertyName = tPropertyInfo.Name;
                    Type pPropertyType = tPropertyInfo.PropertyType;

                    // 取得物件資料並轉換為指定型別資料
                    object tValue = tPropertyInfo.GetValue(pTModel, null).GetDataByType(pPropertyType);
                    // Null values are skipped, so an existing key keeps its old value rather than
                    // being blanked.
                    if (tValue != null)
                    {
                        tValue = tValue ?? string.Empty;
                        SetKey(pIniData[pIniSectionName], pPropertyName, tValue.ToString());
                    }
                }
            }
        }

        /// <summary>依素節名稱取得 SectionData</summary>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pSectionName">[IN] Ini 素節名稱</param>
        public static IniParser.Model.SectionData GetSectionData(IniParser.Model.IniData pIniData, string pSectionName)
        {
            // Returns null for a missing or empty section name; a null pIniData still throws.
            if (!string.IsNullOrEmpty(pSectionName) && pIniData.Sections.ContainsSection(pSectionName))
            {
                return pIniData.Sections.GetSectionData(pSectionName);
            }
            return null;
        }

        /// <summary>依素節名稱取得該素節底下的 KeyDataCollection</summary>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pSectionName">[IN] Ini 素節名稱</param>
        public static IniParser.Model.KeyDataCollection GetSectionKeyDatas(IniParser.Model.IniData pIniData, string pSectionName)
        {
            if (!string.IsNullOrEmpty(pSectionName) && pIniData.Sections.ContainsSection(pSectionName))
            {
                // The indexer returns the key collection, not the SectionData.
                return pIniData[pSectionName];
            }
            return null;
        }

        /// <summary>添加 Ini 素節</summary>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pSectionName">[IN] Ini 素節名稱</param>
        public static void SetSectionName(IniParser.Model.IniData pIniData, string pSectionName)
        {
            // Adding is skipped when the section exists, so calling this twice is harmless.
            if (!string.IsNullOrEmpty(pSectionName) && !pIniData.Sections.ContainsSection(pSectionName))
            {
                pIniData.Sections.AddSection(pSectionName);
            }
        }

        /// <summary>添加 Ini 素節內部資料 SectionData</summary>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pSectionData">[IN] IniParser.Model.SectionData 物件</param>
        public static void SetSectionData(IniParser.Model.IniData pIniData, IniParser.Model.SectionData pSectionData)
        {
            if (pSectionData != null)
            {
                string tSectionName = pSectionData.SectionName;

                // 素節名稱不存在則新增之
                if (!string.IsNullOrEmpty(tSectionName) && !pIniData.Sections.ContainsSection(tSectionName))
                {
                    pIniData.Sections.AddSection(tSectionName);
                }
                // An empty section name skips the add but still reaches SetSectionData.
                pIniData.Sections.SetSectionData(tSectionName, pSectionData);
            }
        }

        /// <summary>依 keyName 在 KeyDataCollection 中取得 KeyData</summary>
        /// <param name="pKeyDataCollection">[IN] IniParser.Model.KeyDataCollection 物件</param>
        /// <param name="pKeyName">[IN] 組態 key 值</param>
        public static IniParser.Model.KeyData GetKeyData(IniParser.Model.KeyDataCollection pKeyDataCollection, string pKeyName)
        {
            if (!string.IsNullOrEmpty(pKeyName) && pKeyDataCollection.ContainsKey(pKeyName))
            {
                return pKeyDataCollection.GetKeyData(pKeyName);
            }
            return null;
        }

        /// <summary>依 keyName 在 KeyDataCollection 中取得 Key Value</summary>
        /// <param name="pKeyDataCollection">[IN] IniParser.Model.KeyDataCollection 物件</param>
        /// <param name="pKeyName">[IN] 組態 key 值</param>
        public static string GetKey(IniParser.Model.KeyDataCollection pKeyDataCollection, string pKeyName)
        {
            // Returns null when the key is absent, which callers read as "leave the property
            // unset".
            if (!string.IsNullOrEmpty(pKeyName) && pKeyDataCollection.ContainsKey(pKeyName))
            {
                return pKeyDataCollection[pKeyName];
            }
            return null;
        }

        /// <summary>以 KeyData 設定 KeyDataCollection 中的內容值</summary>
        /// <param name="pKeyDataCollection">[IN] IniParser.Model.KeyDataCollection 物件</param>
        /// <param name="pKeyData">[IN] IniParser.Model.KeyData 物件</param>
        /// <remarks>如果事前不確定是否已有相同值，可先呼叫 SetKeyData 處理</remarks>
        public static void SetKey(IniParser.Model.KeyDataCollection pKeyDataCollection, IniParser.Model.KeyData pKeyData)
        {
            if (pKeyData != null)
            {
                string keyName = pKeyData.KeyName;

                // 如果沒有，則載入
                if (!string.IsNullOrEmpty(keyName) && !pKeyDataCollection.ContainsKey(keyName))
                {
                    // The key is added first so SetKeyData has an entry to replace.
                    pKeyDataCollection.AddKey(keyName);
                }
                pKeyDataCollection.SetKeyData(pKeyData);
            }
        }

        /// <summary>以 keyName 與 keyValue 設定 KeyDataCollection 中的內容值</summary>
        /// <param name="pKeyDataCollection">[IN] IniParser.Model.KeyDataCollection 物件</param>
        /// <param name="pKeyName">[IN] 組態 key 值</param>
        /// <param name="pKeyValue">[IN] 組態 value 值</param>
        /// <remarks>如果事前不確定是否已有相同值，可先呼叫 SetKeyData 處理</remarks>
        public static void SetKey(IniParser.Model.KeyDataCollection pKeyDataCollection, string pKeyName, string pKeyValue)
        {
            // The key name is not checked for null or empty here, unlike the KeyData overload.
            if (!pKeyDataCollection.ContainsKey(pKeyName))
            {
                pKeyDataCollection.AddKey(pKeyName);
            }
            pKeyDataCollection[pKeyName] = pKeyValue;
        }

        /// <summary>以次要 IniData 組態之內容值，更新主要 IniData 中之內容值；如果遇到素節或 key值 不存在，則自行添加</summary>
        /// <param name="pMain">[IN] 主要 IniParser.Model.IniData 物件；資料添加於主要 Ini</param>
        /// <param name="pSecond">[IN] 次要 IniParser.Model.IniData 物件；資料來源於次要 Ini</param>
        public static IniParser.Model.IniData SetKeyDataValue(IniParser.Model.IniData pMain, IniParser.Model.IniData pSecond)
        {
            // Sections and keys only in pMain are left as they are; pMain is changed in place and
            // also returned.
            foreach(IniParser.Model.SectionData tSectionData in pSecond.Sections)
            {
                SetSectionName(pMain, tSectionData.SectionName);
                if (tSectionData.Keys != null)
                {
                    foreach(IniParser.Model.KeyData tKeyData in tSectionData.Keys)
                    {
                        // The second file's value overwrites the main value for every key it has,
                        // even an empty one.
                        SetKey(pMain.Sections[tSectionData.SectionName], tKeyData.KeyName, tKeyData.Value);
                    }
                }
            }

            return pMain;
        }

        /// <summary>讀取 Ini 檔，並自動把組態中的值放到傳入的物件中(使用反射)</summary>
        /// <param name="pIniFileFullName">[IN] Ini 組態檔案全名(含路徑)</param>
        /// <param name="pIniSectionName">[IN] Ini 檔中的素節名稱</param>
        /// <param name="pObject">[IN] 傳入的物件；函數會依物件的屬性自動賦予值</param>
        [Obsolete("此函數拆為兩個函數，GetIniDataByFile()、GetSectionByModel()", true)]
        public static IniParser.Model.IniData GetIniData(string pIniFileFullName, string pIniSectionName, object pObject)
        {
            // 讀取 Ini 檔
            IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
            // Marked obsolete as an error, so callers cannot compile against it.
            IniParser.Model.IniData tIniData = parser.LoadFile(pIniFileFullName);

            IniParser.Model.KeyDataCollection tKeyDatas = GetSectionKeyDatas(tIniData, pIniSectionName);

            if (tKeyDatas != null)
            {
                if (pObject != null)
                {
                    // 利用 Reflection 取 pObject 的 get 設定
                    foreach (PropertyInfo tPropertyInfo in pObject.GetType().GetProperties())
                    {
                        string pPropertyName = tPropertyInfo.Name;

                        // 取得 Ini key 值
                        string tKeyValue = GetKey(tKeyDatas, pPropertyName);
                        object tNewValue = null;
                        if (tKeyValue != null)
                        {
                            // Values are assigned as raw strings, so only string properties accept
                            // them.
                            tNewValue = tKeyValue;
                            tPropertyInfo.SetValue(pObject, tNewValue, null);
                        }
                    }
                }
            }
            return tIniData;
        }

        /// <summary>讀取 Ini 檔，並自動把組態中的值放到傳入的物件中(使用反射)</summary>
        /// <param name="pIniFileFullName">[IN] Ini 組態檔案全名(含路徑)</param>
        [Obsolete("此函數拆為兩個函數，GetIniDataByFile()、GetSectionByModel()", true)]
        public static IniParser.Model.IniData GetIniData(string pIniFileFullName)
        {
            return GetIniData(pIniFileFullName, null, null);
        }

        /// <summary>寫入 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        /// <param name="pIniSectionName">[IN] Ini 檔中的素節名稱</param>
        /// <param name="pObject">[IN] 傳入的物件；函數會以物件的屬性來設定組態檔的素節內容</param>
        [Obsolete("此函數拆為兩個函數，SetIniDataToFile()、SetSectionByModel()", true)]
        public static void SetIniData(string pIniFileFullName, IniParser.Model.IniData pIniData, string pIniSectionName, object pObject)
        {
            // 如果素節名稱不在裡面，則新增
            if (!string.IsNullOrEmpty(pIniFileFullName))
            {
                SetSectionName(pIniData, pIniSectionName);
            }

            // 將物件中之屬性資料移至 Ini 檔中
            if (pObject != null)
            {
                // 利用 Reflection 取 pObject 的 get 設定
                foreach (PropertyInfo tPropertyInfo in pObject.GetType().GetProperties())
                {
                    string pPropertyName = tPropertyInfo.Name;

                    // 取得物件資料並轉換為字串
                    object tValue = tPropertyInfo.GetValue(pObject, null);
                    if (tValue != null)
                    {
                        SetKey(pIniData[pIniSectionName], pPropertyName, tValue.ToString());
                    }
                }
            }

            // 將組態寫至 Ini 檔中
            IniParser.FileIniDataParser parser = new IniParser.FileIniDataParser();
            // Always writes UTF-8, whatever encoding the file was read with.
            parser.WriteFile(pIniFileFullName, pIniData, Encoding.UTF8);
        }

        /// <summary>寫入 Ini 檔</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniData">[IN] IniParser.Model.IniData 物件</param>
        [Obsolete("此函數拆為兩個函數，SetIniDataToFile()、SetSectionByModel()", true)]
        public static void SetIniData(string pIniFileFullName, IniParser.Model.IniData pIniData)
        {
            SetIniData(pIniFileFullName, pIniData, null, null);
        }

        /// <summary>讀取 Ini 檔，並自動把組態中的值放到傳入的物件中(使用反射)，並加入索引組態檔中不存在的資料</summary>
        /// <param name="pIniFileFullName">[IN] Ini 檔案全名(含路徑)</param>
        /// <param name="pIniSectionName">[IN] 素節名稱</param>
        /// <param name="pObject">[IN] 傳入的物件；函數會依物件的屬性自動賦予值</param>
        /// <param name="pIniTemplateFileFullName">[IN] 包含所有 Ini 組態項目的 Ini 樣本檔案之路徑</param>
        [Obsolete("此函數已有替代函數並不再維護，請使用 MyLibrary.Plugin.IniParserExt.GetIniDataByTemplateFile()", true)]
        public static IniParser.Model.IniData LoadIniConfig(string pIniFileFullName, string pIniSectionName, object pObject, string pIniTemplateFileFullName)
        {
            IniParser.Model.IniData tResultIniData = null;

            // 如果檔案存在才做事
            if (File.Exists(pIniFileFullName) && File.Exists(pIniTemplateFileFullName))
            {
                tResultIniData = GetIniData(pIniFileFullName, pIniSectionName, pObject);

                IniParser.Model.IniData tIniTemplate = GetIniDataByFile(pIniTemplateFileFullName);
                IniParser.Model.KeyDataCollection tKeyDatas = GetSectionKeyDatas(tResultIniData, pIniSectionName);
                IniParser.Model.KeyDataCollection tKeyDatasTemplate = GetSectionKeyDatas(tIniTemplate, pIniSectionName);
                IniParser.Model.SectionData tSectionDataTemplate = GetSectionData(tIniTemplate, pIniSectionName);

                // 如果裡向沒有此素節，則新增素節
                if (tKeyDatas == null)
                {
                    if (tSectionDataTemplate != null)
                    {
                        // 避免因為 AddSection() 方式不同，導致產生的範本之 Keys 會自動產生一組空值；故手動過濾清除之舊有需求
                        tSectionDataTemplate.Keys = new IniParser.Model.KeyDataCollection();
                    }

                    SetSectionData(tResultIniData, tSectionDataTemplate);

                    tKeyDatas = tResultIniData[pIniSectionName];
                }

                // 利用 Reflection 取 pObject 的 get 設定
                if (tKeyDatasTemplate != null)
                {
                    // 如果裡向沒有此需求，則要新增
                    foreach (IniParser.Model.KeyData tKeyData in tKeyDatasTemplate)
                    {
                        // 取得指定的屬性
                        PropertyInfo tPropertyInfo = pObject.GetType().GetProperty(tKeyData.KeyName);

                        // 取得物件目前值，若為空則以 tKeyData.Value 的內容值補上
                        object tNewValue = tPropertyInfo.GetValue(pObject, null);
                        // A template value is applied only where the object property is still
                        // null, so values loaded from the config win.
                        if (tNewValue == null && tKeyData.Value != null)
                        {
                            tNewValue = tKeyData.Value;
                            tPropertyInfo.SetValue(pObject, tNewValue, null);

                            // 更新 tKeyDatas 內容
                            SetKey(tKeyDatas, tKeyData);
                        }
                    }
                }
            }
            else if (!File.Exists(pIniFileFullName) && File.Exists(pIniTemplateFileFullName))
            {
                // 沒有 Ini config，使用範本檔
                tResultIniData = GetIniData(pIniTemplateFileFullName, pIniSectionName, pObject);

                // 儲存成新的 Ini config
                SetIniDataToFile(pIniFileFullName, tResultIniData);
            }
            else 
            {
                throw new Exception("找不到組態檔！");
            }

            return tResultIniData;
        }
    }
}
