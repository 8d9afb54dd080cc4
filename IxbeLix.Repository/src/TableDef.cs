using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A table data element; its settings, versions and overrides are held by <see cref="TableSettings"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class TableDef : DataElementDef
	{
		private TableSettings _tableSettings = new TableSettings();

		/// <summary>
		/// TableDef must have parameterless constructor for xml repository serialization.
		/// </summary>
		public TableDef()
		{
			TableSettings.SetParent(this);
		}

		/// <summary>
		/// Creates a new instance of <see cref="TableDef"/> with the specified name.
		/// </summary>
		public TableDef(string name) : base(name)
		{
			TableSettings.SetParent(this);
		}

		/// <summary>
		/// Creates a new instance of <see cref="TableDef"/> with the specified name and table source.
		/// </summary>
		public TableDef(string name, TableSourceType tableSourceType) : this(name)
		{
			TableSettings.TableSourceType = tableSourceType;
		}

		/// <summary>
		/// Data element type.
		/// </summary>
		public override DataElementType DataElementType
		{
			get { return DataElementType.Table; }
		}

		/// <summary>
		/// Indicates whether this data element's source requires version dates to resolve properly under the event model.
		/// </summary>
		public override bool NeedsVersionDatesToResolve
		{
			get { return TableSettings.Versions.Count > 0; }
		}

		public TableSettings TableSettings
		{
			get { return _tableSettings; }
			set
			{
				_tableSettings = value;
				if (_tableSettings != null)
					_tableSettings.SetParent(this);
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return _tableSettings == null ? base.GetAllRootItems() : new RuleRepositoryDefBase[] { _tableSettings };
		}
	}
}
