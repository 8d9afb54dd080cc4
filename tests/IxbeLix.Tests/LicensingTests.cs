using System.Collections.Generic;
using System.Diagnostics;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Licensing;
using IxbeLix.Repository.Licensing.Diagnostics;
using Xunit;

namespace IxbeLix.Tests
{
	public class LicensingTests
	{
		[Fact]
		public void ProductWithoutALicenceIsRefused()
		{
			// With no licence manager there is no licence to read, so every product must be
			// refused.
			var validator = new LicenseValidator(null, new Computer(), new EventLogWriter(), new string[0]);

			// The second call must throw as well, and the refusal must leave nothing in the
			// product cache.
			Assert.Throws<IxbeLixLicenseException>(() => validator.ValidateLicense(LicenseKeyType.irAuthor));
			Assert.Throws<IxbeLixLicenseException>(() => validator.ValidateLicense(LicenseKeyType.irAuthor));
			Assert.Equal(0, validator.CachedProductCount);
		}

		[Fact]
		public void NonServerProductIsRefusedEvenInsideAServerProcess()
		{
			string thisProcess = Process.GetCurrentProcess().ProcessName;
			// The running test process is listed as a server process, and irAuthor and irCatalog
			// must still be refused.
			var validator = new LicenseValidator(null, new Computer(), new EventLogWriter(), new[] { thisProcess });

			Assert.Throws<IxbeLixLicenseException>(() => validator.ValidateLicense(LicenseKeyType.irAuthor));
			Assert.Throws<IxbeLixLicenseException>(() => validator.ValidateLicense(LicenseKeyType.irCatalog));
		}

		[Theory]
		[InlineData("not a licence")]
		[InlineData("<License />")]
		public void UnreadableLicenceFileIsRefusedAsInvalidFileFormat(string licenceText)
		{
			var computer = new Computer();
			var manager = new LicenseManager(computer, new FixedLicenseFile(licenceText));
			var validator = new LicenseValidator(manager, computer, new EventLogWriter(), new string[0]);

			var ex = Assert.Throws<IxbeLixLicenseException>(() => validator.ValidateLicense(LicenseKeyType.irServer));

			// The refusal reason is carried in the message as "[Code: n]", where n is the numeric
			// LicenseState.
			Assert.Contains("[Code: " + (int)LicenseState.InvalidFileFormat + "]", ex.Message);
		}

		/// <summary>
		/// A licence file location that holds the given text.
		/// </summary>
		private sealed class FixedLicenseFile : ILicenseFileProvider
		{
			private readonly string _xml;

			public FixedLicenseFile(string xml)
			{
				_xml = xml;
			}

			public IReadOnlyList<string> AttemptedFilenames => new[] { "fixed.xml" };

			public string GetFoundFilename() => "fixed.xml";

			public string GetXmlString() => _xml;

			/// <summary>
			/// Saving is discarded, so the licence text never changes during a test.
			/// </summary>
			public void SaveXmlString(string xml)
			{
			}
		}
	}
}
