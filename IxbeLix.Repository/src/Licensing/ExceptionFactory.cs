/*
 * Builds the IxbeLixLicenseException instances used by the licensing code, each with a fixed
 * identifying Guid and a message for the user. The messages are put together from the attempted
 * paths, the numeric license state, product validation results or the license key passed in. The
 * factory only creates these exceptions; it never throws them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Licensing
{
	internal static class ExceptionFactory
	{
		/// <summary>
		/// Each exception is constructed with one of these ids alongside its message.
		/// </summary>
		internal static Guid InvalidLicenseId = new Guid("{7C5D7A2B-93E0-4382-BC2B-A6D902FCA0BB}");
		internal static Guid UnableToUpdateFileId = new Guid("{18057469-e614-4522-bf7d-3da9fa3678d9}");
		internal static Guid InvalidProductId = new Guid("{32109554-85E7-4CA8-B54C-12D711600CCE}");
		internal static Guid NoMatchingProductId = new Guid("{8E0FD34C-E56C-4D7A-B461-972782C8CB3F}");
		internal static Guid InvalidLicenseKeyId = new Guid("{8E0FD34C-E56C-4D7A-B461-972782C8CB3F}");

		public static IxbeLixLicenseException CreateInvalidLicenseException(IEnumerable<string> attemptedFilenames, LicenseState licenseState)
		{
			// Join puts the separator only between entries, so paths a and b give "a", a newline,
			// then "-> b"; the first path has no arrow.
			var items = string.Join(Environment.NewLine + "-> ", attemptedFilenames);
			// The enum's numeric value is shown to the user as the [Code: n] suffix.
			var licenseStateCode = (int)licenseState;
			return new IxbeLixLicenseException($"A valid license file was not found. The following paths were attempted:\n\n{items}\n\nUse the Activation Utility to manage your IxbeLix product activations. [Code: {licenseStateCode}]", InvalidLicenseId);
		}

		public static IxbeLixLicenseException CreateUnableToUpdateLicenseFileException(LicenseState licenseState)
		{
			var licenseStateCode = (int)licenseState;
			// Unlike the invalid-license case, the state code is also passed to the exception as a
			// separate argument.
			return new IxbeLixLicenseException($"Unable to process the activation data. The license file was not updated. [Code: {licenseStateCode}]", UnableToUpdateFileId, (int)licenseState);
		}

		public static IxbeLixLicenseException CreateInvalidProductException(Product product, ValidationResult result)
		{
			return new IxbeLixLicenseException("The license for " + product.Name + " is not valid.\n\n" + result.FailureMessage + "\n\nUse the Activation Utility to manage your IxbeLix product activations.", InvalidProductId);
		}

		public static IxbeLixLicenseException CreateInvalidLicenseKeyException(string licenseKey)
		{
			return new IxbeLixLicenseException("The license key \"" + licenseKey + "\" was not found in the license file.", InvalidLicenseKeyId);
		}

		public static IxbeLixLicenseException CreateNoMatchingProductException(LicenseManager licenseManager, LicenseKeyType licenseKeyType)
		{
			var results = licenseManager.GetAllValidationResults();
			var productName = licenseKeyType.GetDescription();
			var msg = "A license for " + productName + " was not found in the IxbeLix license file.";
			// With no validation results the message is only its first sentence. Otherwise each
			// product gets a line such as "Name (Valid)" or "Name (Not valid): reason".
			if (results.Count > 0)
			{
				msg += " The following products exist in the file:\n\n";
				var productStatuses = new List<string>();
				foreach (var kvp in results)
				{
					var thisProductName = kvp.Key.Name;
					var thisProductStatus = kvp.Value.IsValid ? "Valid" : "Not valid";
					// This is null for valid products, and concatenating null adds nothing, so
					// valid lines have no trailing colon.
					var thisFailureMessage = kvp.Value.IsValid ? null : ": " + kvp.Value.FailureMessage;
					productStatuses.Add(thisProductName + " (" + thisProductStatus + ")" + thisFailureMessage);
				}
				msg += string.Join(Environment.NewLine, productStatuses);
				msg += "\n\nUse the Activation Utility to manage your IxbeLix product activations.";
			}

			return new IxbeLixLicenseException(msg, NoMatchingProductId);
		}
	}
}
