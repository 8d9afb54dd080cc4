using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A folder that groups data elements and further folders.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DataFolderDef : DataElementDef, IContainsDataElements
	{
		/// <summary>
		/// Stays null until first read or until a collection is assigned; the getter then fills it
		/// in.
		/// </summary>
		private DataElementDefCollection _dataElements;

		public DataFolderDef()
		{
		}

		public DataFolderDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override DataElementType DataElementType
		{
			get { return DataElementType.DataFolder; }
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the data elements in this folder.
		/// </summary>
		public DataElementDefCollection DataElements
		{
			// The collection is created on first read with this folder as its parent, so the
			// getter never returns null.
			get { return _dataElements ?? (_dataElements = new DataElementDefCollection(this)); }
			set
			{
				_dataElements = value;
				// An assigned collection is re-parented to this folder. Assigning null clears it,
				// and the next read creates a fresh empty one.
				if (_dataElements != null)
					_dataElements._itemParent = this;
			}
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(DataElementDef), collectionMemberType))
				return DataElements;
			// Only DataElementDef and its subclasses are accepted; any other member type throws.
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { DataElements };
		}
	}
}
