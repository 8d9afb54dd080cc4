/*
 * Each instance wraps a new random Guid, and ToString returns that Guid's text.
 */
namespace IxbeLix.Runtime.Engine.Data.Caching
{
	internal sealed class DataObjectIdentifier
	{
		public DataObjectIdentifier()
		{
			this._id = System.Guid.NewGuid();
		}

		public override string ToString()
		{
			return this._id.ToString();
		}

		private readonly System.Guid _id;
	}
}
