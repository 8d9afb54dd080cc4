using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A category of a rule application; definitions are assigned to categories by name.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CategoryDef : RuleRepositoryDefBase
	{
		public CategoryDef()
		{
		}

		public CategoryDef(string name)
			: base(name)
		{
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get { return false; }
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
