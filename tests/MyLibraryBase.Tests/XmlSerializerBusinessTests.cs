/*
 * Checks XmlSerializerBusiness round trips through a file, a positioned stream and a string. Load
 * fills its ref argument with the object it reads.
 */
using System.IO;
using System.Text;
using MyLibraryBase.Model.Article;
using MyLibraryBase.Utils;
using Xunit;

namespace MyLibraryBase.Tests
{
    public class XmlSerializerBusinessTests
    {
        [Fact]
        public void FileRoundTrip()
        {
            var path = Path.GetTempFileName();
            try
            {
                XmlSerializerBusiness.Save(new ArticleCodeModel { Text = "x = 1", IsCustom = true }, path);
                ArticleCodeModel loaded = null;
                // Load needs the file to exist: once it is deleted, FileNotFoundException is
                // expected. The finally block deletes it again, and File.Delete does not throw for
                // a missing file.
                XmlSerializerBusiness.Load(ref loaded, path);
                Assert.Equal("x = 1", loaded.Text);
                Assert.True(loaded.IsCustom);
                File.Delete(path);
                Assert.Throws<FileNotFoundException>(() => XmlSerializerBusiness.Load(ref loaded, path));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void StreamIsReadFromItsPositionAndLeftOpen()
        {
            var xml = XmlSerializerBusiness.SaveMemory(new ArticleTextModel { Text = "streamed" });
            var prefix = Encoding.UTF8.GetBytes("skip");
            var stream = new MemoryStream();
            stream.Write(prefix, 0, prefix.Length);
            var body = Encoding.UTF8.GetBytes(xml);
            stream.Write(body, 0, body.Length);
            // Moving the position past the "skip" bytes makes Load start at the XML, so the prefix
            // must not be parsed.
            stream.Position = prefix.Length;

            ArticleTextModel loaded = null;
            XmlSerializerBusiness.Load(ref loaded, stream);
            Assert.Equal("streamed", loaded.Text);
            // A disposed MemoryStream reports CanRead as false, so this shows Load leaves the
            // stream open.
            Assert.True(stream.CanRead);
        }

        [Fact]
        public void MemoryRoundTrip()
        {
            // The nested initializer only sets the Text object's Text property, so
            // ArticleQuoteModel must already have created that object.
            var xml = XmlSerializerBusiness.SaveMemory(new ArticleQuoteModel { Author = "Ann", Text = { Text = "Read" } });
            Assert.StartsWith("<?xml", xml);
            ArticleQuoteModel loaded = null;
            XmlSerializerBusiness.LoadMemory(ref loaded, xml);
            Assert.Equal("Ann", loaded.Author);
            Assert.Equal("Read", loaded.Text.Text);
        }
    }
}
