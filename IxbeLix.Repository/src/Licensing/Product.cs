/*
 * Holds the fields of one licensed product. LicenseParser builds it from a signed product element,
 * and LicenseValidator reads it. Every value is set once in the constructor and cannot change
 * afterwards. Only Name is derived, taken from the type's description rather than from the XML.
 */
using System;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
    internal class Product
    {
        public LicenseKeyType Type { get; }

        [CanBeNull]
        public DateTime? ActivationDate { get; }
        [CanBeNull]
        public DateTime? ExpirationDate { get; }
        public int Cores { get; }
        public bool IsMachineAgnostic { get; }

        [NotNull]
        public string Name { get; }
        [CanBeNull]
        public string LicenseKey { get; }
        [CanBeNull]
        public string ActivatedBy { get; }
        [CanBeNull]
        public string Organization { get; }
        [CanBeNull]
        public string MachineName { get; }
        /// <summary>
        /// Products built by LicenseParser always carry LicenseManager.SupportedIxbeLixVersion,
        /// because ParseProduct rejects every other version.
        /// </summary>
        public int IxbeLixVersion { get; }

        public Product(LicenseKeyType type, int cores, bool isMachineAgnostic, DateTime? expirationDate, [CanBeNull] string licenseKey, [CanBeNull] string activatedBy, [CanBeNull] string organization, 
            [CanBeNull] string machineName, DateTime? activationDate, int ixbeLixVersion)
        {
            Type = type;
            Cores = cores;
            IsMachineAgnostic = isMachineAgnostic;
            ExpirationDate = expirationDate;
            LicenseKey = licenseKey;
            ActivatedBy = activatedBy;
            Organization = organization;
            MachineName = machineName;
            ActivationDate = activationDate;
            IxbeLixVersion = ixbeLixVersion;
            Name = type.GetDescription();
        }
    }
}
