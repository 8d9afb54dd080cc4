using System;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.Lexicon
{
	/// <summary>
	/// The category a RuleFunction should belong to in the Advanced Expression Editor popup.
	/// </summary>
	[Serializable()]
	public enum RuleFunctionCategory
	{
		/// <summary>
		/// None and All sit at either end; All acts as a filter rather than a real category.
		/// </summary>
		None,
		Aggregate,
		Collection,
		Comparison,
		Conversion,
		Date,
		/// <summary>
		/// The display text differs from the member name, so lists show "Engine Values".
		/// </summary>
		[EnumListDisplayItem("Engine Values")]
		EngineValues,
		Logical,
		Lookup,
		Math,
		Operator,
		String,
		Internal,
		User,
		All
	}
}
