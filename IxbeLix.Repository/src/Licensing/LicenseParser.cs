/*
 * Turns license XML into Product objects. ParseLicenseForThisVersion reads a whole license
 * document, and ParseProducts reads a list of standalone product elements; both pass each product
 * element to ParseProduct. ParseProduct checks things in a fixed order: first the element's XML
 * signature against an RSA public key stored as an embedded resource, then that the version
 * attribute equals LicenseManager.SupportedIxbeLixVersion, then that the type is a known
 * LicenseKeyType. Only after those checks does it read the remaining attributes. The two entry
 * points differ in which rejections they skip silently and which they let propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using IxbeLix.Annotations;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Licensing
{
	internal static class LicenseParser 
	{
		[NotNull]
		public static License ParseLicenseForThisVersion([NotNull] string xml)
		{
			XElement licenseEl;
			try
			{
				// Any failure here, including malformed text or a null argument, becomes
				// InvalidLicenseFileFormatException.
				licenseEl = XDocument.Parse(xml).Root;
			}
			catch (Exception)
			{
				throw new InvalidLicenseFileFormatException();
			}
			// The root element's name is never checked; only its products child is required.
			var productsEl = licenseEl.Element(LicenseNodes.Products);
			if (productsEl == null)
			{
				throw new InvalidLicenseFileFormatException();
			}

			var license = new License();
			// Products with an unsupported version or an unknown type are dropped, so the result
			// can be an empty License. A bad signature is not caught, so one badly signed product
			// aborts the whole parse.
			foreach (var productEl in productsEl.Elements(LicenseNodes.Product))
			{
				try
				{
					var product = ParseProduct(productEl);
					license.GetProducts().Add(product);
				}
				catch (InvalidProductVersionException)
				{
				}
				catch (InvalidProductTypeException)
				{
				}
			}
			return license;
		}

		/// <summary>
		/// Each string must be a single product element. A version mismatch is not caught here,
		/// unlike in ParseLicenseForThisVersion, so it reaches the caller. An XmlException in any
		/// string discards every product already parsed.
		/// </summary>
		public static List<Product> ParseProducts(IEnumerable<string> productsXml)
		{
			try
			{
				var list = new List<Product>();

				foreach (var productEl in productsXml)
				{
					var xProductEl = XElement.Parse(productEl);
					try
					{
						var product = ParseProduct(xProductEl);
						list.Add(product);
					}
					catch (InvalidProductTypeException)
					{
					}
				}

				return list;
			}
			catch (XmlException)
			{
				throw new InvalidLicenseFileFormatException();
			}
		}

		private static Product ParseProduct(XElement productEl)
		{
			// The signature is verified over the element's own serialized text, so the Signature
			// element must sit inside the product element.
			if (!ValidateSignature(productEl.ToString()))
			{
				throw new InvalidProductSignatureException();
			}
			// A missing or unparsable version yields null and is rejected the same way as a
			// version other than SupportedIxbeLixVersion.
			int? ixbeLixVersion = productEl.GetAttributeOrNull(LicenseNodes.IxbeLixVersion, int.Parse);
			if (ixbeLixVersion == null || ixbeLixVersion.Value != LicenseManager.SupportedIxbeLixVersion)
			{
				throw new InvalidProductVersionException();
			}
			LicenseKeyType type;
			// An unrecognized type name raises InvalidProductTypeException carrying that text;
			// both callers skip such products.
			if (!Enum.TryParse(productEl.Attribute(LicenseNodes.Type).Value, out type))
			{
				throw new InvalidProductTypeException(productEl.Attribute(LicenseNodes.Type).Value);
			}
			int cores = productEl.GetAttributeOrDefault(LicenseNodes.Cores, int.Parse);
			bool isMachineAgnostic = productEl.GetAttributeOrDefault(LicenseNodes.IsMachineAgnostic, bool.Parse);
			var licenseKey = productEl.GetAttributeOrDefault(LicenseNodes.LicenseKey);
			var activatedBy = productEl.GetAttributeOrDefault(LicenseNodes.ActivatedBy);
			var organization = productEl.GetAttributeOrDefault(LicenseNodes.Organization);
			var machineName = productEl.GetAttributeOrDefault(LicenseNodes.MachineName);
			// When the attribute is absent, the dates stay null, and Product exposes them as
			// nullable.
			var expirationDate = productEl.GetAttributeOrNull(LicenseNodes.ExpirationDate, (text) => DateTime.Parse(text));
			var activationDate = productEl.GetAttributeOrNull(LicenseNodes.ActivationDate, (text) => DateTime.Parse(text));

			return new Product(type, cores, isMachineAgnostic, expirationDate, licenseKey, activatedBy, organization, machineName, activationDate, ixbeLixVersion.Value);
		}
		
		/// <summary>
		/// The element and attribute names come from the Strings resources, so the XML vocabulary
		/// is defined there.
		/// </summary>
		internal static class LicenseNodes
		{
			public static readonly string ExpirationDate = Strings.LicenseNodes_ExpirationDate;
			public static readonly string ActivationDate = Strings.LicenseNodes_ActivationDate;
			public static readonly string DateCreated = Strings.LicenseNodes_DateCreated;
			public static readonly string Version = Strings.LicenseNodes_Version;
			public static readonly string IxbeLixVersion = Strings.LicenseNodes_IxbeLixVersion;
			public static readonly string License = Strings.LicenseNodes_License;
			public static readonly string LicenseKey = Strings.LicenseNodes_LicenseKey;
			public static readonly string Signature = Strings.LicenseNodes_Signature;
			public static readonly string ActivatedBy = Strings.LicenseNodes_ActivatedBy;
			public static readonly string Organization = Strings.LicenseNodes_Organization;
			public static readonly string Products = Strings.LicenseNodes_Products;
			public static readonly string Product = Strings.LicenseNodes_Product;
			public static readonly string Cores = Strings.LicenseNodes_Cores;
			public static readonly string MachineName = Strings.LicenseNodes_MachineName;
			public static readonly string Type = Strings.LicenseNodes_Type;
			public static readonly string IsMachineAgnostic = Strings.LicenseNodes_IsMachineAgnostic;
		}

		/// <summary>
		/// Rebuilds an XmlDocument from the element text and takes the first element named
		/// Signature anywhere in it. If there is no signature, the result is false. Any exception
		/// during key loading or verification also yields false, so a failing check looks the same
		/// as an invalid signature.
		/// </summary>
		private static bool ValidateSignature(string xml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(xml);
			var signatureEl = doc.GetElementsByTagName("Signature").OfType<XmlElement>().FirstOrDefault();
			if (signatureEl == null)
			{
				return false;
			}
			try
			{
				var signedXml = new SignedXml(doc);
				signedXml.LoadXml(signatureEl);

				using (var rsa = RSA.Create())
				{
					// get public key from embedded resource
					XElement publicKeyEl;
					// The public key is reloaded from the assembly resource on every call. Its
					// Modulus and Exponent descendants hold base64 text.
					using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("IxbeLix.Repository.Resources.PublicKey.xml"))
					{
						publicKeyEl = XDocument.Load(resource).Root;
					}

					// load key componets into rsa provider
					rsa.ImportParameters(new RSAParameters
					{
						Modulus = Convert.FromBase64String(publicKeyEl.Descendants(XName.Get("Modulus")).First().Value),
						Exponent = Convert.FromBase64String(publicKeyEl.Descendants(XName.Get("Exponent")).First().Value)
					});

					// verify the digital signature
					return signedXml.CheckSignature(rsa);
				}
			}
			catch
			{
				return false;
			}
		}
	}
}
