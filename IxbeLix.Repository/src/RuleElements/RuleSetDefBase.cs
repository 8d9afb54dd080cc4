using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Base class for what a rule set collection holds: rule sets and rule set folders.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(RuleSetDef))]
	[XmlInclude(typeof(RuleSetFolderDef))]
	public abstract class RuleSetDefBase : RuleElementDef
	{
		protected RuleSetDefBase()
		{
		}

		protected RuleSetDefBase(string name)
			: base(name)
		{
		}
	}
}
