using System;
using System.Xml;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Used to specify the Rule Application that a RuntimeEngine should be bound to.
    /// To specify the Rule Application you can either
    /// - Specify the Rule Application by Name, using the CatalogRuleApplicationDescriptor constructor that takes a string argument.
    /// - Specify the Rule Application by ID, using the CatalogRuleApplicationDescriptor constructor that takes a Guid argument.
    /// </summary>
    [Serializable]
    public sealed class CatalogRuleApplicationDescriptor : IEquatable<CatalogRuleApplicationDescriptor>
    {
        /// <summary>
        /// Gets the Name of the Rule Application. Will be null if the Rule Application was specified using its Id.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the Id GUID of the Rule Application. Will be null if the Rule Application was specified using its Name.
        /// </summary>
        public Guid? Id { get; private set; }

        /// <summary>
        /// Instantiates a descriptor by rule application name.
        /// </summary>
        /// <param name="name">Name of the rule application.</param>
        public CatalogRuleApplicationDescriptor(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Instantiates a descriptor by rule application ID.
        /// </summary>
        /// <param name="id">ID of the rule application.</param>
        public CatalogRuleApplicationDescriptor(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// A Guid that is set must not be Guid.Empty; a name is only required when no Id is given.
        /// </summary>
        internal void Validate()
        {
            if (Id != null)
            {
                if (Id == Guid.Empty)
                    throw IntegrationExceptionFactory.SDKRuleApplicationIDIsInvalid(String.Format("{0}", Id));
            }
            if (Id == null && string.IsNullOrEmpty(Name))
                throw IntegrationExceptionFactory.SDKRuleApplicationNameIsInvalid();
        }

        internal static CatalogRuleApplicationDescriptor FromXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.GetAttribute("type") == "id")
                return new CatalogRuleApplicationDescriptor(new Guid(reader.ReadElementContentAsString()));
            return new CatalogRuleApplicationDescriptor(reader.ReadElementContentAsString());
        }

        internal void ToXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", (Id != null ? "id" : "name"));
            // The Id wins when present, so a name is not written with it.
            writer.WriteString(Id != null ? Id.ToString() : Name);
        }

        /// <exclude/>
        public override string ToString()
        {
            if (Id != null)
                return "ID=" + Id;
            if (!string.IsNullOrEmpty(Name))
                return "Name=" + Name;
            return string.Empty;
        }

        /// <exclude/>
        public bool Equals(CatalogRuleApplicationDescriptor other)
        {
            // Descriptors with different Ids, or one by Id and one by name, are never equal;
            // by-name descriptors compare names with the current culture.
            if (other == null || Id != other.Id)
                return false;
            if (Id == null || other.Id == null)
                return String.Compare(Name, other.Name, StringComparison.CurrentCulture) == 0;
            return Id == other.Id;
        }

        /// <exclude/>
        public override bool Equals(object obj)
        {
            if (!(obj is CatalogRuleApplicationDescriptor))
                return false;
            return Equals((CatalogRuleApplicationDescriptor) obj);
        }

        /// <exclude/>
        public override int GetHashCode()
        {
            // By-name hashing uses the ordinal string hash while Equals compares with the current
            // culture, so names equal only under culture rules may hash differently.
            if (Id == null)
            {
                return String.IsNullOrEmpty(Name) ? 0 : Name.GetHashCode();
            }

            return Id.Value.GetHashCode();
        }
    }
}
