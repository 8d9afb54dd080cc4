using System.Collections.Generic;
using IxbeLix.Common.Rule.ValueTypes;

namespace IxbeLix.Common.Rule
{
	/// <summary>
	/// Describes the nodes of a tree of objects for display: what a node shows, its children and
	/// the object whose properties it shows.
	/// </summary>
	public interface ITreeNodeFactory
	{
		string Name { get; }

		TreeNodeContentList GetContent(object node);

		IEnumerable<TreeNodeItem> GetChildren(object node);

		object GetPropertySource(object node);
	}
}
