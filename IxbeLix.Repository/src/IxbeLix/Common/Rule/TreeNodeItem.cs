using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Rule.ValueTypes;

namespace IxbeLix.Common.Rule
{
	/// <summary>
	/// A node of a displayed tree: an object together with the factory that describes it.
	/// </summary>
	public class TreeNodeItem
	{
		public TreeNodeItem(ITreeNodeFactory factory, object node)
		{
			Factory = factory;
			Node = node;
		}

		public ITreeNodeFactory Factory { get; }

		public object Node { get; }

		public TreeNodeContentList Content
		{
			get { return Factory.GetContent(Node); }
		}

		public IEnumerable<TreeNodeItem> Children
		{
			get { return Factory.GetChildren(Node); }
		}

		public object PropertySource
		{
			get { return Factory.GetPropertySource(Node); }
		}

		/// <summary>
		/// One item per node, in the order given, each described by the factory.
		/// </summary>
		public static IEnumerable<TreeNodeItem> CreateEnumerable<T>(GenericTreeNodeFactory<T> factory, IEnumerable<T> nodes)
		{
			return nodes.Select(node => new TreeNodeItem(factory, node)).ToList();
		}

		public override string ToString()
		{
			return Content.ToString();
		}
	}
}
