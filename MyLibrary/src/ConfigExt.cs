/*
 * Reads appSettings values, connection strings and mail settings from configuration files. It
 * opens a web-mapped configuration when an HttpContext exists and an exe configuration otherwise,
 * and GetConfiguration makes that choice. GetConfigurationByFileName skips that choice and opens
 * the given file as an exe-style configuration. Enum overloads turn ConfigEnum members into keys
 * by their names. Missing keys and missing connection entries come back as empty strings, while a
 * null configuration raises an exception. A separate helper loads a JSON file into a typed object
 * and returns only the properties that differ from a freshly built default.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using MyLibrary.Plugin;

namespace MyLibrary
{
    /// <summary>
    /// ConfigExt 的摘要描述
    /// </summary>
    public static class ConfigExt
    {

        /// <summary>
        /// Maps the application's virtual path onto the folder made by appending pRelativePath to
        /// the physical site root, so the mapped configuration reads pFileName there. A null or
        /// empty file name falls back to Web.config. The relative path is concatenated as-is: root
        /// C:\site\ plus "Config" gives C:\site\Config.
        /// </summary>
        private static System.Web.Configuration.WebConfigurationFileMap CreateFileMap(string pRelativePath, string pFileName)
        {
            if (string.IsNullOrEmpty(pRelativePath)) { pRelativePath = string.Empty; }
            if (string.IsNullOrEmpty(pFileName)) { pFileName = "Web.config" ; }

            System.Web.Configuration.WebConfigurationFileMap oVirtualMap = new System.Web.Configuration.WebConfigurationFileMap();

            System.IO.DirectoryInfo oRootDir = new System.IO.DirectoryInfo(HttpContext.Current.Server.MapPath("~/") + pRelativePath);

            System.Web.Configuration.VirtualDirectoryMapping oVirDirMap = new System.Web.Configuration.VirtualDirectoryMapping(oRootDir.FullName, true , pFileName);

            oVirtualMap.VirtualDirectories.Add(HttpContext.Current.Request.ApplicationPath, oVirDirMap);

            return oVirtualMap;
        }

        /// <summary>
        /// Outside a web request, a call with both arguments empty opens the running executable's
        /// own configuration; otherwise the file is looked up next to the executing assembly.
        /// </summary>
        private static System.Configuration.Configuration GetConfiguration(string pRelativePath, string pFileName)
        {
            System.Configuration.Configuration oConfiguration = null;

            // HttpContext.Current is non-null only while a request is being served, so its
            // presence decides between the web branch and the exe branch.
            if (System.Web.HttpContext.Current != null)
            {
                System.Web.Configuration.WebConfigurationFileMap oVirtualMap = CreateFileMap(pRelativePath, pFileName);

                oConfiguration = System.Web.Configuration.WebConfigurationManager.OpenMappedWebConfiguration(oVirtualMap, System.Web.HttpContext.Current.Request.ApplicationPath, "xxxx");
            }
            else
            {
                if (string.IsNullOrEmpty(pRelativePath) && string.IsNullOrEmpty(pFileName))
                {
                    oConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                }
                else
                {
                    // CodeBase is a file URI, so it is parsed as a Uri, and its AbsolutePath gives
                    // a filesystem-style path whose directory is taken.
                    Uri executionPathUri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                    // The relative path and file name are joined with no separator, so the
                    // relative path must end with one: "Config/" and "App.config" give <assembly
                    // dir>/Config/App.config. A null relative path concatenates as an empty
                    // string.
                    Uri testFile = new Uri(System.IO.Path.GetDirectoryName(executionPathUri.AbsolutePath) + "/" + pRelativePath + pFileName);

                    System.Configuration.ExeConfigurationFileMap executionMap = new System.Configuration.ExeConfigurationFileMap() { ExeConfigFilename = testFile.AbsolutePath };
                    oConfiguration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(executionMap, ConfigurationUserLevel.None);

                }

            }

            return oConfiguration;

        }

        private static System.Configuration.Configuration GetConfiguration()
        {
            return GetConfiguration(null, null);

        }

        /// <summary>
        /// 開啟指定路徑的組態檔
        /// </summary>
        /// <param name="pFileName"></param>
        /// <returns></returns>
        public static System.Configuration.Configuration GetConfigurationByFileName(string pFileName)
        {
            System.Configuration.Configuration oConfiguration = null;

            // This ignores the web context and opens pFileName directly as an exe-style
            // configuration, so web and desktop files are read the same way.
            System.Configuration.ExeConfigurationFileMap executionMap = new System.Configuration.ExeConfigurationFileMap() { ExeConfigFilename = pFileName };
            oConfiguration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(executionMap, ConfigurationUserLevel.None);

            return oConfiguration;
        }

        /// <summary>
        /// 傳入一個 config 檔路徑，不管是 web or exe ，讀出 AppSetting 的值
        /// </summary>
        /// <param name="pKey"></param>
        /// <param name="pFileName"></param>
        /// <returns></returns>
        public static string GetAppConfigByFileName(string pKey, string pFileName)
        {
            string sValue = null;

            System.Configuration.Configuration oConfiguration = GetConfigurationByFileName(pFileName);
            if (oConfiguration == null) { throw new System.Exception("找不到組態檔！"); }

            // A key absent from appSettings yields an empty string rather than null, so callers
            // cannot tell a missing key from an empty value.
            if (oConfiguration.AppSettings.Settings.AllKeys.Contains(pKey))
            {
                sValue = oConfiguration.AppSettings.Settings[pKey].Value;
            }
            else
            {
                sValue = string.Empty;
            }

            return sValue;
        }

        public static string GetAppConfigByFileName(EnumExt.ConfigEnum pConfigEnum, string pFileName)
        {
            // The enum overloads use the member's name as the key, so ConfigEnum.SysName looks up
            // "SysName".
            return GetAppConfigByFileName(pConfigEnum.ToString(), pFileName);

        }

        private static string GetAppConfig(string pKey, string pRelativePath, string pFileName)
        {
            string sValue = null;

            System.Configuration.Configuration oConfiguration = GetConfiguration(pRelativePath, pFileName);
            if (oConfiguration == null) { throw new System.Exception("找不到組態檔！"); }

            // The missing-key rule is the same as in GetAppConfigByFileName, but the file comes
            // from GetConfiguration, so the web or exe choice applies.
            if (oConfiguration.AppSettings.Settings.AllKeys.Contains(pKey))
            {
                sValue = oConfiguration.AppSettings.Settings[pKey].Value;
            }
            else
            {
                sValue = string.Empty;
            }

            return sValue;
        }

        private static string GetAppConfig(EnumExt.ConfigEnum pConfigEnum, string pRelativePath, string pFileName)
        {
            return GetAppConfig (pConfigEnum.ToString(), pRelativePath, pFileName);
        }

        public static string GetAppConfig(string pKey)
        {
            // A null path and file name make GetConfiguration use the default Web.config during a
            // request, or the executable's configuration otherwise.
            return GetAppConfig(pKey, null, null);
        }

        public static string GetAppConfig(EnumExt.ConfigEnum pConfigEnum)
        {
            return GetAppConfig(pConfigEnum.ToString(), null, null);
        }

        public static bool GetIsTaiwanCalendar()
        {
            string dateCulture = GetAppConfig(EnumExt.ConfigEnum.DateCulture);
            // True only when DateCulture equals zh-tw ignoring case, so zh-TW matches. A missing
            // key gives an empty string and therefore false.
            return !String.IsNullOrEmpty(dateCulture) && (String.Compare(dateCulture, "zh-tw", true) == 0);
        }

        private static System.Configuration.ConnectionStringSettings GetConnectionConfig(string pName, string pRelativePath, string pFileName)
        {
            System.Configuration.Configuration oConfiguration = GetConfiguration(pRelativePath, pFileName);
            if (oConfiguration == null) { throw new System.Exception("找不到組態檔！"); }

            // Names are matched with case-sensitive equality and the first match wins. No match
            // returns null, which the public getters turn into an empty string.
            return oConfiguration.ConnectionStrings.ConnectionStrings.OfType<ConnectionStringSettings>().Where(x => x.Name == pName).FirstOrDefault();

        }

        public static string GetConnectionString(string pName)
        {
            string retValue = String.Empty;

            ConnectionStringSettings connectionConfig = GetConnectionConfig(pName, null, null);
            if (connectionConfig != null)
            {
                retValue = connectionConfig.ConnectionString;
            }

            return retValue;
        }

        public static string GetConnectionString(EnumExt.ConfigEnum pConfigEnum)
        {
            return GetConnectionString(pConfigEnum.ToString());
        }

        public static string GetConnectionProviderName(string pName)
        {
            string retValue = String.Empty;

            ConnectionStringSettings connectionConfig = GetConnectionConfig(pName, null, null);
            if (connectionConfig != null)
            {
                // A found entry with no providerName defaults to System.Data.SqlClient, while a
                // missing entry still returns an empty string.
                retValue = string.IsNullOrEmpty(connectionConfig.ProviderName) ? "System.Data.SqlClient" : connectionConfig.ProviderName;
            }

            return retValue;
        }

        public static string GetConnectionProviderName(EnumExt.ConfigEnum pConfigEnum)
        {
            return GetConnectionProviderName(pConfigEnum.ToString());
        }

        private static System.Net.Configuration.MailSettingsSectionGroup GetMailSettings()
        {
            System.Configuration.Configuration oConfiguration = GetConfiguration();

            // The as-cast yields null when the section group is absent or of another type.
            System.Net.Configuration.MailSettingsSectionGroup MailSettingsInfo = oConfiguration.GetSectionGroup("system.net/mailSettings") as System.Net.Configuration.MailSettingsSectionGroup;

            return MailSettingsInfo;
        }



        /// <summary>
        /// 取得 JSON config data 的字典
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetJsonConfigByDictData<T>(string pFilePath)
        {
            // Returns an empty dictionary when the file does not exist. Otherwise it deserializes
            // the file into T and compares each public property with a new T built by its
            // parameterless constructor. It keeps only non-null values that differ from that
            // default: if T.Port defaults to 80, JSON with Port 8080 yields Port=8080, while Port
            // 80 is left out.
            var jsonExtPropertyList = new Dictionary<string, object>();

            if (System.IO.File.Exists(pFilePath))
            {
                var oConfigInfoJson = System.IO.File.ReadAllText(pFilePath);

                var oConfigInfo = JsonConvertExt.GetDeserializeData<T>(oConfigInfoJson);

                //建立一個預設的空的實體
                var oDefaultConfigInfo = Activator.CreateInstance<T>();

                foreach (var pi in oConfigInfo.GetType().GetProperties())
                {
                    var piName = pi.Name;
                    var piValue = pi.GetValue(oConfigInfo, null);
                    var dftValue = oDefaultConfigInfo.GetType().GetProperty(piName).GetValue(oDefaultConfigInfo, null);

                    // This is object.Equals, so reference-type properties without value equality,
                    // such as lists, count as differing whenever they are distinct instances.
                    if (piValue != null && !piValue.Equals(dftValue))
                    {
                        jsonExtPropertyList.SetValue(piName, piValue);
                    }
                }
            }

            return jsonExtPropertyList;
        }

    }
}
