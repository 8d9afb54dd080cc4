using System.Collections.Generic;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Licensing;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Tests that read or change the shared LicenseValidator.Instance; they run alone, never beside
	/// a test that marks a product as validated.
	/// </summary>
	[CollectionDefinition(Name, DisableParallelization = true)]
	public class SharedLicenseValidatorCollection
	{
		public const string Name = "LicenseValidator.Instance";
	}

	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RuleSessionLicenceTests
	{
		[Fact]
		public void RuleSessionWithoutALicenceIsRefused()
		{
			// Products that earlier tests marked as validated are forgotten, so the check runs.
			var validated = (List<LicenseKeyType>)typeof(LicenseValidator)
				.GetField("_validatedProducts", BindingFlags.Instance | BindingFlags.NonPublic)
				.GetValue(LicenseValidator.Instance);
			lock (validated)
				validated.Clear();

			Assert.Throws<IxbeLixLicenseException>(() => new RuleSession(OrderApp.Create()));
		}
	}
}
