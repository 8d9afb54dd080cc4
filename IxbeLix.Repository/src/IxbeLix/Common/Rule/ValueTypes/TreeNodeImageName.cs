namespace IxbeLix.Common.Rule.ValueTypes
{
	/// <summary>
	/// The name (resource path) of an image shown on a tree node, e.g. "Images/Field16.png".
	/// </summary>
	public class TreeNodeImageName : TreeNodeContent
	{
		public TreeNodeImageName(string imageName)
		{
			ImageName = imageName;
		}

		public string ImageName { get; }

		public override string ToString()
		{
			return ImageName;
		}
	}
}
