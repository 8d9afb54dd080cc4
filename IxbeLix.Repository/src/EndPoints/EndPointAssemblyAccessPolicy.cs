using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.EndPoints
{
	/// <summary>
	/// Provides runtime configuration of the endpoint-assembly access restriction described by the <see cref="IEndPointAssemblyAccessPolicy"/>
	/// interface.
	/// </summary>
	public static class EndPointAssemblyAccessPolicy
	{
		private static readonly object SyncRoot = new object();
		/// <summary>
		/// Null means nothing has been configured through this class; every read and write of it
		/// happens under SyncRoot.
		/// </summary>
		private static PolicyOverride _override;

		/// <summary>
		/// Gets the shared <see cref="IEndPointAssemblyAccessPolicy"/> instance.
		/// </summary>
		public static IEndPointAssemblyAccessPolicy Shared { get; } = new SharedPolicy();

		/// <summary>
		/// Gets a value indicating whether the policy has been configured through this class.
		/// </summary>
		public static bool IsConfiguredProgrammatically
		{
			get
			{
				lock (SyncRoot)
				{
					return _override != null;
				}
			}
		}

		/// <summary><b>true</b> when restriction is enabled; <b>false</b> when disabled; <b>null</b> when not configured through this class.</summary>
		public static bool? RestrictionEnabled
		{
			get
			{
				lock (SyncRoot)
				{
					return _override?.Restrict;
				}
			}
		}

		/// <summary>Gets the assembly names allowed as endpoint code assemblies when restriction is enabled.</summary>
		public static IReadOnlyCollection<string> AllowedAssemblies
		{
			get
			{
				lock (SyncRoot)
				{
					// Returns a copy, so callers cannot change the live allow-list set.
					return _override?.AllowedAssemblies.ToArray() ?? Array.Empty<string>();
				}
			}
		}

		/// <summary>
		/// Enables the restriction so that only endpoint code assemblies named in the supplied allow-list are permitted.
		/// Names may be separated by semicolons or commas and are compared case-insensitively.
		/// </summary>
		/// <param name="allowedAssemblies">The names of the assemblies which may be used as endpoint code assemblies.</param>
		public static void Restrict(params string[] allowedAssemblies)
		{
			if (allowedAssemblies == null)
			{
				throw new ArgumentNullException(nameof(allowedAssemblies));
			}
			// Null entries and blank names are dropped, so "A;;B, " gives two names, A and B, and
			// "a" and "A" count as one.
			var parsedAllowedAssemblies = ParseAllowedAssemblies(allowedAssemblies);
			// An allow-list that parses to nothing is rejected here rather than silently meaning
			// "deny all"; that state has to be asked for through DenyAll.
			if (parsedAllowedAssemblies.Count == 0)
			{
				throw new ArgumentException("Restrict requires at least one allowed assembly name. Call DenyAll() to enable the restriction with an empty allow-list (deny all).", nameof(allowedAssemblies));
			}
			Set(new PolicyOverride(restrict: true, allowedAssemblies: parsedAllowedAssemblies));
		}

		/// <summary>
		/// Enables the restriction with an empty allow-list.
		/// </summary>
		public static void DenyAll()
		{
			Set(new PolicyOverride(restrict: true, allowedAssemblies: EmptyAllowList()));
		}

		/// <summary>
		/// Explicitly disables the endpoint-assembly access restriction.
		/// </summary>
		public static void Disable()
		{
			Set(new PolicyOverride(restrict: false, allowedAssemblies: EmptyAllowList()));
		}

		/// <summary>
		/// Clears any configuration made through this class.
		/// </summary>
		public static void Reset()
		{
			lock (SyncRoot)
			{
				_override = null;
			}
		}

		/// <summary>
		/// Configures the policy from the string forms of the restrict setting and the allow-list setting.
		/// </summary>
		/// <param name="restrictValue">The value of the restrict setting ("True" or "False"); when empty, nothing is configured.</param>
		/// <param name="allowedAssembliesValue">The semicolon- or comma-separated allow-list of assembly names; when restriction is enabled and this value is empty, the policy is configured as "deny all" (no allowed names).</param>
		public static void ConfigureFromSettings(string restrictValue, string allowedAssembliesValue)
		{
			// A blank restrict value leaves any earlier configuration as it is, including one made
			// through Restrict or Disable.
			if (string.IsNullOrWhiteSpace(restrictValue))
			{
				return;
			}
			// bool.TryParse ignores case, so "TRUE" and "false" are accepted; anything else throws
			// without changing the current state.
			if (!bool.TryParse(restrictValue.Trim(), out var restrict))
			{
				throw new ArgumentException("The endpoint-assembly access restrict setting must be 'true' or 'false', but was '" + restrictValue + "'.", nameof(restrictValue));
			}
			if (!restrict)
			{
				Disable();
				return;
			}
			// Unlike Restrict, a blank allow-list here turns into deny-all instead of throwing.
			if (string.IsNullOrWhiteSpace(allowedAssembliesValue))
			{
				DenyAll();
				return;
			}
			var parsedAllowedAssemblies = ParseAllowedAssemblies(new[] { allowedAssembliesValue });
			Set(new PolicyOverride(restrict: true, allowedAssemblies: parsedAllowedAssemblies));
		}

		/// <summary>
		/// Every configuration replaces the whole override in one step, so readers never see a
		/// restrict flag paired with an allow-list from another call.
		/// </summary>
		private static void Set(PolicyOverride policyOverride)
		{
			lock (SyncRoot)
			{
				_override = policyOverride;
			}
		}

		/// <summary>
		/// Hands out the live set, not a copy; sets are never changed after they are built, so the
		/// reference stays consistent after the lock is released.
		/// </summary>
		internal static bool TryGetAllowedAssemblies(out HashSet<string> allowedAssemblies)
		{
			lock (SyncRoot)
			{
				if (_override == null)
				{
					allowedAssemblies = null;
					return false;
				}
				allowedAssemblies = _override.AllowedAssemblies;
				return true;
			}
		}

		/// <summary>
		/// The set compares with OrdinalIgnoreCase, so lookups match names without regard to case.
		/// </summary>
		private static HashSet<string> ParseAllowedAssemblies(IEnumerable<string> allowedAssemblies)
		{
			return new HashSet<string>(
				allowedAssemblies
					.Where(entry => entry != null)
					.SelectMany(entry => entry.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
					.Select(name => name.Trim())
					.Where(name => name.Length > 0),
				StringComparer.OrdinalIgnoreCase);
		}

		private static HashSet<string> EmptyAllowList()
		{
			return new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		}

		private sealed class PolicyOverride
		{
			public PolicyOverride(bool restrict, HashSet<string> allowedAssemblies)
			{
				Restrict = restrict;
				AllowedAssemblies = allowedAssemblies;
			}

			public bool Restrict { get; }
			public HashSet<string> AllowedAssemblies { get; }
		}

		/// <summary>
		/// Routes the interface calls to the static members, so both ways of configuring share one
		/// state.
		/// </summary>
		private sealed class SharedPolicy : IEndPointAssemblyAccessPolicy
		{
			public void Restrict(params string[] allowedAssemblies) => EndPointAssemblyAccessPolicy.Restrict(allowedAssemblies);
			public void DenyAll() => EndPointAssemblyAccessPolicy.DenyAll();
			public void Disable() => EndPointAssemblyAccessPolicy.Disable();
			public void Reset() => EndPointAssemblyAccessPolicy.Reset();
			public void ConfigureFromSettings(string restrictValue, string allowedAssembliesValue) => EndPointAssemblyAccessPolicy.ConfigureFromSettings(restrictValue, allowedAssembliesValue);
		}
	}
}
