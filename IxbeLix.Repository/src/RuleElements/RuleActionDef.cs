/*
 * Serves as the abstract base for every rule action. It fixes the element type as Action and
 * leaves the concrete action kind to each subclass. It finds its sibling collection through its
 * parent and reports entity scope when the parent is an EntityDef.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public abstract class RuleActionDef : RuleElementDef, IRuleActionDef
	{
		[XmlAttribute]
		public abstract RuleActionType RuleActionType { get; }

		#region ctor

		public RuleActionDef() : base()
		{
		}

		public RuleActionDef(string name) : base(name)
		{
		}

		#endregion

		#region Public Properties

		[XmlAttribute]
		public override RuleElementType RuleElementType
		{
			get { return RuleElementType.Action; }
		}

		[XmlIgnore]
		public bool IsEntityScope
		{
			get { return (Parent is EntityDef); }
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				// A detached action has no sibling collection, so it throws a RuleException that
				// names the action. Otherwise, the parent supplies its RuleElementDef child
				// collection.
				if (Parent == null)
				{
					throw new RuleException("Parent has not been set for '" + Name + "'");
				}
				return Parent.GetChildCollection(typeof (RuleElementDef));
			}
		}

		#endregion
	}
}
