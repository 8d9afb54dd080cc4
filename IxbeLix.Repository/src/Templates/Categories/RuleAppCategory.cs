namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// The root category, named after the rule application alone. Every other category name built
	/// from a RuleAppCategory begins with this name.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class RuleAppCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public RuleAppCategory() : base() { }
		/// <summary>
		/// RuleAppCategory constructor used by RuleApp.
		/// </summary>
		public RuleAppCategory(RuleApplicationDef ruleApp) : base(ruleApp.Name) { }
		/// <summary>
		/// RuleAppCategory serialization constructor.
		/// </summary>
		public RuleAppCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		/// <summary>
		/// The type reported for this category is RuleAppContext.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.RuleAppContext; }
		}
	}
}
