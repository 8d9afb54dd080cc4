using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using System.Reflection;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Base class for IContext nodes
	/// </summary>
	/// <remarks>
	/// Context nodes are expression nodes that are capable of having their own context. Examples include ContextFieldNode,
	/// FieldNode, and FunctionNode.
	/// </remarks>
	public interface IContextNode
	{
		/// <summary>
		/// Context of an expression node or field
		/// </summary>
        /// <remarks>Example:  With the expression "Order.RequestedShippingDate", the field node RequestedShippingDate has Order as its Context</remarks>
        [Obfuscation(Feature = "SmartAssembly: conditional property weaving", Exclude = true)]
        [XmlIgnore]
        ExpressionNode Context { get; }
	}
}
