/*
 * A read-only snapshot of a container's values. It offers lookup by InfoId plus field and
 * non-system-field views, each built lazily on first use. The caches are never reset, because the
 * owning collection replaces the whole snapshot after a change.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyContainerInfoValuesCollection : ReadOnlyInfoCollection<IValueInfo>, IContainerInfoValuesCollection
	{
		internal ReadOnlyContainerInfoValuesCollection(List<IValueInfo> inner)
			: base(inner) { }

		#region IContainerInfoValuesCollection Members

		public IValueInfo this[int infoId]
		{
			get
			{
				if (_valuesLookupTable == null)
				{
					// ToDictionary throws if two values share an InfoId.
					_valuesLookupTable = _innerCollection.ToDictionary(info => info.InfoId,
					                                                     info => info);
				}

				IValueInfo result;
				if (_valuesLookupTable.TryGetValue(infoId, out result) == false)
				{
					// An unknown id yields null rather than throwing.
					return null;
				}
				return result;
			}
		}

		public IInfoCollection<IFieldInfo> Fields
		{
			get
			{
				if (_fields == null)
				{
					// Only values whose concrete type is FieldInfo are included.
					_fields = new ReadOnlyInfoCollection<IFieldInfo>(_innerCollection.Where(info => info is FieldInfo).Select(info => (IFieldInfo) info).ToList());
				}
				return _fields;
			}
		}
		
		public IInfoCollection<IFieldInfo> NonSystemFields
		{
			get
			{
				if (_nonSystemFields == null)
				{
					// Built from Fields, so reading it also builds that view.
					_nonSystemFields = new ReadOnlyInfoCollection<IFieldInfo>(Fields.Where(info=>info.IsSystemField == false).ToList());
				}
				return _nonSystemFields;
			}
		}

		#endregion

		#region Private Fields and Auto-Properties

		private IInfoCollection<IFieldInfo> _fields;
		private IInfoCollection<IFieldInfo> _nonSystemFields;
		private Dictionary<int, IValueInfo> _valuesLookupTable;

		#endregion // Private Fields and Auto-Properties
	}
}
