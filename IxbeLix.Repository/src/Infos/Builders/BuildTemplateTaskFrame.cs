/*
 * A task frame that remembers which template and function node it is transforming. A later
 * transform can then be checked for recursion against enclosing template frames. Its task name is
 * "Transform template " plus the template's full name.
 */
using System.Linq;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class BuildTemplateTaskFrame : BuildTaskFrame
	{
		public BuildTemplateTaskFrame(BuildEngine buildEngine, BuildTaskFrame outerFrame, IBuildErrorOwner errorOwner, ExpressionTemplateInfo matchingTemplateInfo, Expressions.FunctionNode node)
			: base(buildEngine, outerFrame, errorOwner, "Transform template " + matchingTemplateInfo.FullName)
		{
			_transformingTemplateInfo = matchingTemplateInfo;
			_node = node;
		}

		/// <summary>
		/// Nodes match when they are the same reference or have the same name ignoring case and the
		/// same argument count, and then their arguments, trimmed and lowercased, are equal in
		/// order.
		/// </summary>
		private static bool AreEqual(Expressions.FunctionNode node1, Expressions.FunctionNode node2)
		{
			if (object.ReferenceEquals(node1, node2) || (string.Equals(node1.Name, node2.Name, System.StringComparison.InvariantCultureIgnoreCase) && node1.Arguments.Count == node2.Arguments.Count))
			{
				return node1.Arguments.Select(arg => arg.ToTrimmedString().ToLowerInvariant()).SequenceEqual(node2.Arguments.Select(arg => arg.ToTrimmedString().ToLowerInvariant()));
			}
			return false;
		}

		/// <summary>
		/// The check needs the very same template instance; otherwise it asks the outer frame. A
		/// plain outer frame returns false, so the walk ends there.
		/// </summary>
		public override bool IsRecursiveTemplateTransform(ExpressionTemplateInfo matchingTemplateInfo, Expressions.FunctionNode node)
		{
			if (ReferenceEquals(_transformingTemplateInfo, matchingTemplateInfo) && AreEqual(node, _node))
				return true;
			return OuterFrame != null && OuterFrame.IsRecursiveTemplateTransform(matchingTemplateInfo, node);
		}

		private readonly ExpressionTemplateInfo _transformingTemplateInfo;
		private readonly Expressions.FunctionNode _node;

	}
}
