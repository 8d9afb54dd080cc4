using System;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A folder that groups rule sets and further folders.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleSetFolderDef : RuleSetDefBase, IContainsRuleElements
	{
		private RuleSetDefBaseCollection _ruleSets;

		public RuleSetFolderDef()
		{
		}

		public RuleSetFolderDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleElementType RuleElementType
		{
			get { return RuleElementType.RuleSetFolder; }
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the rule sets and folders in this folder.
		/// </summary>
		public RuleSetDefBaseCollection RuleSets
		{
			get { return _ruleSets ?? (_ruleSets = new RuleSetDefBaseCollection(this)); }
			set
			{
				_ruleSets = value;
				if (_ruleSets != null)
					_ruleSets._itemParent = this;
			}
		}

		/// <summary>
		/// The folder's rule elements are its rule sets and folders; only a
		/// <see cref="RuleSetDefBaseCollection"/> can be assigned.
		/// </summary>
		RuleElementDefCollection IContainsRuleElements.RuleElements
		{
			get { return RuleSets; }
			set { RuleSets = (RuleSetDefBaseCollection)value; }
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
					throw new RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof(RuleElementDef));
			}
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return RuleSets;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { RuleSets };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			for (int index = 0; index < RuleSets.Count; index++)
				RuleSets[index].HandleRuleRefactor(e);
		}
	}
}
