using System;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// RuleSet Category
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class RuleSetCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public RuleSetCategory() : base() { }
		/// <summary>
		/// RuleSetCategory constructor
		/// </summary>
		public RuleSetCategory(Category parentContextCategory, RuleSetDef ruleSet)
			: base(parentContextCategory.Name + ".RuleSets."+ruleSet.Name) { }
		/// <summary>
		/// RuleSetCategory constructor
		/// </summary>
		public RuleSetCategory(Category parentContextCategory, ComplexKey<Object> signatureKey)
			: base(parentContextCategory.Name + "." + signatureKey.ToString()) { }
		/// <summary>
		/// RuleSetCategory Serialization constructor
		/// </summary>
		public RuleSetCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// A rule set defined in the tree gets ".RuleSets." before its name, but a signature-key
		/// rule set gets only ".". As a result the two forms never produce the same name.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.RuleSetCategory; }
		}
	}
}
