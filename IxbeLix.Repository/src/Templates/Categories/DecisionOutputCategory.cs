/*
 * Names the category for one numbered output slot of a decision by joining the decision context's
 * name, a dot, "Outputs" and the ordinal. Only that name is serialized, and HashCode is derived
 * from it.
 */
namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// The ordinal keeps the output slots distinct: context "App.Quote" with ordinal 3 gives
	/// "App.Quote.Outputs3".
	/// </summary>
	[System.Serializable()]
	[System.Runtime.Serialization.DataContract()]
	public class DecisionOutputCategory : Category
	{
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		public DecisionOutputCategory() : base() { }
		/// <summary>
		/// DecisionOutputCategory constructor
		/// </summary>
		public DecisionOutputCategory(EntityContextCategory decisionCategory, int ordinal)
			: base(string.Format("{0}{1}Outputs{2}", decisionCategory.Name, ".", ordinal)) { }
		/// <summary>
		/// DecisionOutputCategory serialization constructor.
		/// </summary>
		public DecisionOutputCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
		public override CategoryType CategoryType
		{
			get { return CategoryType.DecisionOutputCategory; }
		}
	}
}
