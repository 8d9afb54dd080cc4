/*
 * Enumerates the license product kinds, with display descriptions, and the states a license check
 * can end in.
 */
using System.ComponentModel;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.Licensing
{
    // Keep an eye on the usage of these attributes, since they'll be in the public API.
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public enum LicenseKeyType
    {
        [Description("irServer®/irSDK®")]
        irServer = 1,
        [Description("irAuthor®")]
        irAuthor = 2,
        [Description("irCatalog®")]
        irCatalog = 3,
        [Description("IxbeLix® for Microsoft® Dynamics® CRM")]
        irXforCRM = 4,
        /// <summary>
        /// The values are explicit and no member has 5, so casting 5 to LicenseKeyType gives an
        /// unnamed value.
        /// </summary>
        [Description("IxbeLix® for the Salesforce® Platform")]
        irXforSalesforce = 6,
        [Description("Metrics")]
        Metrics = 7
    }

	internal enum LicenseState
	{
		/// <summary>
		/// Trusted is 0, the default of any LicenseState that was never assigned. No member has the
		/// value 3.
		/// </summary>
		Trusted = 0,
		InvalidSignature = 1,
		InvalidLicenseCreationDate = 2,
		InvalidProductVersion = 4,
		InvalidFileFormat = 5,
		InvalidProductType = 6
	}
}
