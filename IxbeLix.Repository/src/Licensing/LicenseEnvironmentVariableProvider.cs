using System;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Repository.Licensing
{
	internal class LicenseEnvironmentVariableProvider : ILicenseEnvironmentVariableProvider
	{
		private const string EnvironmentVariableNameUnderscore = "ixbelix__license";
		private const string EnvironmentVariableNameColon = "ixbelix:license";

		private readonly IDataUriParser _dataUriParser;

		public LicenseEnvironmentVariableProvider(IDataUriParser dataUriParser)
		{
			_dataUriParser = dataUriParser ?? throw new ArgumentNullException(nameof(dataUriParser));
		}

		/// <summary>
		/// Reads the value of the Environment variable IxbeLix:License
		///
		///	The variable should either be a straight Xml string of the License
		///	or a data uri that is base64 encoded and decodable to xml
		///	data:;base64,{Base64 Encoded Licence File}
		/// </summary>
		/// <returns></returns>
		/// <exception cref="InvalidLicenseException"></exception>
		public string GetLicenseXmlFromEnvironmentVariable()
		{
			// In Azure Web Apps, we can set a variable IxbeLix__License that will
			// convert to the AppSetting IxbeLix:License.
			// The valid Xml License Markup can be passed via a Data URI.
			var licenseXml = Environment.GetEnvironmentVariable(EnvironmentVariableNameUnderscore);
			// The underscore form is checked first; the colon form is only a fallback when the
			// first is missing or blank.
			if (string.IsNullOrWhiteSpace(licenseXml))
			{
				licenseXml = Environment.GetEnvironmentVariable(EnvironmentVariableNameColon);
			}

			if (string.IsNullOrWhiteSpace(licenseXml))
			{
				return null;
			}

			// Any absolute URI is handed to the data URI parser, so an http value fails with a
			// parse error instead of being returned as XML. Text that is not an absolute URI is
			// returned as is.
			if (Uri.TryCreate(licenseXml, UriKind.Absolute, out Uri encodedLicenseAsDataUri))
			{
				try
				{
					return _dataUriParser.Parse(encodedLicenseAsDataUri);
				}
				catch (DataUriParseException e)
				{
					var errorMessage = $"License passed as Environment Variable could not be parsed. {e.Message}";
					Global.Log.LogError(this, errorMessage);
					throw new InvalidLicenseException(errorMessage);
				}
			}

			return licenseXml;
		}
	}
}
