/*
 * Builds the category that names a decision node by appending ".Decisions." and the decision's
 * name to its parent context's name. Only that name is serialized.
 */
using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository.Templates.Categories
{
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class DecisionCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public DecisionCategory() : base() { }
		/// <summary>
		/// For parent "App" and decision "Quote", the name becomes "App.Decisions.Quote".
		/// </summary>
		public DecisionCategory(Category parentContextCategory, DecisionDef decisionDef)
			: base(parentContextCategory.Name + ".Decisions." + decisionDef.Name) { }
		public DecisionCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		public override CategoryType CategoryType
		{
			get { return CategoryType.DecisionCategory; }
		}
	}
}
