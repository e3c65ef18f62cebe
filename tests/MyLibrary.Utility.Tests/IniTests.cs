/*
 * IniParserExt turns a model's properties into an INI section and back, writes and reads INI
 * files, and merges a file with a template. The temporary folder is created only by writes and
 * deleted in Dispose if present.
 */
using System;
using System.IO;
using IniParser.Model;
using MyLibrary.Plugin;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class IniTests : IDisposable
    {
        public class Reader
        {
            public string Name { get; set; }
            public int Loans { get; set; }
            public bool Blocked { get; set; }
            public decimal? Fines { get; set; }
        }

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) { Directory.Delete(_dir, true); }
        }

        [Fact]
        public void AModelIsWrittenToAFileAndReadBack()
        {
            string file = Path.Combine(_dir, "conf", "reader.ini");
            IniData data = new IniData();
            IniParserExt.SetSectionByModel(data, "Reader", new Reader { Name = "Ann", Loans = 2, Blocked = true });
            // The conf folder does not exist yet; writing the file creates it, with keys written
            // as "key = value".
            IniParserExt.SetIniDataToFile(file, data);

            Assert.Contains("Loans = 2", File.ReadAllText(file));
            IniData read = IniParserExt.GetIniDataByFile(file);
            Reader reader = IniParserExt.GetSectionByModel<Reader>(read, "Reader");
            Assert.Equal("Ann", reader.Name);
            Assert.Equal(2, reader.Loans);
            Assert.True(reader.Blocked);
            // Fines, unset on the model, is still null after the round trip.
            Assert.Null(reader.Fines);

            string template = Path.Combine(_dir, "template.ini");
            File.WriteAllText(template, "[Reader]\nName = ?\nFines = 1.5\n[Library]\nCity = Tainan\n");
            // The merge keeps the file's value where both have a key (Name stays Ann) and adds
            // template keys and sections the file lacks (Fines 1.5, Library).
            IniData merged = IniParserExt.GetIniDataByTemplateFile(file, template);
            Assert.Equal("Ann", IniParserExt.GetKey(IniParserExt.GetSectionKeyDatas(merged, "Reader"), "Name"));
            Assert.Equal(1.5m, IniParserExt.GetSectionByModel<Reader>(merged, "Reader").Fines);
            Assert.Equal("Tainan", merged["Library"]["City"]);
        }

        [Fact]
        public void MissingFilesSectionsAndKeys()
        {
            string missing = Path.Combine(_dir, "none.ini");
            // A missing file reads as null, while the template merge throws on missing files.
            Assert.Null(IniParserExt.GetIniDataByFile(missing));
            Assert.Throws<Exception>(() => IniParserExt.GetIniDataByTemplateFile(missing, missing));

            IniData data = new IniData();
            // A missing section yields a model with default values, and its section data is null.
            Reader empty = IniParserExt.GetSectionByModel<Reader>(data, "Reader");
            Assert.Null(empty.Name);
            Assert.Null(IniParserExt.GetSectionData(data, "Reader"));
            IniParserExt.SetSectionName(data, "Reader");
            Assert.Null(IniParserExt.GetKey(data["Reader"], "Name"));
            // An empty path writes nothing and creates no folder.
            IniParserExt.SetIniDataToFile(string.Empty, data);
            Assert.False(Directory.Exists(_dir));
        }
    }
}
