using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// The virtual root of the default ("else") sub rules of an <see cref="ExclusiveRuleDef"/>;
	/// the default sub rules see it as their parent.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExclusiveRuleDefaultRootDef : RuleElementDef
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExclusiveRuleDefaultRootDef()
		{
		}

		internal ExclusiveRuleDefaultRootDef(IParent parent)
			: base(parent)
		{
		}

		[XmlAttribute]
		public override RuleElementType RuleElementType
		{
			// This node has no rule type of its own; it only groups the default sub rules.
			get { return RuleElementType.None; }
		}

		[XmlIgnore]
		public override bool IsRootItem
		{
			// Treated as a root and never as a testable node, although it sits below an exclusive
			// rule.
			get { return true; }
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get { return false; }
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// Any RuleElementDef type maps to the parent's DefaultSubRules; Parent must be an
			// ExclusiveRuleDef or the cast throws, and other types throw.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return ((ExclusiveRuleDef)Parent).DefaultSubRules;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// Unlike GetChildCollection, a missing or other parent gives an empty array instead of
			// throwing.
			var exclusiveRule = Parent as ExclusiveRuleDef;
			return exclusiveRule == null
				? EmptyDefCollectionArray
				: new RuleRepositoryDefCollection[] { exclusiveRule.DefaultSubRules };
		}
	}
}
