/*
 * Holds one entry of an inline value list, its stored Value and DisplayName; the initialization
 * and usage hooks do nothing here.
 */
using System;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class InlineValueListItemInfo : IInfo, IInlineValueListItemInfo
	{
		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public int InfoId { get; set; }
		public string Value { get; set; }
		public string DisplayName { get; set; }
		public Guid InlineValueListInfoId { get; set; }
	}
}
