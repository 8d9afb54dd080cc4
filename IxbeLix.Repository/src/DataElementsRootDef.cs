using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The virtual root of the data elements of a rule application.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DataElementsRootDef : RuleRepositoryDefBase
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataElementsRootDef() : this(null) { }

		internal DataElementsRootDef(IParent parent) : base(parent, "Data Elements") { }

		[XmlIgnore]
		public override string AuthoringElementTypeName { get { return "Data Elements"; } }

		[XmlIgnore]
		public override bool IsRootItem { get { return true; } }

		/// <summary>
		/// Returns the data elements of the rule application, those in data folders included,
		/// depth first.
		/// </summary>
		public IEnumerable<DataElementDef> GetAllDataElements()
		{
			if (Parent == null)
				return new DataElementDef[0];

			var all = new List<DataElementDef>();
			AddDataElementsRecurse(((RuleApplicationDef)Parent).DataElements, all);
			return all;
		}

		private static void AddDataElementsRecurse(DataElementDefCollection dataElements, List<DataElementDef> all)
		{
			foreach (DataElementDef dataElement in dataElements)
			{
				all.Add(dataElement);
				var folder = dataElement as DataFolderDef;
				if (folder != null)
					AddDataElementsRecurse(folder.DataElements, all);
			}
		}

		/// <summary>
		/// Finds the data element with the given name, in data folders too; null when there is none.
		/// </summary>
		public DataElementDef FindDataElement(string name)
		{
			return Parent == null ? null : ((RuleApplicationDef)Parent).DataElements.FindElement(name);
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(DataElementDef), collectionMemberType))
				return ((RuleApplicationDef)Parent).DataElements;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			if (Parent == null)
				return EmptyDefCollectionArray;
			return new RuleRepositoryDefCollection[] { ((RuleApplicationDef)Parent).DataElements };
		}
	}
}
