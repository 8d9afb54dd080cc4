using System;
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

	/// <summary>
	/// Starts a test behind the licence check, as no product code does: marks the Server product as validated in
	/// LicenseValidator.Instance, or forgets what earlier tests marked.
	/// </summary>
	internal static class ServerLicence
	{
		private static List<LicenseKeyType> Validated => (List<LicenseKeyType>)typeof(LicenseValidator)
			.GetField("_validatedProducts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LicenseValidator.Instance);

		public static void MarkValidated()
		{
			// The cache is cleared on the first check unless its expiry lies ahead.
			typeof(LicenseValidator).GetField("_cacheExpirationDateTime", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(LicenseValidator.Instance, (DateTime?)DateTime.Now.AddHours(1));
			lock (Validated)
				Validated.Add(LicenseKeyType.irServer);
		}

		public static void Forget()
		{
			lock (Validated)
				Validated.Clear();
		}
	}

	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RuleSessionLicenceTests
	{
		[Fact]
		public void RuleSessionWithoutALicenceIsRefused()
		{
			// Products that earlier tests marked as validated are forgotten, so the check runs.
			ServerLicence.Forget();

			Assert.Throws<IxbeLixLicenseException>(() => new RuleSession(OrderApp.Create()));
		}
	}
}
