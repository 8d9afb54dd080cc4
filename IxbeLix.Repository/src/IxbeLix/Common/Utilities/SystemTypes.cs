using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Framework types that are referred to by name, e.g. as the serializer of a schema end point.
	/// </summary>
	public static class SystemTypes
	{
		public static readonly Type XmlSerializer = typeof(System.Xml.Serialization.XmlSerializer);
	}
}
