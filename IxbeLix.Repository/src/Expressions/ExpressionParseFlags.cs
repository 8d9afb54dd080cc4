/*
 * Bit flags that combine with OR; each value is a power of two, and 0x01 is unassigned.
 */
using System;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Expressions
{
	[Flags()]
	public enum ExpressionParseFlags
	{
		None = 0,
		FlattenLogicalOperatorPrecedence = 0x02,
		TokenizedExpressionFormat = 0x04,
		LiteralsOnly = 0x08
	}
}
