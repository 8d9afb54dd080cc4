/*
 * Turns a data URI into text: it Base64-decodes everything after the first comma of the path and
 * reads the bytes as UTF-8. A wrong scheme, a missing comma and bad Base64 are each logged and
 * then thrown as DataUriParseException.
 */
using System;
using System.Text;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	internal class DataUriParser : IDataUriParser
	{
		internal const string InvalidDataUriErrorMessage = "URI is not a valid data URL.";
		internal const string InvalidBase64ErrorMessage = "Unable to decode Base64 data from data URL";

		public string Parse(Uri dataUri)
		{
			if (dataUri == null) throw new ArgumentNullException(nameof(dataUri));

			if (dataUri.Scheme != "data")
			{
				Global.Log.LogError(this, InvalidDataUriErrorMessage);
				throw new DataUriParseException(InvalidDataUriErrorMessage);
			}

			var absolutePath = dataUri.AbsolutePath;
			var firstComma = absolutePath.IndexOf(',');

			if (firstComma < 0)
			{
				Global.Log.LogError(this, InvalidDataUriErrorMessage);
				throw new DataUriParseException(InvalidDataUriErrorMessage);
			}
			// The media type and any ;base64 marker before the comma are not checked, and the
			// remainder is always decoded as Base64.
			var base64String = absolutePath.Substring(firstComma + 1);

			try
			{
				var base64Bytes = Convert.FromBase64String(base64String);
				return Encoding.UTF8.GetString(base64Bytes);
			}
			catch (FormatException e)
			{
				// The FormatException's text is appended to the message, and the exception itself
				// is kept as the inner exception.
				Global.Log.LogError(this, $"{InvalidBase64ErrorMessage}: {e.Message}");
				throw new DataUriParseException($"{InvalidBase64ErrorMessage}: {e.Message}", e);
			}
		}
	}
}
