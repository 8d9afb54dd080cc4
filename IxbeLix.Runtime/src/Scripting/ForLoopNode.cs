/*
 * Base for for-loop headers, holding the Declaration node they share.
 */
namespace IxbeLix.Runtime.Scripting
{
	abstract internal class ForLoopNode : Node
	{
		protected ForLoopNode()
		{
		}

		protected ForLoopNode(Node declaration)
		{
			this.Declaration = declaration;
		}

		public Node Declaration
		{
			get;
			set;
		}
	}
}
