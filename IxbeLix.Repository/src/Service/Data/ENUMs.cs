/*
 * Option sets for repository searches: which part of a definition to match, which element kind to
 * include, and whether several criteria must all match or any may.
 */
using IxbeLix.Repository.Attributes;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service.Data
{	
	public enum DefSearchType
	{
		/// <summary>
		/// EnumListDisplayItem supplies the shown text, which can differ from the member name; for
		/// example, DefName shows as "Match display name".
		/// </summary>
		[EnumMember, EnumListDisplayItem("Match display name")]
		DefName,
		[EnumMember, EnumListDisplayItem("Match guid")]
		DefGuid,
		[EnumMember, EnumListDisplayItem("Match raw XML")]
		XmlBlob,
		[EnumMember, EnumListDisplayItem("Match comments")]
		Comments,
		[EnumMember, EnumListDisplayItem("Match name")]
		DisplayName,
		[EnumMember, EnumListDisplayItem("Match attributes")]
		Attributes,
		[EnumMember, EnumListDisplayItem("Match rule expressions")]
		RuleExpressions,
		[EnumMember, EnumListDisplayItem("Match entity name")]
		EntityName,
	}

	public enum ManagedElementFilterType
	{
		All,
		RuleApplication,
		RuleSet,
		RuleFlow,
		Schema,
		DataElement,
		EndPoint,
		Category,
		UdfLibrary,
	}

	public enum SearchChaining
	{
		MatchAll,
		MatchAny,
	}
}
