/*
 * Models an inline value list whose items are kept on the info itself. InlineValueListInfo creates
 * its values collection in Initialize. Loaders fill that concrete collection through Values, while
 * the interface property hands out a cached read-only view. Every collection change sets the
 * owner's Values_HasMembers flag and drops the cached view, so the next read builds a fresh one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyInlineValueListInfoValuesCollection : ReadOnlyInfoCollection<IInlineValueListItemInfo>, IInlineValueListInfoValuesCollection
	{
		internal ReadOnlyInlineValueListInfoValuesCollection(List<IInlineValueListItemInfo> inner) : base(inner)
		{
		}
	}

	internal class InlineValueListInfoValuesCollection : InfoCollection<InlineValueListItemInfo, IInlineValueListItemInfo>
	{
		/// <summary>
		/// Built lazily by ReadOnly and cleared on every collection change, so the view handed out
		/// always reflects the current items.
		/// </summary>
		private ReadOnlyInlineValueListInfoValuesCollection _readOnlyCopy;
		public InlineValueListInfo InlineValueListInfo { get; private set; }
		/// <summary>
		/// Passes the parent's Provider to the base collection, so the parent must already hold its
		/// provider when this is constructed.
		/// </summary>
		public InlineValueListInfoValuesCollection(InlineValueListInfo parentInfo) : base(parentInfo.Provider, null)
		{
			this.InlineValueListInfo = parentInfo;
		}

		public ReadOnlyInlineValueListInfoValuesCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyInlineValueListInfoValuesCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.InlineValueListInfo.Values_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class InlineValueListInfo : ValueListInfo, IInlineValueListInfo
	{
		private InlineValueListInfoValuesCollection _values;
		private bool? _usesDisplayName;

		protected override void Initialize()
		{
			base.Initialize();
			_values = new InlineValueListInfoValuesCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		IInlineValueListInfoValuesCollection IInlineValueListInfo.Values
		{
			get
			{
				return this.Values.ReadOnly;
			}
		}

		public InlineValueListInfoValuesCollection Values
		{
			get
			{
				return _values;
			}
		}

		public bool Values_HasMembers { get; set; }

		protected override string GetIconName()
		{
			return "InlineValueList";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		public bool UsesDisplayName
		{
			get
			{
				if (!_usesDisplayName.HasValue)
				{
					// Computed on first read and then cached: true when at least one item has a
					// non-blank DisplayName. Later changes to Values do not reset it.
					_usesDisplayName = this.Values.Any(val => !(string.IsNullOrWhiteSpace(val.DisplayName)));
				}

				return _usesDisplayName.Value;
			}
		}

		public override bool IsInlineValueList
		{
			get { return true; }
		}
	}
}
