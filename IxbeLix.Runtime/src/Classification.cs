using System;

using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// A classification of an entity or field: a calculated true/false field that its owner
	/// lists under the classification's display name.
	/// </summary>
	public class Classification : PrimitiveField
	{
		internal Classification(Guid containerId, IInfo valueInfo, IElementContext context)
			: base(containerId, valueInfo, context)
		{
		}

		/// <summary>
		/// Gets the classification name as authored, by which its owner finds it.
		/// </summary>
		public string DisplayName => ((IClassificationInfo)Info).ClassificationName;
	}
}
