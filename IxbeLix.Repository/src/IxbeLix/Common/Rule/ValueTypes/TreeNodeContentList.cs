using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IxbeLix.Common.Rule.ValueTypes
{
	/// <summary>
	/// The parts a tree node shows, in display order; read-only.
	/// </summary>
	public class TreeNodeContentList : ReadOnlyCollection<TreeNodeContent>
	{
		public TreeNodeContentList(IList<TreeNodeContent> content)
			: base(content)
		{
		}

		/// <summary>
		/// The texts of the node joined with blanks, without the images.
		/// </summary>
		public override string ToString()
		{
			return string.Join(" ", this.OfType<TreeNodeText>().Select(t => t.Text));
		}
	}
}
