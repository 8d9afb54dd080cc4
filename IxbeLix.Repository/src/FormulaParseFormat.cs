/*
 * Three data-contract members naming formula parse formats: Formula, Token and Literal.
 */
namespace IxbeLix.Repository
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	[Serializable]
	public enum FormulaParseFormat
	{
		[EnumMember] Formula,
		[EnumMember] Token,
		[EnumMember] Literal,
	}
}
