/*
 * Decides whether a licensed product type may be used and remembers successes for 24 hours.
 * ValidateLicense first clears the cache if its window has expired, then returns at once for a
 * type already cached. Otherwise it asks the LicenseManager for the product and its validation
 * result, and turns a missing or invalid product into an exception that is returned, thrown or
 * suppressed. A successful check can also log an expiration warning, and it adds the type to the
 * cache. The cache list also serves as the lock for the cache state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IxbeLix.Common.Logging;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal class LicenseValidator
	{
		/// <summary>
		/// Created on first access to Instance with a null manager, so LicenseManagerInstance falls
		/// back to LicenseManager.Default().
		/// </summary>
		private static LicenseValidator s_instance;
		private readonly string[] _irServerProcessNames;
		private readonly LicenseManager _licenseManager;
		private readonly IComputer _computer;
		private readonly Diagnostics.IEventLogWriter _eventLogWriter;
		/// <summary>
		/// Null until the first validation, which starts the first 24-hour window.
		/// </summary>
		private DateTime? _cacheExpirationDateTime;
		/// <summary>
		/// Holds the types that passed in the current window. All reads and writes lock on this
		/// list.
		/// </summary>
		private readonly List<LicenseKeyType> _validatedProducts = new List<LicenseKeyType>();

		private static readonly TimeSpan s_expirationWarningThreshold = TimeSpan.FromDays(5);

		public LicenseValidator([CanBeNull] LicenseManager licenseManager, IComputer computer, Diagnostics.IEventLogWriter eventLogWriter, string[] irServerProcessNames)
		{
			_licenseManager = licenseManager;
			_computer = computer;
			_eventLogWriter = eventLogWriter;
			_irServerProcessNames = irServerProcessNames;
		}

		public int CachedProductCount
		{
			get { lock (_validatedProducts) { return _validatedProducts.Count; } }
		}

		public static LicenseValidator Instance
		{
			get
			{
				if (s_instance == null)
				{
					var computer = new Computer();
					s_instance = new LicenseValidator(null, computer, new Diagnostics.EventLogWriter(), new[] { Strings.irAuthor, Strings.irVerify } );
				}
				return s_instance;
			}
		}

		private LicenseManager LicenseManagerInstance => _licenseManager ?? LicenseManager.Default();

		/// <summary>
		/// Throws the collected exception; the expiration warning is discarded.
		/// </summary>
		public void ValidateLicense(LicenseKeyType licenseKeyType)
		{
			Exception ex;
			string warningMessage;
			ValidateLicense(licenseKeyType, out ex, out warningMessage);
			if (ex != null)
			{
				throw ex;
			}
		}

		public void ValidateLicense(LicenseKeyType licenseKeyType, [CanBeNull] out Exception ex, [CanBeNull] out string expirationWarningMessage)
		{
			expirationWarningMessage = null;
			ex = null;

			// Eviction runs before the lookup, so an entry older than the window is never treated
			// as a hit.
			EvictStaleProductsFromCache();

			lock (_validatedProducts)
			{
				// A cache hit leaves both outputs null, so the expiration warning appears only on
				// the first successful check in each window.
				if (_validatedProducts.Contains(licenseKeyType))
				{
					return;
				}
			}

			var licenseManager = LicenseManagerInstance;
			Product product = null;
			try
			{
				product = licenseManager.GetProduct(licenseKeyType);
				if (product == null)
				{
					ex = ExceptionFactory.CreateNoMatchingProductException(licenseManager, licenseKeyType);
				}
				else
				{
					var validationResult = licenseManager.ValidateProduct(product);
					if (!validationResult.IsValid)
					{
						ex = ExceptionFactory.CreateInvalidProductException(product, validationResult);
					}
				}
			}
			catch (Exception theException)
			{
				// Exceptions from the manager are returned through ex instead of propagating.
				ex = theException;
			}

			if (ex != null)
			{
				// if we're inside one of the IR Server processes then let it start despite licensing errors 
				// so that the user can activate licenses from the admin tools.
				bool isIRServerProcess = false;
				// Only irServer and Metrics checks can be exempted. The current process name is
				// compared without regard to case against the configured names.
				if (licenseKeyType == LicenseKeyType.irServer || licenseKeyType == LicenseKeyType.Metrics)
				{
					isIRServerProcess = _irServerProcessNames.Contains(Process.GetCurrentProcess().ProcessName, StringComparer.OrdinalIgnoreCase);
				}
				if (isIRServerProcess)
				{
					// A suppressed error still caches the type below, so later checks in the same
					// window pass without querying the manager.
					ex = null;
				}
				else
				{
					// Write the message to the Windows event logger and continue.
					_eventLogWriter.WriteEntry(ex.Message, LogLevel.Error);
				}
			}
			else if (product != null && product.ExpirationDate != null)
			{
				// Example: with an expiration on day 20, the threshold is day 15, so any
				// successful check from day 15 onward warns.
				if (IsWithinExpirationWarningThreshold(product.ExpirationDate.Value))
				{
					expirationWarningMessage = CreateExpirationWarningMessage(licenseManager, product);
					_eventLogWriter.WriteEntry(expirationWarningMessage, LogLevel.Warn);
				}
			}

			if (ex == null)
			{
				lock (_validatedProducts)
				{
					_validatedProducts.Add(licenseKeyType);
				}
			}
		}

		private static string CreateExpirationWarningMessage(LicenseManager licenseManager, Product product)
		{
			// ToShortDateString formats with the current culture.
			string expirationDateAsString = product.ExpirationDate.Value.ToShortDateString();
			return string.Format(Strings.LicenseExpirationWarning, product.Name, expirationDateAsString);
		}

		private bool IsWithinExpirationWarningThreshold(DateTime? dateTime)
		{
			bool isWithinExpirationWarningThreshold = false;
			if (dateTime.HasValue)
			{
				isWithinExpirationWarningThreshold = _computer.CurrentDateTime >= dateTime.Value - s_expirationWarningThreshold;
			}
			return isWithinExpirationWarningThreshold;
		}

		private void EvictStaleProductsFromCache()
		{
			lock (_validatedProducts)
			{
				// Example: with the first call at 09:00, the cache clears at or after 09:00 the
				// next day, and the next window runs another 24 hours from that call.
				if (_cacheExpirationDateTime == null || _computer.CurrentDateTime >= _cacheExpirationDateTime)
				{
					_validatedProducts.Clear();
					_cacheExpirationDateTime = _computer.CurrentDateTime.AddHours(24);
				}
			}
		}
	}
}
