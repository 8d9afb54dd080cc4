/*
 * Names the category for one numbered input slot of a decision by joining the decision context's
 * name, a dot, "Inputs" and the ordinal. Only that name is serialized, and the base class derives
 * HashCode from it.
 */
namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// The ordinal keeps the input slots distinct: context "App.Quote" with ordinal 0 gives
	/// "App.Quote.Inputs0".
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class DecisionInputCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public DecisionInputCategory() : base() { }
		/// <summary>
		/// DecisionInputCategory constructor
		/// </summary>
		public DecisionInputCategory(EntityContextCategory decisionCategory, int ordinal)
			: base(string.Format("{0}{1}Inputs{2}", decisionCategory.Name, ".", ordinal)) { }
		/// <summary>
		/// DecisionInputCategory serialization constructor.
		/// </summary>
		public DecisionInputCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		public override CategoryType CategoryType
		{
			get { return CategoryType.DecisionInputCategory; }
		}
	}
}
