using System.Collections.Generic;

namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
	/// <summary>
	/// Tells which header collection of an outgoing HTTP request a header belongs in.
	/// </summary>
	internal enum HttpHeaderType
	{
		RequestHeader,
		ContentHeader,
		/// <summary>
		/// A header that HttpClient fills in itself, such as Authorization.
		/// </summary>
		NotHttpHeader
	}

	/// <summary>
	/// A header name whose collection is known. Headers not listed here are request headers.
	/// </summary>
	internal sealed class KnownHttpHeader
	{
		public static readonly IEnumerable<KnownHttpHeader> KnownHeaders = new[]
		{
			new KnownHttpHeader("Allow", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Disposition", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Encoding", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Language", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Length", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Location", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-MD5", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Range", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Content-Type", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Expires", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Last-Modified", HttpHeaderType.ContentHeader),
			new KnownHttpHeader("Authorization", HttpHeaderType.NotHttpHeader)
		};

		private KnownHttpHeader(string name, HttpHeaderType headerType)
		{
			Name = name;
			HeaderType = headerType;
		}

		public string Name { get; }

		public HttpHeaderType HeaderType { get; }
	}
}
