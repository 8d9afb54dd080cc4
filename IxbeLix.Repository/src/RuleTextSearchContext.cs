using System;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Defines the scope of the <see cref="M:IxbeLix.Repository.RuleApplicationDef.FindRuleElementsWithText" /> method, including
	/// the set of searchable properties and other elements which the method will scan.
	/// </summary>
	[Flags]
	public enum RuleTextSearchContext
	{
		/// <summary>
		/// Specifies that no searchable properties are included in the search.  The search will only find contained elements that
		/// match the extended filters, and references to elements contained in other Rule Apps.  To enable
		/// any type of search footprint, use the None member in combination with an individual search member.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies that the Name property of a matching element is included in the search footprint.
		/// </summary>
		Name = 2,
		/// <summary>
		/// Specifies that the Attributes property of a matching element is included in the search footprint.
		/// </summary>
		Attributes = 4,
		/// <summary>
		/// Specifies that the Comments property of a matching element is included in the search footprint.
		/// </summary>
		Comments = 8,
		/// <summary>
		/// Specifies that any contained expression of a matching element is included in the search footprint.
		/// </summary>
		Expressions = 16,
		/// <summary>
		/// Specifies that the DisplayName of a matching element is included in the search footprint.
		/// </summary>
		DisplayName = 32
	}
}
