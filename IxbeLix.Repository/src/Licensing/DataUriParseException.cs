/*
 * DataUriParser raises this for a non-data scheme, a missing comma or undecodable Base64; the
 * two-argument form keeps the cause.
 */
using System;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Licensing
{
	internal class DataUriParseException : Exception
	{
		public DataUriParseException(string message) : base(message)
		{
		}

		public DataUriParseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
