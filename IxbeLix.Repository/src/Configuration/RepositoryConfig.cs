/*
 * Static access point for the repository's end point assembly and licensing settings. Values from
 * EndPointAssemblyAccessPolicy take precedence, and the section is read through
 * RepositoryConfigSectionHandler.Config only when the policy supplies nothing. The configured
 * allow-list is parsed into a case-insensitive set and cached under a lock. The cache is keyed on
 * the raw string, so a changed setting is parsed again.
 */
namespace IxbeLix.Repository.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using IxbeLix.Repository.EndPoints;

    internal static class RepositoryConfig
    {
        /// <summary>
        /// This has the same value as the dataCacheDepth default in CachesConfigElement, but it is
        /// a constant and is not read from configuration.
        /// </summary>
        public const int DataCacheDepth = 1000;
        /// <summary>
        /// Splitting ";" with empty entries removed yields no names, so an allow-list set to this
        /// value produces an empty set and every assembly name is refused.
        /// </summary>
        public const string DenyAllEndPointAssemblies = ";";
        private static readonly object AllowedAssembliesLock = new object();
        private static string? _cachedAllowedAssembliesRaw;
        private static HashSet<string>? _cachedAllowedAssemblies;

        public static string EndPointAssemblyPath
        {
            get
            {
                return RepositoryConfigSectionHandler.Config.EndPoints.AssemblyEndPoint.EndPointAssemblyPath;
            }

            set
            {
                RepositoryConfigSectionHandler.Config.EndPoints.AssemblyEndPoint.EndPointAssemblyPath = value;
            }
        }

        public static bool RestrictEndPointAssemblyAccess
        {
            get
            {
                // A policy value wins whenever it is present, even when it is false.
                var policyRestriction = EndPointAssemblyAccessPolicy.RestrictionEnabled;
                if (policyRestriction.HasValue)
                {
                    return policyRestriction.Value;
                }

                return RepositoryConfigSectionHandler.Config.EndPoints.AssemblyEndPoint.RestrictEndPointAssemblyAccess;
            }
        }

        public static bool IsEndPointAssemblyAllowed(string assemblyName)
        {
            if (string.IsNullOrWhiteSpace(assemblyName))
            {
                return false;
            }

            // The name is trimmed before lookup, so " Foo " is compared as "Foo".
            var normalizedName = assemblyName.Trim();
            // Once the policy supplies a set, only that set decides, and the configured allow-list
            // is not consulted even when the name is missing from it.
            if (EndPointAssemblyAccessPolicy.TryGetAllowedAssemblies(out var policyAllowedAssemblies))
            {
                return policyAllowedAssemblies.Contains(normalizedName);
            }

            var allowedAssemblies = GetConfiguredAllowedAssemblies();
            return allowedAssemblies.Contains(normalizedName);
        }

        private static HashSet<string> GetConfiguredAllowedAssemblies()
        {
            // A null allow-list is treated as empty, which yields an empty set that refuses every
            // name.
            var configuredAllowList =
                RepositoryConfigSectionHandler.Config.EndPoints.AssemblyEndPoint.AllowedAssemblies ?? string.Empty;
            lock (AllowedAssembliesLock)
            {
                // The cached set is reused only while the raw string is ordinally identical to the
                // one it was built from, so a change in case or spacing triggers a rebuild.
                if (_cachedAllowedAssemblies != null &&
                    string.Equals(_cachedAllowedAssembliesRaw, configuredAllowList, StringComparison.Ordinal))
                {
                    return _cachedAllowedAssemblies;
                }

                // For example, "A; b ,,C" gives the set {A, b, C}, and because the comparer
                // ignores case, "a" and "B" are allowed as well.
                _cachedAllowedAssemblies = new HashSet<string>(
                    configuredAllowList
                        .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(name => name.Trim())
                        .Where(name => name.Length > 0),
                    StringComparer.OrdinalIgnoreCase);
                // The raw string is stored only after the set is built, so both fields are updated
                // together inside the lock.
                _cachedAllowedAssembliesRaw = configuredAllowList;
                return _cachedAllowedAssemblies;
            }
        }

        public static string LicenseFolder
        {
            get
            {
                return RepositoryConfigSectionHandler.Config.Licensing.LicenseFolder;
            }
        }
    }
}
