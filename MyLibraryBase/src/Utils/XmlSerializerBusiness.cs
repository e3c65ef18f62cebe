/*
 * Static helpers that read and write objects as XML with XmlSerializer, through a file, a stream
 * or an in-memory string. Loaders build the serializer from T and hand the result back through the
 * ref parameter.
 */
using System.Xml.Serialization;
using System.IO;
 
namespace MyLibraryBase.Utils
{
	public static class XmlSerializerBusiness
	{
		public static void Load<T>(ref T obj, string filePath) where T : class
		{
			XmlSerializer xs;
			using (FileStream fs = new FileStream(filePath, FileMode.Open))
			{
				xs = new XmlSerializer(typeof(T));
				obj = xs.Deserialize(fs) as T;
			}
		}

		/// <summary>
		/// The caller keeps ownership of the stream; reading starts at its current position and the
		/// stream is not closed.
		/// </summary>
		public static void Load<T>(ref T obj, Stream stream) where T : class
		{
			var xs = new XmlSerializer(typeof(T));
			obj = xs.Deserialize(stream) as T;
		}

		public static void Save(object obj, string filePath)
		{
			XmlSerializer xs = new XmlSerializer(obj.GetType());
			using (TextWriter tw = new StreamWriter(filePath))
			{
				xs.Serialize(tw, obj);
			}
		}

		public static void LoadMemory<T>(ref T obj, string xml) where T : class
		{
			XmlSerializer xs;
			using (StringReader reader = new StringReader(xml))
			{
				xs = new XmlSerializer(typeof(T));
				obj = xs.Deserialize(reader) as T;
			}
		}

		public static string SaveMemory(object obj)
		{
			XmlSerializer xs = new XmlSerializer(obj.GetType());
			using (MemoryStream memoryStream = new MemoryStream())
			{
				xs.Serialize(memoryStream, obj);
				// Rewinds after writing; without this the reader would start at the end and return
				// an empty string.
				memoryStream.Position = 0;
				return new StreamReader(memoryStream).ReadToEnd();
			}
		}
	}
}
