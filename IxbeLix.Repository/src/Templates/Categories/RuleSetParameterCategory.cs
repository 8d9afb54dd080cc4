/*
 * Names one rule set parameter slot from the owning rule set's category name and the parameter's
 * position. The parameter definition itself adds nothing to the name.
 */
using System;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// For the rule set category "App.RuleSets.Rate" and ordinal 1, the name is
	/// "App.RuleSets.Rate.Parameters1", with no dot before the ordinal.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class RuleSetParameterCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public RuleSetParameterCategory() : base() { }
		/// <summary>
		/// RuleSetParameterCategory constructor
		/// </summary>
		public RuleSetParameterCategory(RuleSetCategory ruleSetCategory, RuleSetParameterDef parameter, int ordinal)
			: base(ruleSetCategory.Name + ".Parameters" + ordinal)
		{ }
		/// <summary>
		/// RuleSetParameterCategory serialization constructor.
		/// </summary>
		public RuleSetParameterCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		public override CategoryType CategoryType
		{
			get { return CategoryType.RuleSetParameterCategory; }
		}
	}
}
