namespace IxbeLix.Common.Rule.ValueTypes
{
	/// <summary>
	/// One part of what a tree node shows: an image or a text.
	/// </summary>
	public abstract class TreeNodeContent
	{
	}
}
