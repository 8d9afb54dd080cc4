using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// The virtual root of the rule sets of a rule application, an entity or a field.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleSetRootDef : RuleRepositoryDefBase
	{
		/// <summary>
		/// Passes a null parent. Used by the XML serializer; code supplies the parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleSetRootDef() : this(null) { }

		/// <summary>
		/// The display name matches AuthoringElementTypeName.
		/// </summary>
		internal RuleSetRootDef(IParent parent) : base(parent, "Rule Sets") { }

		[XmlIgnore]
		public override bool IsTestableNode { get { return false; } }

		[XmlIgnore]
		public override string AuthoringElementTypeName { get { return "Rule Sets"; } }

		[XmlIgnore]
		public override bool IsRootItem { get { return true; } }

		private RuleRepositoryDefCollection GetRuleSetCollection()
		{
			// A rule application's RuleSets take precedence. Otherwise the parent's RuleElements
			// are used. Returns null when the parent is neither or is unset.
			var ruleApp = Parent as RuleApplicationDef;
			if (ruleApp != null)
				return ruleApp.RuleSets;

			return (Parent as IContainsRuleElements)?.RuleElements;
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// Only RuleElementDef and its subclasses are accepted, and any other type throws. The
			// result can still be null.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return GetRuleSetCollection();
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			RuleRepositoryDefCollection ruleSets = GetRuleSetCollection();
			// Returns an empty array, not null, when there is no collection.
			return ruleSets == null ? EmptyDefCollectionArray : new[] { ruleSets };
		}
	}
}
