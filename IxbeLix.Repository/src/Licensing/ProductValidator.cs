/*
 * Checks a Product against the current computer on three counts: machine name (skipped for
 * machine-agnostic products), expiry date, and core count when the product sets a positive limit.
 * The three flags combine into one ValidationResult, whose message names only the first failing
 * check, in the order name, expiry, cores.
 */
using System;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal class ProductValidator
	{
		private readonly Product _product;

		public ProductValidator([NotNull] Product product)
		{
			_product = product;
		}

		[NotNull]
		public ValidationResult Validate([NotNull] IComputer computer)
		{
			bool isMachineNameValid = _product.IsMachineAgnostic || string.Equals(_product.MachineName, computer.MachineName, StringComparison.OrdinalIgnoreCase);

			var actualCoresCount = 0;
			var maxAllowedCores = 0;
			// When no core limit applies, both counts stay zero so the check below passes; for
			// example, Cores 0 gives 0 <= 0.
			if (RequiresCoreCount(_product) && !_product.IsMachineAgnostic)
			{
				try
				{
					actualCoresCount = computer.GetCoreCount().CoreCount;
				}
				catch (Exception)
				{
					// If there's an issue getting core count, will just assume it's zero.
					actualCoresCount = 0;
				}

				maxAllowedCores = _product.Cores;
			}
			// For example, a limit of 4 on an 8-core machine fails, while a failed core query
			// counts as 0 and passes.
			bool isCoreCountValid = actualCoresCount <= maxAllowedCores;
			bool isExpired = IsExpired(computer);

			bool valid = isMachineNameValid && !isExpired && isCoreCountValid;
            string failureMessage = CreateFailureMessage(computer, isMachineNameValid, isExpired, isCoreCountValid);
			return new ValidationResult(valid, isExpired, isMachineNameValid, actualCoresCount, isCoreCountValid, failureMessage);
		}

		private string CreateFailureMessage(IComputer computer, bool isMachineNameValid, bool isExpired, bool isCoreCountValid)
		{
            string licenseAdditionalInfo = _product.LicenseKey == null ? "" : $" [License key: {_product.LicenseKey}]";
            string failureMessage = null;
			if (!isMachineNameValid)
			{
				failureMessage = string.Format(Strings.MachineNameDoesNotMatch, computer.MachineName, _product.MachineName, licenseAdditionalInfo);
			}
			else if (isExpired)
			{
				failureMessage = string.Format(Strings.LicenseExpired, _product.ExpirationDate.Value.ToShortDateString(), licenseAdditionalInfo);
			}
			else if (!isCoreCountValid)
			{
				// Queries the core count again instead of reusing the value read in Validate.
				failureMessage = string.Format(Strings.CoreCountChanged, computer.GetCoreCount().CoreCount, _product.Cores, licenseAdditionalInfo);
			}
			return failureMessage;
		}

		private bool IsExpired([NotNull] IComputer computer)
		{
			// Compares dates only, so the license still counts as valid through the whole
			// expiration day.
			return _product.ExpirationDate.HasValue && computer.CurrentDateTime.Date > _product.ExpirationDate.Value.Date;
		}

		private static bool RequiresCoreCount(Product product)
		{
			return product.Cores > 0;
		}
	}
}
