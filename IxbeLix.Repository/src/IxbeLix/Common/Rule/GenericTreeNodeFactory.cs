using System.Collections.Generic;
using IxbeLix.Common.Rule.ValueTypes;

namespace IxbeLix.Common.Rule
{
	/// <summary>
	/// Base of the tree node factories for a node type T.
	/// </summary>
	public abstract class GenericTreeNodeFactory<T> : ITreeNodeFactory
	{
		public abstract string Name { get; }

		public abstract TreeNodeContentList GetContent(T node);

		public abstract IEnumerable<TreeNodeItem> GetChildren(T node);

		public abstract object GetPropertySource(T node);

		/// <summary>
		/// The non-generic entry points cast to T; a node that is not a T throws
		/// InvalidCastException.
		/// </summary>
		TreeNodeContentList ITreeNodeFactory.GetContent(object node)
		{
			return GetContent((T)node);
		}

		IEnumerable<TreeNodeItem> ITreeNodeFactory.GetChildren(object node)
		{
			return GetChildren((T)node);
		}

		object ITreeNodeFactory.GetPropertySource(object node)
		{
			return GetPropertySource((T)node);
		}
	}
}
