using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A list data element; its items, versions and overrides are held by <see cref="ListSettings"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ListDef : DataElementDef
	{
		private ListSettings _listSettings = new ListSettings();

		public ListDef()
		{
			// The field initializer has already created the settings; linking them here lets them
			// reach this list as their parent.
			ListSettings.SetParent(this);
		}

		public ListDef(string name) : base(name)
		{
			ListSettings.SetParent(this);
		}

		public override DataElementType DataElementType
		{
			get { return DataElementType.List; }
		}

		public override bool NeedsVersionDatesToResolve
		{
			get { return ListSettings.Versions.Count > 0; }
		}

		public ListSettings ListSettings
		{
			get { return _listSettings; }
			set
			{
				_listSettings = value;
				if (_listSettings != null)
					_listSettings.SetParent(this);
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// Settings set to null are allowed; the base root items are then returned instead.
			return _listSettings == null ? base.GetAllRootItems() : new RuleRepositoryDefBase[] { _listSettings };
		}
	}
}
