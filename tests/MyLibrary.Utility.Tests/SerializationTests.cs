/*
 * Round-trips a nested Shelf, with a date, a list, a dictionary and a child shelf, through the
 * JSON wrapper JsonConvertExt and the XML wrapper YAXLibExt, then checks how each treats broken,
 * empty and null input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MyLibrary.Plugin;
using Newtonsoft.Json;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class SerializationTests
    {
        public class Shelf
        {
            public string Name { get; set; }
            public DateTime Checked { get; set; }
            public List<string> Titles { get; set; }
            public Dictionary<string, int> Copies { get; set; }
            public Shelf Next { get; set; }
        }

        private static Shelf Sample()
        {
            return new Shelf
            {
                Name = "A",
                Checked = new DateTime(2024, 3, 5, 10, 30, 0),
                Titles = new List<string> { "Dune", "Emma" },
                Copies = new Dictionary<string, int> { { "Dune", 3 } },
                Next = new Shelf { Name = "B" }
            };
        }

        [Fact]
        public void JsonAndXmlWrappersRoundTrip()
        {
            Shelf json = JsonConvertExt.GetDeserializeData<Shelf>(JsonConvertExt.SetSerializeData(Sample()));
            Assert.Equal(new[] { "Dune", "Emma" }, json.Titles);
            Assert.Equal(3, json.Copies["Dune"]);

            string xml = YAXLibExt.SetSerializeData(Sample());
            // The XML starts directly with the element named after the type, with no declaration
            // before it.
            Assert.StartsWith("<Shelf>", xml);
            Shelf back = YAXLibExt.GetDeserializeData<Shelf>(xml);
            Assert.Equal("A", back.Name);
            // The date comes back equal to the one serialised.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), back.Checked);
            Assert.Equal(new[] { "Dune", "Emma" }, back.Titles);
            Assert.Equal(3, back.Copies["Dune"]);
            Assert.Equal("B", back.Next.Name);
            // The child's unset list comes back null rather than empty.
            Assert.Null(back.Next.Titles);
        }

        [Fact]
        public void BrokenInputIsRefused()
        {
            // Truncated JSON throws a JsonException, while an empty string deserialises to null.
            Assert.ThrowsAny<JsonException>(() => JsonConvertExt.GetDeserializeData<Shelf>("{\"Name\":"));
            Assert.Null(JsonConvertExt.GetDeserializeData<Shelf>(string.Empty));
            // Unclosed XML throws XmlException, and serialising null throws
            // NullReferenceException.
            Assert.Throws<XmlException>(() => YAXLibExt.GetDeserializeData<Shelf>("<Shelf>"));
            Assert.Throws<NullReferenceException>(() => YAXLibExt.SetSerializeData(null));
        }
    }
}
