namespace IxbeLix.Repository.Expressions
{
  /// <summary>
  /// Represents a node that has one or more child nodes.
  /// </summary>
  public abstract class CompositeNode : ExpressionNode
  {
    /// <summary>
    /// Returns true only when child was one of this node's children and was replaced.
    /// </summary>
    internal abstract bool ReplaceChild(ExpressionNode child, ExpressionNode replacement);
  }
}
