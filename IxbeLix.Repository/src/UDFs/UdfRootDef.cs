using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// The node under a rule application that holds its UDF libraries.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfRootDef : RuleRepositoryDefBase
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UdfRootDef() : this(null) { }

		internal UdfRootDef(IParent parent) : base(parent, "UDF Libraries") { }

		[XmlIgnore]
		public override bool IsTestableNode { get { return false; } }

		[XmlIgnore]
		public override bool IsRootItem { get { return true; } }

		/// <summary>
		/// Only UdfLibraryDef or its subclasses are accepted; any other type throws. The parent
		/// must be a RuleApplicationDef, or the cast throws.
		/// </summary>
		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(UdfLibraryDef), collectionMemberType))
				return ((RuleApplicationDef)Parent).UdfLibraries;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			RuleApplicationDef ruleApp = Parent as RuleApplicationDef;
			// Unlike GetChildCollection, a null parent or any other parent type yields an empty
			// array instead of an exception.
			return ruleApp == null ? new RuleRepositoryDefCollection[0] : new RuleRepositoryDefCollection[] { ruleApp.UdfLibraries };
		}
	}
}
