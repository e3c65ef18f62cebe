/*
 * ConfigExt reads app settings and connection strings from the test program's own config, app
 * settings from a named config file, and a JSON file into a dictionary. Temporary files get unique
 * names and are deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class ConfigTests
    {
        public class PageSettings
        {
            public string Title { get; set; }
            public int PageSize { get; set; }
            public bool Export { get; set; }
        }

        [Fact]
        public void SettingsAreReadFromTheProgramsConfigOutsideARequest()
        {
            // These expected values are those in the test program's own config file.
            Assert.Equal("zh-TW", ConfigExt.GetAppConfig(EnumExt.ConfigEnum.DateCulture));
            Assert.True(ConfigExt.GetIsTaiwanCalendar());
            Assert.Contains("Database=Library", ConfigExt.GetConnectionString(EnumExt.ConfigEnum.SqlDbConnStr));
            Assert.Equal("System.Data.SqlClient", ConfigExt.GetConnectionProviderName(EnumExt.ConfigEnum.SqlDbConnStr));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            string json = Path.ChangeExtension(file, ".json");
            try
            {
                File.WriteAllText(file, "<configuration><appSettings><add key=\"DateCulture\" value=\"en-US\" /></appSettings></configuration>");
                Assert.Equal("en-US", ConfigExt.GetAppConfigByFileName(EnumExt.ConfigEnum.DateCulture, file));

                File.WriteAllText(json, "{\"Title\":\"Loans\",\"PageSize\":0,\"Export\":true}");
                // Only properties whose JSON value differs from its type's default are returned:
                // PageSize, given as 0, is left out.
                Dictionary<string, object> changed = ConfigExt.GetJsonConfigByDictData<PageSettings>(json);
                Assert.Equal(new[] { "Title", "Export" }, changed.Keys);
            }
            finally
            {
                File.Delete(file);
                File.Delete(json);
            }
        }

        [Fact]
        public void MissingKeysAndFilesGiveEmptyResults()
        {
            // SqlDbConnStr exists as a connection string, not an app setting, so reading it as an
            // app setting gives an empty string.
            Assert.Equal(string.Empty, ConfigExt.GetAppConfig(EnumExt.ConfigEnum.SqlDbConnStr));
            Assert.Equal(string.Empty, ConfigExt.GetConnectionString("Archive"));
            // A config file that does not exist, an unknown connection string and a missing JSON
            // file all yield empty results instead of exceptions.
            Assert.Equal(string.Empty, ConfigExt.GetAppConfigByFileName("DateCulture", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
            Assert.Empty(ConfigExt.GetJsonConfigByDictData<PageSettings>(Path.Combine(Path.GetTempPath(), "none.json")));
        }
    }
}
