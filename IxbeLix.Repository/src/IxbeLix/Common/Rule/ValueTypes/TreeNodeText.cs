namespace IxbeLix.Common.Rule.ValueTypes
{
	/// <summary>
	/// A text label shown on a tree node.
	/// </summary>
	public class TreeNodeText : TreeNodeContent
	{
		public TreeNodeText(string text)
		{
			Text = text;
		}

		public string Text { get; }

		public override string ToString()
		{
			return Text;
		}
	}
}
