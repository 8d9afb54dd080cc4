namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Category representing an entity. Entities could be relevant or non-relevant in the RuleApp so we cannot trust that the "AppContext" is a valid prepend vehicle.
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class EntityContextCategory : ContextCategory
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public EntityContextCategory() : base() { }
		/// <summary>
		/// EntityContextCategory constructor used by RuleApp.
		/// </summary>
		public EntityContextCategory(RuleAppCategory appCategory, EntityDef entity) : base(appCategory.Name + "." + entity.Name, appCategory.Name + "." + entity.Name) { }

		/// <summary>
		/// A decision's name is built the same way as an entity's, so an entity and a decision with
		/// the same name in one rule application get the same category name.
		/// </summary>
		internal EntityContextCategory(RuleAppCategory appCategory, Decisions.DecisionDef decision)
			: base(appCategory.Name + "." + decision.Name, appCategory.Name + "." + decision.Name) { }

		/// <summary>
		/// EntityContextCategory serialization constructor.
		/// </summary>
		public EntityContextCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		/// <summary>
		/// Name and DisplayText are always equal for this category, both being the rule application
		/// name, a dot and the element name.
		/// </summary>
		public override CategoryType CategoryType
		{
			get { return CategoryType.EntityContext; }
		}
	}
}
