using System;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Represents the category of the protected "Context" that the action defines.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class DeclareVariableCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public DeclareVariableCategory() : base() { }
		/// <summary>
		/// DeclareVariableCategory constructor, this must be the name of the variable's path to the root,
		/// to support accessing nodes created later in the action sequence.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public DeclareVariableCategory(Category parentContextCategory, IVariableDef variable)
			: base(parentContextCategory.Name + "." + variable.Name)
		{ }
		/// <summary>
		/// DeclareVariableCategory serialization constructor.
		/// </summary>
		public DeclareVariableCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// The full dotted path from the root is used as the name, so a variable declared later in
		/// an action sequence can still be found. For example, "App.Order" with variable "x" gives
		/// "App.Order.x".
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.DeclareVariableCategory; }
		}
	}
}
