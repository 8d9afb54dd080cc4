using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Objects kept as gzip-compressed XML.
	/// </summary>
	public static class ZipUtility
	{
		/// <summary>
		/// Reads an object of type T from gzip-compressed XML.
		/// </summary>
		public static T Decompress<T>(byte[] compressed)
		{
			using (var stream = new MemoryStream(compressed))
			{
				return Decompress<T>(stream);
			}
		}

		/// <summary>
		/// Reads an object of type T from a stream of gzip-compressed XML.
		/// </summary>
		public static T Decompress<T>(Stream compressed)
		{
			using (var unzipped = new GZipStream(compressed, CompressionMode.Decompress, true))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(unzipped);
			}
		}
	}
}
